namespace UnityFramework.Resource
{
    /// <summary>
    /// 资源卸载管理器. Created in Init; nothing calls it yet.
    /// </summary>
    internal class UFUnloadMgr
    {
        internal UFUnloadMgr()
        {

        }
    }
}
