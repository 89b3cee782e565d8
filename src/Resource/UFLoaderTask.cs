/*
 * Downloads one URL for one resource object, using a WWW run as a coroutine on the resource root
 * script, and retries on error. On success it reports to the load manager through OnLoaded. Once
 * retries run out it calls OnLoadFailed and then the optional failure delegate. Until the download
 * succeeds, the manager's per-frame Update lets the task pass the WWW progress to the optional
 * downloading delegate.
 */
using UnityEngine;
using System.Collections;


namespace UnityFramework.Resource
{
    internal class UFLoaderTask : UFResourceTask
    {
        WWW m_www;

        string m_url;

        UFLoadMgr m_loadMgr;

        System.Delegate m_onDownloading;

        System.Delegate m_onFailed;

        bool m_loaded;

        int m_retryCount = 5; //retry count

        internal UFLoaderTask(UFResourceObject resObj, UFResRootScript script, string url, UFLoadMgr loadMgr, System.Delegate onDownloading, System.Delegate onFailed)
            : base(resObj, script)
        {
            m_url = url;
            m_loadMgr = loadMgr;
            m_onDownloading = onDownloading;
            m_onFailed = onFailed;

            // The start time is stamped once per task, not once per retry, so it covers every
            // attempt.
            m_resObj.SetStartLoadTimeStamp();
        }

        internal WWW LoadedWWW
        {
            get { return m_www; }
        }

        internal void StartLoad()
        {
            if (UFResource.UFResourceConfig.IsDebugLog)
            {
                Debug.Log("UFLoaderTask::StartLoad");
            }
            m_resObj.Status = Status.Loading;
            // StartCoroutine runs the coroutine up to its first yield, so m_www exists before
            // StartLoad returns. A retry calls this from inside the old coroutine, which then runs
            // to its end.
            m_script.StartCoroutine(CoroutineWWW(m_url));
        }

        System.Collections.IEnumerator CoroutineWWW(string url)
        {
            if (Application.platform == RuntimePlatform.WindowsWebPlayer
                || Application.platform == RuntimePlatform.OSXWebPlayer)
            { 
                // With the default version "0.0.1", "a/b.unity3d" becomes
                // "a/b.unity3d?version=0.0.1". Other platforms use the URL unchanged.
                url +=  "?version=" + UFResource.UFResourceConfig.Version;
            }

            m_www = new WWW(url);
            yield return m_www;



            if (string.IsNullOrEmpty(m_www.error))
            {
                m_loaded = true;
                m_loadMgr.OnLoaded(this);
            }
            else
            {
                if (UFResource.UFResourceConfig.IsDebugLog)
                {
                    Debug.Log("Reload bundle: " + m_url + ", error msg: " + m_www.error);
                }
                // Retries dispose the failed WWW and start a fresh one; 5 retries means up to 6
                // attempts in total.
                if (m_retryCount > 0)
                {
                    m_retryCount--;
                    SafeReleaseWWW();
                    StartLoad();
                }
                else
                {
                    m_loadMgr.OnLoadFailed(this);
                    if (m_onFailed != null)
                    {
                        // The delegate is called through reflection with an empty argument array,
                        // so it must take no parameters.
                        m_onFailed.Method.Invoke(m_onFailed.Target, new object[] { });
                    }
                }
            }
        }

        internal void Update()
        {
            if (m_loaded)
            {
                return;
            }
            if (m_onDownloading != null && m_www != null)
            {
                // m_www.progress is a float from 0 to 1. It is passed as the delegate's only
                // argument on each update until success sets m_loaded.
                m_onDownloading.Method.Invoke(m_onDownloading.Target, new object[] { m_www.progress });
            }
        }

        internal void DeInit()
        {
            SafeReleaseWWW();
            m_url = null;
            m_loadMgr = null;
        }

        void SafeReleaseWWW()
        {
            if (m_www != null)
            {
                m_www.Dispose();
            }
            m_www = null;
        }
    }
}
