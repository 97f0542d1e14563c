// A plain stand-in for the Unity engine, not Unity: the scene's objects, their components, and
// the frame that calls Awake, Update and the coroutines. Written from what MagicPaint calls and
// from what its host (the example or a test) needs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private bool m_Destroyed;

        public string name { get; set; }

        // False for null and for a destroyed object, as in Unity.
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(a, b) || (!a && !b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object obj && this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // Clones a GameObject with its components.
        public static Object Instantiate(Object original)
        {
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)", source.activeSelf);
            copy.transform.position = source.transform.position;
            foreach (Component component in source.m_Components.Skip(1))
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.m_Awoken = false;
                copy.Attach(clone);
            }
            return copy;
        }

        // Destroys a GameObject with its components and its children; null is ignored.
        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            obj.m_Destroyed = true;
            if (!(obj is GameObject go)) return;
            foreach (Component component in go.m_Components) component.m_Destroyed = true;
            GameObject.s_Scene.Remove(go);
            foreach (GameObject child in GameObject.s_Scene.ToArray())
                if (ReferenceEquals(child.transform.parent, go.transform)) DestroyImmediate(child);
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> s_Scene = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeSelf = active;
            s_Scene.Add(this);
            Attach(new Transform());
        }

        public bool activeSelf { get; private set; }

        public Transform transform
        {
            get { return (Transform)m_Components[0]; }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Attach(new T());
        }

        public T GetComponent<T>() where T : Component
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        // Finds the component on this object or on an active child, as the host reads what a
        // component made under it.
        public T GetComponentInChildren<T>() where T : Component
        {
            T own = GetComponent<T>();
            if (own) return own;
            return s_Scene.Where(go => go.activeSelf && ReferenceEquals(go.transform.parent, transform))
                .Select(go => go.GetComponentInChildren<T>()).FirstOrDefault(found => found);
        }

        // Awake runs when the object is first active: a host can fill the components' fields
        // while it is inactive.
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
                foreach (Component component in m_Components.ToArray()) component.AwakeOnce();
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            m_Components.Add(component);
            if (activeSelf) component.AwakeOnce();
            return component;
        }

        // The components of type T on the scene's active objects.
        internal static List<T> FindAll<T>() where T : Component
        {
            return s_Scene.Where(go => go.activeSelf).SelectMany(go => go.m_Components.OfType<T>()).ToList();
        }
    }

    public class Component : Object
    {
        internal const BindingFlags Messages = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DoNotWrapExceptions;
        internal bool m_Awoken;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal void AwakeOnce()
        {
            if (m_Awoken) return;
            m_Awoken = true;
            Invoke("Awake");
        }

        // Calls a message such as Awake or Update, private or not, where the component has one.
        internal void Invoke(string message)
        {
            GetType().GetMethod(message, Messages, Type.EmptyTypes)?.Invoke(this, null);
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> s_EndOfFrame = new List<(MonoBehaviour, IEnumerator)>();

        // Runs to the first yield; the rest resumes at the end of the frame (WaitForEndOfFrame,
        // the only yield that MagicPaint makes).
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) s_EndOfFrame.Add((this, routine));
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Transform parent { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    // Not in Unity: the host's call that runs one frame of the engine's loop.
    public static class Frame
    {
        public static void Run()
        {
            foreach (MonoBehaviour behaviour in GameObject.FindAll<MonoBehaviour>())
                if (behaviour) behaviour.Invoke("Update");
            var resumed = MonoBehaviour.s_EndOfFrame.ToArray();
            MonoBehaviour.s_EndOfFrame.Clear();
            foreach (var (owner, routine) in resumed)
                if (owner && routine.MoveNext()) MonoBehaviour.s_EndOfFrame.Add((owner, routine));
            Time.time += Time.deltaTime;
            Input.NextFrame();
        }
    }
}
