namespace UnityFramework.Resource
{
    /// <summary>
    /// Created in Init but has no state or behaviour.
    /// </summary>
    internal class UFInstanceObjMgr
    {
        public UFInstanceObjMgr()
        { 
            
        }
    }
}
