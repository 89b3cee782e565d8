/*
 * Holds the module's resource objects under three lookups: by resource key, by the request ID of
 * each pending callback, and by the instance ID of the Unity asset a decompressed object holds. A
 * requester adds an object by key and registers callbacks whose request IDs map back to it. When
 * decompression ends, OnDecompressedResource maps the asset's instance ID, marks the object valid
 * and runs its callbacks. ClearUnUsedResObj later destroys valid objects with no references,
 * either at once or after they have been idle past a configured time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework.Resource
{
    /// <summary>
    /// 管理资源池
    /// </summary>
    internal class UFResObjPool
    {
        Dictionary<string, UFResourceObject> m_resObjDic = new Dictionary<string, UFResourceObject>();
        Dictionary<string, UFResourceObject> m_callbackDic = new Dictionary<string, UFResourceObject>();
        /// <summary>
        /// This map is filled only by OnDecompressedResource, so text, download and scene objects
        /// are never found by instance ID.
        /// </summary>
        Dictionary<int, UFResourceObject> m_resObjectInstanceMap = new Dictionary<int, UFResourceObject>();
        /// <summary>
        /// Scratch list reused by each ClearUnUsedResObj call.
        /// </summary>
        List<string> m_helpClearResObjList = new List<string>();

        internal UFResourceObject GetResourceObject(string key)
        {
            if (m_resObjDic.ContainsKey(key))
            {
                return m_resObjDic[key];
            }
            return null;
        }

        internal UFResourceObject GetResourceObject(int instanceID)
        {
            if(m_resObjectInstanceMap.ContainsKey(instanceID))
            {
                return m_resObjectInstanceMap[instanceID];
            }
            return null;
        }

        /// <summary>
        /// A null result means either an unknown key or a pooled object that is not valid.
        /// </summary>
        internal UFResourceObject GetValidResourceObject(string key)
        {
            if (m_resObjDic.ContainsKey(key))
            {
                UFResourceObject resObj = m_resObjDic[key];
                if (resObj.IsValid)
                {
                    return resObj;
                }
                return null;
            }
            return null;
        }

        internal UFResourceObject GetValidResourceObject(int instanceID)
        {
            if (m_resObjectInstanceMap.ContainsKey(instanceID))
            {
                UFResourceObject resObj = m_resObjectInstanceMap[instanceID];
                if (resObj.IsValid)
                {
                    return resObj;
                }
                return null;
            }
            return null;
        }

        internal void AddResourceObject(UFResourceObject resObj)
        {
            // A duplicate key is logged and the existing object is kept, so the pool holds at most
            // one object per key.
            if (!m_resObjDic.ContainsKey(resObj.Key))
            {
                m_resObjDic.Add(resObj.Key, resObj);
            }
            else
            {
                Debug.LogError("resObj with the key:" + resObj.Key + " is already in the dic!!!");
            }
        }

        internal void RemoveResourceObject(string key)
        {
            m_resObjDic.Remove(key);
        }

        internal string AddCallbackToResourceObject(UFResourceObject resObj, System.Delegate callback)
        {
            if (callback == null)
            {
                Debug.LogError("AddCallbackToResourceObject error, callback is null");
                // "-1" is the error value that ReqResource passes back to its caller. Nothing is
                // registered.
                return "-1";
            }
            string requestID = resObj.AddCallback(callback);
            // Dictionary.Add throws if this request ID is already in the map.
            m_callbackDic.Add(requestID, resObj);
            return requestID;
        }

        internal void RemoveCallbackFromResourceObject(string requestID)
        {
            if (m_callbackDic.ContainsKey(requestID))
            {
                m_callbackDic[requestID].RemoveCallback(requestID);
                m_callbackDic.Remove(requestID);
            }
            else
            {
                Debug.LogError("RemoveCallbackFromResourceObject error, can not find the requestID!!!");
            }
        }

        public UFResourceObject GetResourceObjectFromRequestID(string requestID)
        {
            if (m_callbackDic.ContainsKey(requestID))
            {
                return m_callbackDic[requestID];
            }
            else
            {
                Debug.LogError("GetResourceObjectFromRequestID error, there is no requestID in the pool!!!");
                return null;
            }
        }

        internal void OnDecompressedResource(UFResourceObject resObj, UnityEngine.Object asset)
        {
            // Add throws if this asset's instance ID is already mapped. This entry is what lets
            // GetResourceRefCount and the ref add and release calls find the object from its
            // asset.
            m_resObjectInstanceMap.Add(asset.GetInstanceID(), resObj);
            resObj.UnityObject = asset;
            // The object is marked valid before its callbacks run, so a request for the same key
            // made from inside a callback is answered at once.
            resObj.Status = Status.Valid;
            if (UFResource.UFResourceConfig.IsDebugLog)
            {
                resObj.LogLoadTimeStampInfo();
            }
            resObj.InvokeCallback();
        }

        internal void LogPoolStatus()
        {
            Debug.Log("Start LogPoolStatus##################################");
            foreach (string key in m_resObjDic.Keys)
            {
                UFResourceObject resObj = m_resObjDic[key];
                Debug.Log("ResourceObject name:" + resObj.Key + " valid:" + resObj.IsValid + " refCount:" + resObj.RefCount);
            }
            Debug.Log("End LogPoolStatus##################################");
        }

        internal void ClearUnUsedResObj(bool atOnce)
        {
            // This line logs whether or not debug logging is on.
            Debug.Log("ClearUnUsedResObj atOnce" + atOnce.ToString());
            m_helpClearResObjList.Clear();
            // Removing from m_resObjDic while enumerating its keys would throw, so keys are
            // gathered here and removed in the second loop.
            foreach (string key in m_resObjDic.Keys)
            {
                UFResourceObject resObj = m_resObjDic[key];
                if (resObj.IsValid)
                {
                    if (resObj.RefCount == 0)
                    {
                        if (atOnce)
                        {
                            m_helpClearResObjList.Add(resObj.Key);
                        }
                        else
                        {
                            // Take the default threshold of 300 and Time.time 1000. An object last
                            // used at 650 has been idle 350 and is cleared; one last used at 750
                            // stays.
                            if (Time.time - resObj.LastUseTime > UFResource.UFResourceConfig.ResourceObjectToBeClearedThreshholdTime)
                            {
                                m_helpClearResObjList.Add(resObj.Key);
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < m_helpClearResObjList.Count; i++)
            {
                string key = m_helpClearResObjList[i];
                if (m_resObjDic.ContainsKey(key))
                {
                    UFResourceObject resObj = m_resObjDic[key];
                    if (resObj.UnityObject != null)
                    {
                        // The instance map entry goes too, so a later lookup by the asset no
                        // longer finds the destroyed object.
                        m_resObjectInstanceMap.Remove(resObj.UnityObject.GetInstanceID());
                    }
                    else
                    {
                        // Text and Download objects hold no Unity object but their text or bytes.
                        if(string.IsNullOrEmpty(resObj.ResText) && resObj.DownloadBytes == null)
                        {
                            Debug.LogError("No valid resource in the resource object  when ClearUnUsedResObj! key:" + resObj.Key);
                        }
                    }
                    if (UFResource.UFResourceConfig.IsDebugLog)
                    {
                        Debug.Log("Clear resource object! key:" + resObj.Key);
                    }
                    resObj.Destroy();
                    m_resObjDic.Remove(key);
                }
            }
        }
    }
}
