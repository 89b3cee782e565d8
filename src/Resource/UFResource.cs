/*
 * Static entry point of the resource module. It lazily creates the managers, the pool and a
 * persistent root object whose script runs the download coroutines, and turns each public request
 * into a keyed resource object. A request for a key already pooled either joins the pending load
 * or is answered at once; a new key is pooled, gets its callback and starts a load task. Finished
 * downloads are stored directly for text, downloads and scenes, while other types go to the
 * decompress manager and return through OnDecompressedResource. Update drives periodic pool
 * clearing and loader progress.
 */
using UnityEngine;

namespace UnityFramework.Resource
{
    public class UFResource
    {
        /// <summary>
        /// Init sets this flag and DeInit clears it. ReqResource and the Set methods call Init
        /// while it is false.
        /// </summary>
        static bool s_bInit = false;//资源模块是否初始化
        /// <summary>
        /// Holds the Time.time of the last pool clear. Because it starts at 0, the first automatic
        /// clear comes once Time.time passes the period, which is 300 seconds by default.
        /// </summary>
        static float s_clearResObjTick = 0;

        
        static UFLoadMgr m_ufLoadMgr;
        static UFResourceConfig m_ufResourceConf;
        static UFDeCompressMgr m_ufDecompressMgr;
        static UFInstanceObjectMgr m_ufInstanceObjectMgr;
        static UFResObjPool m_ufResourcePool;
        static UFUnloadMgr m_ufUnloadMgr;

        static GameObject m_resRoot;
        /// <summary>
        /// Load tasks start their download coroutines on this component, so those coroutines live
        /// only as long as m_resRoot.
        /// </summary>
        static UFResRootScript m_resRootScript;

        #region properties

        internal static UFLoadMgr UFLoadMgr
        {
            get { return m_ufLoadMgr; }
        }

        internal static UFDeCompressMgr UFDeCompressMgr
        {
            get { return m_ufDecompressMgr; }
        }

        internal static UFUnloadMgr UFUnloadMgr
        {
            get { return m_ufUnloadMgr; }
        }

        internal static UFResObjPool UFResObjPool
        {
            get { return m_ufResourcePool; }
        }

        internal static UFInstanceObjectMgr UFInstanceObjectMgr
        {
            get { return m_ufInstanceObjectMgr; }
        }

        internal static UFResourceConfig UFResourceConfig
        {
            get { return m_ufResourceConf; }
        }

        internal static UFResRootScript UFResRootScript
        {
            get { return m_resRootScript; }
        }
        #endregion

        /// <summary>
        /// 初始化资源加载模块 
        /// </summary>
        /// <param name="configName"></param>
        public static void Init(string configName)
        {
            // A second call returns early, so the managers and the root object are created once
            // per Init and DeInit cycle.
            if (s_bInit)
            {
                return;
            }

            s_bInit = true;

            m_ufLoadMgr = new UFLoadMgr();
            m_ufResourceConf = new UFResourceConfig();
            m_ufDecompressMgr = new UFDeCompressMgr();
            m_ufInstanceObjectMgr = new UFInstanceObjectMgr();
            m_ufResourcePool = new UFResObjPool();
            m_ufUnloadMgr = new UFUnloadMgr();

            m_resRoot = new GameObject("UFResource");
            m_resRootScript = m_resRoot.AddComponent<UFResRootScript>();
            // Keeps the root, and with it the running download coroutines, alive across scene
            // loads.
            GameObject.DontDestroyOnLoad(m_resRoot);
        }


        /// <summary>
        /// Clears the manager references and the init flag, and destroys the root object, so its
        /// script stops updating the module and a later Init creates the only root.
        /// </summary>
        public static void DeInit()
        {
            GameObject.Destroy(m_resRoot);
            m_resRoot = null;
            m_resRootScript = null;
            m_ufLoadMgr = null;
            m_ufResourceConf = null;
            m_ufDecompressMgr = null;
            m_ufInstanceObjectMgr = null;
            m_ufResourcePool = null;
            m_ufUnloadMgr = null;
            s_bInit = false;
        }

        /// <summary>
        /// change to downloard res
        /// </summary>
        /// <param name="url"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static string DownloadResource(string url, OnDownloadResCallback callback)
        {
            // Download objects keep the raw response bytes, and their key uses an empty decompress
            // name.
            return ReqResource(UFResourceObjectType.Download, url, "", callback, null, null);
        }

        /// <summary>
        /// change to downloard res
        /// </summary>
        /// <param name="url"></param>
        /// <param name="callback"></param>
        /// <param name="onDownloading"></param>
        /// <returns></returns>
        public static string DownloadResource(string url, OnDownloadResCallback callback, OnDownloadingResCallback onDownloading)
        {
            return ReqResource(UFResourceObjectType.Download, url, "", callback, onDownloading, null);
        }


        /// <summary>
        /// Returns a request ID while the resource loads, "0" when it is already valid and the
        /// callback has run, or "-1" on error. Only the request that creates the object hands its
        /// onDownloading and onFailed to the loader; later requests for the same key add just their
        /// callback.
        /// </summary>
        private static string ReqResource(UFResourceObjectType type, string url, string decompressName, System.Delegate callback, System.Delegate onDownloading, System.Delegate onFailed)
        {
            if (!s_bInit)
            {
                Init("");
            }
            string key = UFResourceObject.GenerateKey(type, url, decompressName);
            UFResourceObject resObj = UFResObjPool.GetResourceObject(key);
            // Example: two ReqText calls for one URL in the same frame. The first finds nothing
            // and starts a load; the second finds the object Loading and only queues its callback,
            // so the file is downloaded once.
            if (resObj != null)
            {
                if (resObj.Status == Status.Loading || resObj.Status == Status.Decompressing)
                {
                    return UFResObjPool.AddCallbackToResourceObject(resObj, callback);
                }
                else if (resObj.Status == Status.Valid)
                {
                    // The callback runs before this method returns and is not added to the object.
                    resObj.InvokeCallback(callback);
                    return "0";
                }
                else if (resObj.Status == Status.Destroy)
                {
                    Debug.LogError("resobj should remove from the pool which status is invalid!");
                    return "-1";
                }
                else
                {
                    Debug.LogError("Invalid status of the resObj!");
                    return "-1";
                }
            }
            else
            {
                resObj = new UFResourceObject(type, url, decompressName);
                // The object is pooled before the load starts so that requests for the same key
                // arriving during the download find it.
                UFResObjPool.AddResourceObject(resObj);
                string requestID = UFResObjPool.AddCallbackToResourceObject(resObj, callback);
                m_ufLoadMgr.LoadResource(resObj, url, onDownloading, onFailed);
                return requestID;
            }
        }

        /// <summary>
        /// 取消异步加载资源
        /// </summary>
        /// <param name="requestID"></param>
        public static void CancelReqResource(string requestID)
        {
            // An unknown ID is logged by the pool lookup and again here, and nothing else changes.
            UFResourceObject resObj = UFResObjPool.GetResourceObjectFromRequestID(requestID);
            if (resObj == null)
            {
                Debug.LogError("CancelReqResource error, there is no valid requestID!");
                return;
            }
            UFResObjPool.RemoveCallbackFromResourceObject(requestID);
        }

        internal static void OnLoadedResource(UFLoaderTask task)
        {
            if (UFResource.UFResourceConfig.IsDebugLog)
            {
                Debug.Log("UFResource::OnLoadedResource " + task.ResObj.Key);
            }
            UFResourceObject resObj = task.ResObj;
            // Animation, audio, game object, mesh, object and texture results are handed to the
            // decompress manager with the downloaded bundle. Scene, text and download results are
            // stored here and made valid at once.
            if (resObj.UFLoaderObjectType == UFResourceObjectType.Animation)
            {
                m_ufDecompressMgr.DeCompress(resObj, task.LoadedWWW.assetBundle);
            }
            else if (resObj.UFLoaderObjectType == UFResourceObjectType.Audio)
            {
                m_ufDecompressMgr.DeCompress(resObj, task.LoadedWWW.assetBundle);
            }
            else if (resObj.UFLoaderObjectType == UFResourceObjectType.GameObject)
            {
                m_ufDecompressMgr.DeCompress(resObj, task.LoadedWWW.assetBundle);
            }
            else if (resObj.UFLoaderObjectType == UFResourceObjectType.Mesh)
            {
                m_ufDecompressMgr.DeCompress(resObj, task.LoadedWWW.assetBundle);
            }
            else if (resObj.UFLoaderObjectType == UFResourceObjectType.Object)
            {
                m_ufDecompressMgr.DeCompress(resObj, task.LoadedWWW.assetBundle);
            }
            else if (resObj.UFLoaderObjectType == UFResourceObjectType.Scene)
            {
                // A scene keeps its bundle as the Unity object and takes a reference while a
                // request still waits for it, released in UnLoadScene; its task is not
                // de-initialised, so the download stays open.
                if (resObj.HasCallback)
                {
                    resObj.AddRef();
                }
                resObj.UnityObject = task.LoadedWWW.assetBundle;

                resObj.Status = Status.Valid;
                resObj.InvokeCallback();
            }
            else if (resObj.UFLoaderObjectType == UFResourceObjectType.Text)
            {
                // Text objects keep the response decoded as text, while Download objects below
                // keep the raw bytes.
                resObj.ResText = task.LoadedWWW.text;
                resObj.Status = Status.Valid;
                resObj.InvokeCallback();
            }
            else if (resObj.UFLoaderObjectType == UFResourceObjectType.Texture)
            {
                m_ufDecompressMgr.DeCompress(resObj, task.LoadedWWW.assetBundle);
            }
            else if (resObj.UFLoaderObjectType == UFResourceObjectType.Download)
            {
                resObj.DownloadBytes = task.LoadedWWW.bytes;
                resObj.Status = Status.Valid;
                resObj.InvokeCallback();
            }
        }

        /// <summary>
        /// The pool stores the asset on the object, maps its instance ID, marks the object valid
        /// and runs its callbacks.
        /// </summary>
        internal static void OnDecompressedResource(UFResourceObject resObj, Object asset)
        {
            if (UFResource.UFResourceConfig.IsDebugLog)
            {
                Debug.Log("UFResource::OnDecompressedResource " + resObj.Key);
            }
            UFResObjPool.OnDecompressedResource(resObj, asset);
        }

        #region api
        public static string ReqText(string url, OnReqTextCallback callback)
        {
            return UFResource.ReqResource(UFResourceObjectType.Text, url, "", callback, null, null);
        }

        public static string ReqText(string url, OnReqTextCallback callback, OnFailedCallback onFailed)
        {
            return UFResource.ReqResource(UFResourceObjectType.Text, url, "", callback, null, onFailed);
        }

        public static string ReqGameObject(string url, OnReqGameObjectCallback callback)
        {
            return UFResource.ReqResource(UFResourceObjectType.GameObject, url, "", callback,null,null);
        }

        public static string ReqAnimation(string url, OnReqAnimationCallback callback)
        {
            return UFResource.ReqResource(UFResourceObjectType.Animation, url, "", callback,null,null);
        }

        public static string ReqAudio(string url, OnReqAudioCallback callback)
        {
            return UFResource.ReqResource(UFResourceObjectType.Audio, url, "", callback,null,null);
        }

        public static string ReqTexture(string url, OnReqTextureCallback callback)
        {
            return UFResource.ReqResource(UFResourceObjectType.Texture, url, "", callback,null,null);
        }

        /// <summary>
        /// Loads the texture named decompressName from the bundle, under a key of its own.
        /// </summary>
        public static string ReqTexture(string url,string decompressName, OnReqTextureCallback callback)
        {
            return UFResource.ReqResource(UFResourceObjectType.Texture, url, decompressName, callback,null,null);
        }

        public static string ReqScene(string url, OnReqSceneCallback callback)
        {
            return UFResource.ReqResource(UFResourceObjectType.Scene, url, "", callback,null,null);
        }

        public static string ReqObject(string url, OnReqObjectCallback callback)
        {
            return UFResource.ReqResource(UFResourceObjectType.Object, url, "", callback,null,null);
        }

        public static string ReqScene(string url, OnReqSceneCallback callback, OnDownloadingResCallback onDownloading)
        {
            return UFResource.ReqResource(UFResourceObjectType.Scene, url, "", callback, onDownloading,null);
        }

        /// <summary>
        /// 释放scene的资源
        /// </summary>
        /// <param name="url"></param>
        public static void UnLoadScene(string url)
        {
            // Builds the same key that ReqScene uses, so only a scene requested by this URL is
            // affected. An unknown URL does nothing.
            string key = UFResourceObject.GenerateKey(UFResourceObjectType.Scene, url, "");
            UFResourceObject resObj = UFResObjPool.GetResourceObject(key);
            if (resObj != null)
            {
                if (resObj.Status == Status.Loading || resObj.Status == Status.Decompressing)
                {
                    // While still loading, dropping the callbacks is all that happens; the load
                    // continues and the object stays pooled, but takes no reference when it ends.
                    resObj.ClearAllCallBack();
                    return;
                }
                else if (resObj.Status == Status.Valid)
                {
                    // Once no other references are left and RefCount is 0, the pool clearing can
                    // destroy the scene object.
                    resObj.ReleaseRef();
                    return;
                }
                else if (resObj.Status == Status.Destroy)
                {
                    Debug.LogError("resobj should remove from the pool which status is invalid!");
                    return;
                }
                else
                {
                    Debug.LogError("Invalid status of the resObj!");
                    return;
                }
            }
        }

        public static void SetDebug(bool value)
        {
            if (!s_bInit)
            {
                Init("");
            }
            // A setter called before any request initialises the module, so a later Init is
            // skipped and the value is kept.
            UFResourceConfig.IsDebugLog = value;
        }

        public static void SetVersion(string version)
        {
            if (!s_bInit)
            {
                Init("");
            }
            // Each load attempt reads this when it builds a web player URL, so it affects attempts
            // started after this call.
            UFResourceConfig.Version = version;
        }

        public static void SetAutoClearResourcePool(bool value)
        {
            if (!s_bInit)
            {
                Init("");
            }
            // This takes effect only through Update, which clears the pool once per configured
            // period while the flag is set.
            UFResourceConfig.AutoClearResourcePool = value;
        }
        public static void ClearUnusedResourceObject()
        {
            // Resetting the tick restarts the automatic period, so the next automatic clear comes
            // a full period after this one.
            s_clearResObjTick = Time.time;
            // With atOnce true, every valid object with no references is cleared, whatever its
            // idle time.
            UFResObjPool.ClearUnUsedResObj(true);
        }

        public static void LogResourcePoolStatus()
        {
            UFResObjPool.LogPoolStatus();
        }

        public static int GetResourceRefCount(Object obj)
        {
            // Looks up by the asset's instance ID in any status. A result of -1 means the asset
            // has no decompressed resource object in the pool.
            UFResourceObject resObj = UFResObjPool.GetResourceObject(obj.GetInstanceID());
            if (resObj != null)
            {
                return (int)resObj.RefCount;
            }
            return -1;
        }

        public static void AddResourceObjRef(Object obj)
        {
            if(obj == null)
            {
                return;
            }
            // Only valid pooled assets are counted. Null and unknown objects are ignored without a
            // log.
            UFResourceObject resObj = UFResObjPool.GetValidResourceObject(obj.GetInstanceID());
            if (resObj == null)
            {
                return;
            }
            resObj.AddRef();
        }

        public static void ReleaseResourceObjRef(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            // Pairs with AddResourceObjRef; a pool clear removes only objects whose RefCount is 0.
            UFResourceObject resObj = UFResObjPool.GetValidResourceObject(obj.GetInstanceID());
            if (resObj == null)
            {
                return;
            }
            resObj.ReleaseRef();
        }

        #endregion
        internal static void Update(float tick)
        {
            // With AutoClearResourcePool set and the default 300-second period, Time.time 301 and
            // tick 0 give 301 > 300. The pool clears and the tick moves to 301, so the next clear
            // needs Time.time above 601.
            if (UFResource.UFResourceConfig.AutoClearResourcePool
                && Time.time - s_clearResObjTick > m_ufResourceConf.ClearResourcePoolTimePeriod)
            {
                s_clearResObjTick = Time.time;
                // With atOnce false, each object must also have been idle past the configured
                // threshold.
                UFResObjPool.ClearUnUsedResObj(false);
            }
            if (UFResource.UFLoadMgr != null)
            {
                // Forwards to the load tasks so each can report its download progress.
                UFResource.UFLoadMgr.Update();
            }
        }
    }

}
