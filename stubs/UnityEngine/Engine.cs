// Stand-in for the Unity engine (not the engine): time, platform, logging, and EngineLoop, a
// stand-in-only call that plays one frame of the engine's loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        internal static void Advance(float delta)
        {
            deltaTime = delta;
            time += delta;
        }
    }

    public enum RuntimePlatform
    {
        OSXWebPlayer,
        WindowsWebPlayer,
        LinuxPlayer
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    /// <summary>
    /// Stand-in only, not a Unity API: the host plays the engine's frames through it.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();

        static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> s_coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

        /// <summary>
        /// Runs the coroutine to its first yield at once; PlayFrame resumes it after that.
        /// </summary>
        internal static void Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (Resume(routine))
            {
                s_coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(owner, routine));
            }
        }

        /// <summary>
        /// Advances Time by deltaTime, calls Update() on every live MonoBehaviour, then resumes each
        /// coroutine started before this frame whose owner lives and whose yielded WWW or
        /// AssetBundleRequest is done. An exception is logged and the frame goes on.
        /// </summary>
        public static void PlayFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            KeyValuePair<MonoBehaviour, IEnumerator>[] coroutines = s_coroutines.ToArray();
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                MethodInfo update = behaviour.GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                if (behaviour == null || update == null)
                {
                    continue;
                }
                try
                {
                    update.Invoke(behaviour, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(e.InnerException);
                }
            }
            foreach (KeyValuePair<MonoBehaviour, IEnumerator> coroutine in coroutines)
            {
                object waitFor = coroutine.Value.Current;
                if ((waitFor is WWW && !((WWW)waitFor).isDone) || (waitFor is AssetBundleRequest && !((AssetBundleRequest)waitFor).isDone))
                {
                    continue;
                }
                if (coroutine.Key == null || !Resume(coroutine.Value))
                {
                    s_coroutines.Remove(coroutine);
                }
            }
        }

        static bool Resume(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }
    }
}
