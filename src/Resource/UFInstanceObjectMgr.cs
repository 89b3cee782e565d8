using UnityEngine;

namespace UnityFramework.Resource
{
    /// <summary>
    /// Destroys the instances that the game object pool hands it.
    /// </summary>
    internal class UFInstanceObjectMgr
    {
        public UFInstanceObjectMgr()
        { 
            
        }

        internal void Destroy(GameObject obj)
        {
            Object.Destroy(obj);
        }
    }
}
