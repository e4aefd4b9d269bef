// Stand-in for UnityEngine.Object: identity, fake null, Instantiate (deep copy with remapping), Destroy, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static int lastId;
        internal int id = ++lastId;
        internal bool destroyed;
        string _name = "";
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly MethodInfo mwc = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object o) => this == o as Object;
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        internal Object dup()
        {
            var o = (Object)MemberwiseClone();
            o.id = ++lastId;
            return o;
        }

        public static T FindObjectOfType<T>() where T : Object => live<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => live<T>().ToArray();
        static IEnumerable<T> live<T>() => Engine.scene.Where(c => !c.destroyed && c.go.activeInHierarchy).OfType<T>();

        /// <summary>
        /// Destruction happens at once in this stub, while Unity defers it until after the current
        /// frame's update loop, so later code in the same frame already sees the object as null.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Destroying a Transform is silently ignored here; Unity reports an error instead.
            if (obj is null || obj.destroyed || obj is Transform)
            {
                return;
            }
            if (obj is GameObject g)
            {
                g.transform.p?.children.Remove(g.transform);
                g.transform.p = null;
                kill(g);
            }
            else if (obj is Component c)
            {
                c.go.components.Remove(c);
            }
            obj.destroyed = true;
        }

        static void kill(GameObject g)
        {
            g.destroyed = true;
            g.inScene = false;
            g.components.ForEach(c => c.destroyed = true);
            g.transform.children.ForEach(t => kill(t.go));
        }

        public static T Instantiate<T>(T original) where T : Object => make(original, null, true, false, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => make(original, parent, worldPositionStays, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => make(original, null, false, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => make(original, parent, false, true, position, rotation);

        static T make<T>(T o, Transform parent, bool stays, bool place, Vector3 pos, Quaternion rot) where T : Object
        {
            var src = o as GameObject ?? (o as Component)?.go;
            if (src is null)
            {
                return (T)o.dup();
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var g = copy(src, map);
            foreach (var b in g.GetComponentsInChildren<MonoBehaviour>(true))
            {
                remapFields(b, typeof(MonoBehaviour), map);
            }
            Transform t = g.transform, st = src.transform;
            if (stays)
            {
                t.localPosition = st.position;
                t.localRotation = st.rotation;
                t.localScale = st.lossyScale;
            }
            t.SetParent(parent, stays);
            if (place)
            {
                t.position = pos;
                t.rotation = rot;
            }
            g.name = src.name + "(Clone)";
            Engine.join(g);
            Engine.awake(g);
            return (T)map[o];
        }

        static GameObject copy(GameObject s, Dictionary<object, object> map)
        {
            var g = (GameObject)s.dup();
            map[s] = g;
            g.inScene = false;
            g.components = new List<Component>();
            foreach (var c in s.components)
            {
                var k = (Component)c.dup();
                k.go = g;
                map[c] = k;
                g.components.Add(k);
            }
            var t = g.transform = (Transform)map[s.transform];
            t.p = null;
            t.children = new List<Transform>();
            foreach (var ch in s.transform.children)
            {
                var cg = copy(ch.go, map);
                cg.transform.p = t;
                t.children.Add(cg.transform);
            }
            return g;
        }

        // A [Serializable] class or struct of the game's own (not a UnityEngine.Object): copied and filled like Unity does.
        internal static bool plain(Type t) => t.Assembly == typeof(Object).Assembly && t.IsDefined(typeof(SerializableAttribute), false)
            && !t.IsSubclassOf(typeof(Object)) && !t.IsEnum && !t.IsAbstract;
        internal static bool serialized(FieldInfo f) => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute));
        static bool skip(Type t) => t.IsPointer || t.IsValueType && !plain(t);
        static bool isList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static void remapFields(object o, Type stop, Dictionary<object, object> map)
        {
            for (var t = o.GetType(); t != stop && t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(all))
                {
                    if (!skip(f.FieldType))
                    {
                        f.SetValue(o, remap(f.GetValue(o), map));
                    }
                }
            }
        }

        static object remap(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string)
            {
                return v;
            }
            if (map.TryGetValue(v, out var done) || v is Object)
            {
                return done ?? v;
            }
            var t = v.GetType();
            if (v is Array a && a.Rank == 1)
            {
                var n = (Array)a.Clone();
                map[v] = n;
                if (!skip(t.GetElementType()))
                {
                    for (int i = 0; i < n.Length; i++)
                    {
                        n.SetValue(remap(a.GetValue(i), map), i);
                    }
                }
                return n;
            }
            if (isList(t))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (var e in (IList)v)
                {
                    l.Add(remap(e, map));
                }
                return l;
            }
            if (!plain(t))
            {
                return v;
            }
            var c = t.IsValueType ? v : mwc.Invoke(v, null);
            map[v] = c;
            remapFields(c, typeof(object), map);
            return c;
        }

        // Unity's rule: serialized arrays / lists / [Serializable] plain-class fields are never null.
        internal static void fill(object o, int depth = 0)
        {
            for (var t = o.GetType(); depth < 8 && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(all))
                {
                    var ft = f.FieldType;
                    if (!serialized(f) || skip(ft))
                    {
                        continue;
                    }
                    var v = f.GetValue(o) ?? (ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : isList(ft) || plain(ft) ? Activator.CreateInstance(ft, true) : null);
                    if (v != null && plain(ft))
                    {
                        fill(v, depth + 1);
                    }
                    f.SetValue(o, v);
                }
            }
        }
    }
}
