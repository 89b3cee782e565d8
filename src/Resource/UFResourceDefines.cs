using UnityEngine;

namespace UnityFramework.Resource
{
    /// <summary>
    /// What a resource object loads, which decides how UFResource finishes it.
    /// </summary>
    internal enum UFResourceObjectType
    {
        Download,
        Text,
        GameObject,
        Animation,
        Audio,
        Texture,
        Scene,
        Object,
        Mesh
    }

    /// <summary>
    /// Where a resource object is: loading, decompressing from its bundle, ready, or cleared.
    /// </summary>
    internal enum Status
    {
        Loading,
        Decompressing,
        Valid,
        Destroy
    }

    public delegate void OnReqTextCallback(string text);

    public delegate void OnDownloadResCallback(byte[] bytes);

    public delegate void OnReqGameObjectCallback(GameObject obj);

    public delegate void OnReqAnimationCallback(AnimationClip clip);

    public delegate void OnReqAudioCallback(AudioClip clip);

    public delegate void OnReqTextureCallback(Texture2D texture);

    public delegate void OnReqObjectCallback(Object obj);

    public delegate void OnReqSceneCallback(AssetBundle bundle);

    /// <summary>
    /// Called each frame while the download runs, with its progress from 0 to 1.
    /// </summary>
    public delegate void OnDownloadingResCallback(float progress);

    /// <summary>
    /// Called once the load has failed after its retries.
    /// </summary>
    public delegate void OnFailedCallback();
}
