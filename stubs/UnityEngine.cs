// Plain stand-in for the Unity engine: only the parts that the mod, the example and the tests use.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // A struct, so Equals compares the values.
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;

        public Collision(GameObject gameObject, Vector3 point)
        {
            this.gameObject = gameObject;
            contacts = new[] { new ContactPoint { point = point } };
        }
    }

    public class Animator
    {
        private readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();

        /// <summary>
        /// Here this is string.GetHashCode, not Unity's own fixed hash, so an id holds only within
        /// one run of the process.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();
        public bool GetBool(int id) => m_bools.TryGetValue(id, out bool value) && value;
        public void SetBool(int id, bool value) => m_bools[id] = value;
    }

    public class GameObject
    {
        /// <summary>
        /// Starts empty, unlike Unity, where every new GameObject already carries a Transform.
        /// </summary>
        private readonly List<Component> m_components = new List<Component>();

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            m_components.Add(component);
            // As in Unity, the new component's Awake runs at once.
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() where T : Component => m_components.Find(c => c is T) as T;
    }

    public class Component
    {
        public GameObject gameObject;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }
}
