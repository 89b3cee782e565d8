using UnityEngine;

namespace UnityFramework.Runtime
{
    /// <summary>
    /// One clone in the game object pool, filed under the instance ID of the prefab it copies.
    /// </summary>
    internal class UFPoolObject
    {
        internal enum Status
        {
            Used,
            Unuse
        }

        int m_copyInstanceID;
        Object m_pObject;

        internal Status UseStatus;
        internal float LastUseTimeStamp;
        internal bool DontDestroyWhenClearPool;

        internal UFPoolObject(int copyInstanceID, Object pObject)
        {
            m_copyInstanceID = copyInstanceID;
            m_pObject = pObject;
        }

        internal int CopyInstanceID
        {
            get { return m_copyInstanceID; }
        }

        internal Object PObject
        {
            get { return m_pObject; }
        }

        internal void Destroy()
        {
            Object.Destroy(m_pObject);
        }
    }
}
