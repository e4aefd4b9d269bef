// Stand-in for UnityEngine.GameObject, written from the project's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool inScene;
        bool active = true;
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool scene)
        {
            this.name = name;
            transform = (Transform)attach(typeof(Transform));
            if (scene)
            {
                Engine.join(this);
            }
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.p == null || transform.p.go.activeInHierarchy);

        /// <summary>
        /// Only Awake is sent to behaviours not yet awoken. Unity also sends OnEnable and OnDisable
        /// on SetActive, and this stub never calls them.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                Engine.awake(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = attach(type);
            if (inScene)
            {
                Engine.scene.Add(c);
                Engine.wake(c);
            }
            return c;
        }

        internal Component attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            if (c is MonoBehaviour)
            {
                fill(c);
            }
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                collect(l, includeInactive);
            }
            return l.ToArray();
        }

        void collect<T>(List<T> l, bool all)
        {
            l.AddRange(components.OfType<T>());
            foreach (var t in transform.children)
            {
                if (all || t.go.active)
                {
                    t.go.collect(l, all);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.p)
            {
                var c = t.go.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }
    }
}
