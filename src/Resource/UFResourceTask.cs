namespace UnityFramework.Resource
{
    /// <summary>
    /// Base of the load and unload tasks: the resource object worked on and the root script whose
    /// coroutines do the work.
    /// </summary>
    internal class UFResourceTask
    {
        protected UFResourceObject m_resObj;
        protected UFResRootScript m_script;

        internal UFResourceTask(UFResourceObject resObj, UFResRootScript script)
        {
            m_resObj = resObj;
            m_script = script;
        }

        internal UFResourceObject ResObj
        {
            get { return m_resObj; }
        }
    }
}
