using UnityEngine;
using UnityFramework.Resource;

namespace UnityFramework.Runtime
{
    /// <summary>
    /// Static facade over the runtime module: owns the instance object manager and the game object
    /// pool, whose root script drives it each frame.
    /// </summary>
    public class UFRuntime
    {
        static bool s_bInit = false;

        static UFInstanceObjectMgr m_ufInstanceObjectMgr;
        static UFGameObjectPool m_ufGameObjectPool;

        internal static UFInstanceObjectMgr UFInstanceObjectMgr
        {
            get { return m_ufInstanceObjectMgr; }
        }

        internal static UFGameObjectPool UFGameObjectPool
        {
            get { return m_ufGameObjectPool; }
        }

        /// <summary>
        /// Creates the managers; repeated calls are ignored.
        /// </summary>
        public static void Init()
        {
            if (s_bInit)
            {
                return;
            }

            s_bInit = true;

            m_ufInstanceObjectMgr = new UFInstanceObjectMgr();
            m_ufGameObjectPool = new UFGameObjectPool();
        }

        internal static Object Instantiate(Object obj)
        {
            return Object.Instantiate(obj);
        }

        internal static void Update(float tick)
        {
            m_ufGameObjectPool.Update(tick);
        }
    }
}
