/*
 * Recycles clones of game objects. Clones are grouped into used and unused lists by the instance
 * ID of the object they were copied from, and a third map finds a clone's pool entry from its own
 * instance ID. Instantiate reuses an unused clone when one exists or makes a new one. Destroy
 * parks a pooled clone, inactive, under a persistent root, and Update removes clones that have
 * stayed unused too long.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework.Runtime
{
    internal class UFGameObjectPool
    {
        /// <summary>
        /// Seconds a released clone may stay unused before the clearing pass destroys it; 900
        /// seconds is fifteen minutes.
        /// </summary>
        internal const float CLEAR_UNUSE_OBJECT_TICK = 900;
        internal Transform PoolRoot;

        /// <summary>
        /// Both dictionaries are keyed by the instance ID of the original passed to Instantiate,
        /// and their lists are created together on first use.
        /// </summary>
        protected Dictionary<int, List<UFPoolObject>> m_usedDic;
        protected Dictionary<int, List<UFPoolObject>> m_unUsedDic;
        /// <summary>
        /// Keyed by the clone's own instance ID, which is how Destroy tells a pooled clone from any
        /// other object.
        /// </summary>
        protected Dictionary<int, UFPoolObject> m_pObjectDic;
        protected List<UFPoolObject> m_helpRemoveList;

        internal UFGameObjectPool()
        {
            m_usedDic = new Dictionary<int, List<UFPoolObject>>();
            m_unUsedDic = new Dictionary<int, List<UFPoolObject>>();
            m_pObjectDic = new Dictionary<int, UFPoolObject>();
            m_helpRemoveList = new List<UFPoolObject>();

            GameObject poolRootGO = new GameObject("UFGameObjectPoolRoot");
            poolRootGO.AddComponent<UFRuntimeScript>();
            GameObject.DontDestroyOnLoad(poolRootGO);
            PoolRoot = poolRootGO.transform;
        }

        public GameObject Instantiate(GameObject obj)
        {
            int instanceID = obj.GetInstanceID();
            if (!m_usedDic.ContainsKey(instanceID))
            {
                m_usedDic.Add(instanceID, new List<UFPoolObject>());
            }
            if (!m_unUsedDic.ContainsKey(instanceID))
            {
                m_unUsedDic.Add(instanceID, new List<UFPoolObject>());
            }
            List<UFPoolObject> usedList = m_usedDic[instanceID];
            List<UFPoolObject> unUsedList = m_unUsedDic[instanceID];

            if (unUsedList.Count == 0)
            {
                // While the unused list for this original is empty, each call makes another clone,
                // and this method puts no cap on how many exist.
                Object newObj = UFRuntime.Instantiate(obj);
                GameObject.DontDestroyOnLoad(newObj);
                UFPoolObject pObj = new UFPoolObject(instanceID, newObj);
                pObj.UseStatus = UFPoolObject.Status.Used;
                usedList.Add(pObj);
                m_pObjectDic.Add(newObj.GetInstanceID(), pObj);
                return newObj as GameObject;
            }
            else
            {
                // A reused clone keeps the state it had when released, but is activated again,
                // as a new clone is.
                UFPoolObject pObj = unUsedList[0];
                // Reuse takes the oldest released clone first, since Destroy appends at the end.
                unUsedList.RemoveAt(0);
                usedList.Add(pObj);
                pObj.UseStatus = UFPoolObject.Status.Used;
                GameObject reused = pObj.PObject as GameObject;
                reused.SetActive(true);
                return reused;
            }
        }

        public GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject newObj = Instantiate(original);
            newObj.transform.position = position;
            newObj.transform.rotation = rotation;
            return newObj;
        }

        public void Destroy(GameObject obj)
        {
            obj.transform.parent = PoolRoot;
            obj.SetActive(false);
            int instanceID = obj.GetInstanceID();
            if (!m_pObjectDic.ContainsKey(instanceID))
            {
                // Objects this pool did not create are passed to the instance object manager
                // instead.
                UFRuntime.UFInstanceObjectMgr.Destroy(obj);
                return;
            }
            UFPoolObject pObj = m_pObjectDic[instanceID];
            if (pObj.UseStatus != UFPoolObject.Status.Used)
            {
                // A second Destroy of the same clone returns here, so the clone is never added to
                // the unused list twice.
                return;
            }
            List<UFPoolObject> usedList = m_usedDic[pObj.CopyInstanceID];
            List<UFPoolObject> unUsedList = m_unUsedDic[pObj.CopyInstanceID];
            usedList.Remove(pObj);
            unUsedList.Add(pObj);
            pObj.UseStatus = UFPoolObject.Status.Unuse;
            pObj.LastUseTimeStamp = Time.time;
        }

        public void Update(float tick)
        {
            // With forceClear false, a clone released at Time.time 100 is destroyed by the first
            // call after Time.time passes 1000.
            ClearAllObjectsInPools(false);
        }

        public void ClearAllObjectsInPools(bool forceClear)
        {
            // Only the lists change inside this loop, so enumerating the dictionary's keys stays
            // valid. Candidates are collected first because removing from a list while indexing
            // through it would skip entries.
            foreach (int key in m_unUsedDic.Keys)
            {
                m_helpRemoveList.Clear();
                List<UFPoolObject> unUsedList = m_unUsedDic[key];
                for (int i = 0; i < unUsedList.Count; i++)
                {
                    UFPoolObject pObj = unUsedList[i];
                    if (pObj.DontDestroyWhenClearPool == false)
                    {
                        // forceClear ignores idle time but still spares clones marked
                        // DontDestroyWhenClearPool.
                        if (forceClear)
                        {
                            m_helpRemoveList.Add(pObj);
                        }
                        else
                        {
                            if (Time.time - pObj.LastUseTimeStamp > CLEAR_UNUSE_OBJECT_TICK)
                            {
                                m_helpRemoveList.Add(pObj);
                            }
                        }
                    }
                }
                for (int i = 0; i < m_helpRemoveList.Count; i++)
                {
                    UFPoolObject pObj = m_helpRemoveList[i];
                    unUsedList.Remove(pObj);
                    if (m_pObjectDic.ContainsKey(pObj.PObject.GetInstanceID()))
                    {
                        // With its entry gone, the clone is no longer recognised by Destroy, which
                        // would pass it to the instance object manager.
                        m_pObjectDic.Remove(pObj.PObject.GetInstanceID());
                    }
                    pObj.Destroy();
                }
            }
        }

        public void DontDestroyWhenClearObjectPool(GameObject obj)
        {
            int instanceID = obj.GetInstanceID();
            if (!m_pObjectDic.ContainsKey(instanceID))
            {
                return;
            }
            UFPoolObject pObj = m_pObjectDic[instanceID];
            // Only pooled clones can be marked; other objects are ignored. Nothing here resets the
            // mark.
            pObj.DontDestroyWhenClearPool = true;
        }

        public void Clear()
        {
            if (PoolRoot != null)
            {
                // Destroying the root also destroys the released clones parented under it.
                GameObject.Destroy(PoolRoot.gameObject);
                PoolRoot = null;
            }
        }
    }
}
