// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform): only what the game's scripts call. Not a rebuilt Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds the scene as a tree of GameObjects, each keeping its Transform as its first component
    /// and joining EngineLoop.Roots when built. Setting Transform.parent moves an object between
    /// Roots and its parent's children. Lookups walk that tree, and Awake and named messages go
    /// through EngineLoop.Invoke.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
        }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() where T : class { return gameObject.GetComponentInParent<T>(); }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            gameObject.BroadcastMessage(methodName, options);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity runs a coroutine up to its first yield straight away.
            if (routine.MoveNext())
            {
                EngineLoop.AddCoroutine(this, routine);
            }
            return new Coroutine();
        }
    }

    public sealed class Coroutine
    {
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Transform xform = new Transform();
            xform.gameObject = this;
            _components.Add(xform);
            EngineLoop.Roots.Add(this);
        }

        public Transform transform { get { return (Transform)_components[0]; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal List<Component> Components { get { return _components; } }

        public void SetActive(bool value)
        {
            // Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
            // components, which this stub never does.
            _activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            _components.Add(component);
            // As in Unity, Awake runs as the component is added.
            EngineLoop.Invoke(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in _components)
            {
                if (component is T)
                {
                    return component as T;
                }
            }
            return null;
        }

        public T GetComponentInParent<T>() where T : class
        {
            for (Transform xform = transform; xform != null; xform = xform.parent)
            {
                T found = xform.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Components of this object and its active descendants, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : class
        {
            List<T> found = new List<T>();
            CollectComponents(this, found);
            return found.ToArray();
        }

        private static void CollectComponents<T>(GameObject go, List<T> found) where T : class
        {
            foreach (Component component in go._components)
            {
                if (component is T)
                {
                    found.Add(component as T);
                }
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    CollectComponents(child.gameObject, found);
                }
            }
        }

        /// <summary>
        /// A component with no method of that name is skipped silently, whereas Unity's SendMessage
        /// requires a receiver by default and logs an error when none is found.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in _components.ToArray())
            {
                EngineLoop.Invoke(component, methodName, value);
            }
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>())
            {
                EngineLoop.Invoke(behaviour, methodName);
            }
        }

        /// <summary>
        /// The first active object of that name, searched depth first from the scene's roots.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject root in EngineLoop.Roots.ToArray())
            {
                GameObject found = FindActive(root, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static GameObject FindActive(GameObject go, string name)
        {
            if (!go.activeSelf)
            {
                return null;
            }
            if (go.name == name)
            {
                return go;
            }
            foreach (Transform child in go.transform)
            {
                GameObject found = FindActive(child.gameObject, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (_parent != null)
                {
                    _parent._children.Remove(this);
                }
                else
                {
                    EngineLoop.Roots.Remove(gameObject);
                }

                // The local position, rotation and scale stay as they were, while Unity's parent
                // setter keeps the world position and changes the local values instead.
                _parent = value;

                if (_parent != null)
                {
                    _parent._children.Add(this);
                }
                else
                {
                    EngineLoop.Roots.Add(gameObject);
                }
            }
        }

        /// <summary>
        /// The direct child of that name, or null.
        /// </summary>
        public Transform FindChild(string name)
        {
            return _children.Find(child => child.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return _children.ToArray().GetEnumerator();
        }
    }
}
