using System.Collections;
using UnityEngine;

namespace UnityFramework.Resource
{
    /// <summary>
    /// Takes a loaded object's asset out of its bundle on the root script's coroutine.
    /// </summary>
    internal class UFDeCompressMgr
    {
        internal void DeCompress(UFResourceObject resObj, AssetBundle bundle)
        {
            resObj.Status = Status.Decompressing;
            UFResource.UFResRootScript.StartCoroutine(CoroutineDeCompress(resObj, bundle));
        }

        /// <summary>
        /// Loads the asset named DecompressName, of the object's type, or else the main asset;
        /// unloads the bundle but keeps the asset, and hands the asset to UFResource.
        /// </summary>
        IEnumerator CoroutineDeCompress(UFResourceObject resObj, AssetBundle bundle)
        {
            Object asset;
            if (string.IsNullOrEmpty(resObj.DecompressName))
            {
                asset = bundle.mainAsset;
            }
            else
            {
                AssetBundleRequest request = bundle.LoadAsync(resObj.DecompressName, GetAssetType(resObj.UFLoaderObjectType));
                yield return request;
                asset = request.asset;
            }
            bundle.Unload(false);
            if (asset == null)
            {
                Debug.LogError("DeCompress error, no asset in the bundle! key:" + resObj.Key);
                yield break;
            }
            UFResource.OnDecompressedResource(resObj, asset);
        }

        static System.Type GetAssetType(UFResourceObjectType type)
        {
            switch (type)
            {
                case UFResourceObjectType.GameObject:
                    return typeof(GameObject);
                case UFResourceObjectType.Animation:
                    return typeof(AnimationClip);
                case UFResourceObjectType.Audio:
                    return typeof(AudioClip);
                case UFResourceObjectType.Texture:
                    return typeof(Texture2D);
                case UFResourceObjectType.Mesh:
                    return typeof(Mesh);
                default:
                    return typeof(Object);
            }
        }
    }
}
