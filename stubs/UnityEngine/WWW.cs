// Stand-in for the Unity engine (not the engine): WWW reads file:// and http(s):// URLs at once,
// and a stand-in asset bundle is a UTF-8 text file, one asset a line as "<type> <name>", the first
// line its main asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_httpClient = new HttpClient();

        byte[] m_bytes;
        AssetBundle m_assetBundle;

        public WWW(string url)
        {
            try
            {
                Uri uri = new Uri(url);
                m_bytes = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : s_httpClient.GetByteArrayAsync(uri).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            get { return 1; }
        }

        /// <summary>
        /// Null unless the file or URL could not be read.
        /// </summary>
        public string error { get; private set; }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public string text
        {
            get { return m_bytes == null ? "" : Encoding.UTF8.GetString(m_bytes); }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_assetBundle == null && m_bytes != null)
                {
                    m_assetBundle = new AssetBundle(text);
                }
                return m_assetBundle;
            }
        }

        public void Dispose()
        {
            m_bytes = null;
        }
    }

    public class AssetBundle : Object
    {
        readonly List<string[]> m_assets = new List<string[]>();
        readonly List<Object> m_loaded = new List<Object>();

        internal AssetBundle(string text)
        {
            foreach (string line in text.Split('\n'))
            {
                string[] asset = line.Trim().Split(' ', 2, StringSplitOptions.TrimEntries);
                if (asset.Length == 2)
                {
                    m_assets.Add(asset);
                }
            }
        }

        public Object mainAsset
        {
            get { return m_assets.Count == 0 ? null : Load(m_assets[0], typeof(Object)); }
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            foreach (string[] asset in m_assets)
            {
                if (asset[1] == name)
                {
                    Object loaded = Load(asset, type);
                    if (loaded != null)
                    {
                        return new AssetBundleRequest(loaded);
                    }
                }
            }
            return new AssetBundleRequest(null);
        }

        /// <summary>
        /// Unloading all loaded objects destroys the assets loaded from this bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                m_loaded.ForEach(Destroy);
            }
            m_loaded.Clear();
        }

        /// <summary>
        /// A new object of the asset's type and name, or null when that type is not one of type.
        /// </summary>
        Object Load(string[] asset, Type type)
        {
            Type assetType = Type.GetType("UnityEngine." + asset[0]);
            if (assetType == null || !type.IsAssignableFrom(assetType))
            {
                return null;
            }
            Object loaded = assetType == typeof(GameObject) ? new GameObject(asset[1])
                : assetType == typeof(Texture2D) ? new Texture2D(1, 1)
                : (Object)Activator.CreateInstance(assetType);
            loaded.name = asset[1];
            m_loaded.Add(loaded);
            return loaded;
        }
    }

    public class AssetBundleRequest
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
        }

        public bool isDone
        {
            get { return true; }
        }

        public Object asset { get; }
    }
}
