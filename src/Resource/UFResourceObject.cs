using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework.Resource
{
    /// <summary>
    /// One pooled resource: what it loads, how far it is, what it holds, how many users hold it,
    /// and the callbacks waiting for it.
    /// </summary>
    internal class UFResourceObject
    {
        /// <summary>
        /// Shared by every object so a request ID is unique in the whole pool; it starts at 1, as
        /// "0" and "-1" mean something else to UFResource's callers.
        /// </summary>
        static int s_lastRequestID = 0;

        string m_key;
        UFResourceObjectType m_type;
        string m_decompressName;
        uint m_refCount;
        float m_lastUseTime;
        float m_startLoadTime;
        Dictionary<string, System.Delegate> m_callbackDic = new Dictionary<string, System.Delegate>();

        internal Status Status;
        internal Object UnityObject;
        internal string ResText;
        internal byte[] DownloadBytes;

        internal UFResourceObject(UFResourceObjectType type, string url, string decompressName)
        {
            m_key = GenerateKey(type, url, decompressName);
            m_type = type;
            m_decompressName = decompressName;
            m_lastUseTime = Time.time;
        }

        /// <summary>
        /// The url's length keeps keys apart whatever characters the url and the name hold.
        /// </summary>
        internal static string GenerateKey(UFResourceObjectType type, string url, string decompressName)
        {
            return type + "|" + url.Length + "|" + url + "|" + decompressName;
        }

        internal string Key
        {
            get { return m_key; }
        }

        internal UFResourceObjectType UFLoaderObjectType
        {
            get { return m_type; }
        }

        internal string DecompressName
        {
            get { return m_decompressName; }
        }

        internal bool IsValid
        {
            get { return Status == Status.Valid; }
        }

        /// <summary>
        /// False once every waiting request has been answered, cancelled or dropped by UnLoadScene.
        /// </summary>
        internal bool HasCallback
        {
            get { return m_callbackDic.Count > 0; }
        }

        internal uint RefCount
        {
            get { return m_refCount; }
        }

        /// <summary>
        /// Time.time of the last reference change or callback, read when the pool clears.
        /// </summary>
        internal float LastUseTime
        {
            get { return m_lastUseTime; }
        }

        internal void AddRef()
        {
            m_refCount++;
            m_lastUseTime = Time.time;
        }

        internal void ReleaseRef()
        {
            if (m_refCount > 0)
            {
                m_refCount--;
            }
            m_lastUseTime = Time.time;
        }

        internal string AddCallback(System.Delegate callback)
        {
            string requestID = (++s_lastRequestID).ToString();
            m_callbackDic.Add(requestID, callback);
            return requestID;
        }

        internal void RemoveCallback(string requestID)
        {
            m_callbackDic.Remove(requestID);
        }

        internal void ClearAllCallBack()
        {
            m_callbackDic.Clear();
        }

        /// <summary>
        /// Runs each waiting callback once with the loaded value, then forgets them.
        /// </summary>
        internal void InvokeCallback()
        {
            List<System.Delegate> callbacks = new List<System.Delegate>(m_callbackDic.Values);
            m_callbackDic.Clear();
            foreach (System.Delegate callback in callbacks)
            {
                InvokeCallback(callback);
            }
        }

        /// <summary>
        /// Text objects pass their text, Download objects their bytes, the rest their Unity object.
        /// </summary>
        internal void InvokeCallback(System.Delegate callback)
        {
            m_lastUseTime = Time.time;
            if (m_type == UFResourceObjectType.Text)
            {
                callback.DynamicInvoke(ResText);
            }
            else if (m_type == UFResourceObjectType.Download)
            {
                callback.DynamicInvoke(DownloadBytes);
            }
            else
            {
                callback.DynamicInvoke(UnityObject);
            }
        }

        internal void Destroy()
        {
            Status = Status.Destroy;
            UnityObject = null;
            ResText = null;
            DownloadBytes = null;
            m_callbackDic.Clear();
        }

        internal void SetStartLoadTimeStamp()
        {
            m_startLoadTime = Time.time;
        }

        internal void LogLoadTimeStampInfo()
        {
            Debug.Log("UFResourceObject " + m_key + " loaded in " + (Time.time - m_startLoadTime) + " s");
        }
    }
}
