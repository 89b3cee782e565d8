using UnityEngine;

namespace UnityFramework.Resource
{
    /// <summary>
    /// 资源卸载任务。
    /// </summary>
    internal class UFUnloadTask : UFResourceTask
    {
        /// <summary>
        /// 初始化资源卸载任务的新实例。
        /// </summary>
        /// <param name="resObj">资源对象。</param>
        /// <param name="script">资源组件脚本。</param>
        public UFUnloadTask(UFResourceObject resObj, UFResRootScript script)
            : base(resObj, script)
        {
        }
    }
}
