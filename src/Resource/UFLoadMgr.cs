/*
 * Tracks in-flight downloads. Each request becomes a task that starts its coroutine at once and is
 * kept in a list, so the per-frame Update can forward download progress. A task leaves the list
 * when it reports success or final failure back here.
 */
using System.Collections.Generic;

namespace UnityFramework.Resource
{
    /// <summary>
    /// 资源加载管理器
    /// </summary>
    internal class UFLoadMgr
    {
        List<UFLoaderTask> m_loadTaskList = new List<UFLoaderTask>();

        internal UFLoadMgr()
        {

        }

        internal void LoadResource(UFResourceObject resObj, string url, System.Delegate onDownloading, System.Delegate onFailed)
        {
            UFLoaderTask task = new UFLoaderTask(resObj, UFResource.UFResRootScript, url, this, onDownloading, onFailed);
            task.StartLoad();
            m_loadTaskList.Add(task);
        }

        internal void OnLoaded(UFLoaderTask task)
        {
            UFResource.OnLoadedResource(task);
            // OnLoadedResource has to read the task's WWW before DeInit disposes it and clears the
            // reference, so these two steps cannot be swapped.
            if (task.ResObj.UFLoaderObjectType != UFResourceObjectType.Scene)
            {
                task.DeInit();
            }

            m_loadTaskList.Remove(task);
        }

        internal void OnLoadFailed(UFLoaderTask task)
        {
            UnityEngine.Debug.LogError("Failed to load file, key is " + task.ResObj.Key);
            // The failed object leaves the pool, so a later request for its key loads again.
            task.ResObj.Destroy();
            UFResource.UFResObjPool.RemoveResourceObject(task.ResObj.Key);
            task.DeInit();
            m_loadTaskList.Remove(task);
        }

        internal void Update()
        {
            for(int i = 0; i < m_loadTaskList.Count; i++)
            {
                m_loadTaskList[i].Update();
            }
        }
    }
}
