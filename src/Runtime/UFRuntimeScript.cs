using UnityEngine;

namespace UnityFramework.Runtime
{
    /// <summary>
    /// The script on the game object pool's root: drives the runtime module each frame.
    /// </summary>
    internal class UFRuntimeScript : MonoBehaviour
    {
        void Update()
        {
            UFRuntime.Update(Time.deltaTime);
        }
    }
}
