using UnityEngine;

namespace UnityFramework.Resource
{
    /// <summary>
    /// resource config data
    /// </summary>
    internal class UFResourceConfig
    {
        protected string m_resBasePath = string.Empty;

        public bool IsDebugLog = true;

        /// <summary>
        /// whether auto clear resource pool
        /// </summary>
        public bool AutoClearResourcePool;

        /// <summary>
        /// the period to invoke the method ClearResourcePool
        /// </summary>
        public float ClearResourcePoolTimePeriod = 300;

        /// <summary>
        /// if resource object`s last use time is over this time and meanwhile the refcount is 0, clear it
        /// </summary>
        public float ResourceObjectToBeClearedThreshholdTime = 300;

        /// <summary>
        /// Appended as a "?version=" query on web player platforms.
        /// </summary>
        public string Version = "0.0.1";   
    }
}
