// Stand-in for the Unity engine (not the engine): objects, game objects and components, with only
// the members that the framework calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. As in Unity, a destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        static int s_nextInstanceID = 0;

        int m_instanceID = ++s_nextInstanceID;
        bool m_destroyed;

        public string name { get; set; }

        public int GetInstanceID()
        {
            return m_instanceID;
        }

        /// <summary>
        /// A GameObject copy here gets only the source's name plus "(Clone)" and its active flag,
        /// with a fresh Transform and no other components or children, whereas Unity copies the
        /// whole hierarchy and its components.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject;
            if (source != null)
            {
                GameObject clone = new GameObject(source.name + "(Clone)");
                clone.SetActive(source.activeSelf);
                return clone;
            }
            Object copy = (Object)original.MemberwiseClone();
            copy.m_instanceID = ++s_nextInstanceID;
            return copy;
        }

        /// <summary>
        /// Destruction takes effect at once here, so the object compares equal to null straight
        /// away, whereas Unity delays it until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            obj.m_destroyed = true;
            obj.OnDestroy();
        }

        /// <summary>
        /// There are no scene loads here, so every object already survives them.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal virtual void OnDestroy()
        {
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.m_destroyed;
            bool bNull = (object)b == null || b.m_destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return m_instanceID;
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> m_components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            component.name = name;
            m_components.Add(component);
            return component;
        }

        /// <summary>
        /// Destroys the components and, through the transform, every child object.
        /// </summary>
        internal override void OnDestroy()
        {
            foreach (Transform child in transform.Children.ToArray())
            {
                Destroy(child.gameObject);
            }
            foreach (Component component in m_components)
            {
                Destroy(component);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }
    }

    public class Transform : Component
    {
        Transform m_parent;

        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 position { get; set; }

        public Quaternion rotation { get; set; }

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if ((object)m_parent != null)
                {
                    m_parent.Children.Remove(this);
                }
                m_parent = value;
                if ((object)value != null)
                {
                    value.Children.Add(this);
                }
            }
        }
    }

    /// <summary>
    /// A script: EngineLoop calls its Update each frame and resumes its coroutines.
    /// </summary>
    public class MonoBehaviour : Component
    {
        protected MonoBehaviour()
        {
            EngineLoop.Behaviours.Add(this);
        }

        public void StartCoroutine(System.Collections.IEnumerator routine)
        {
            EngineLoop.Start(this, routine);
        }

        internal override void OnDestroy()
        {
            EngineLoop.Behaviours.Remove(this);
        }
    }
}
