using UnityEngine;

namespace UnityFramework.Runtime.Materials
{
    /// <summary>
    /// Base of the materials that the framework builds for its callers, each under a key.
    /// </summary>
    internal abstract class UFSmartMaterialBase
    {
        protected string m_key;
        protected Material m_mat;
        protected int m_refCount;

        internal Material Material
        {
            get { return m_mat; }
        }

        public abstract void Clear();
    }
}
