using UnityEngine;

namespace UnityFramework.Resource
{
    /// <summary>
    /// The script on the resource root object: runs the loaders' coroutines and drives the module
    /// each frame.
    /// </summary>
    internal class UFResRootScript : MonoBehaviour
    {
        void Update()
        {
            UFResource.Update(Time.deltaTime);
        }
    }
}
