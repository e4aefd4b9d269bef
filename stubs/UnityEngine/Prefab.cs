// Stand-in for Unity's prefab assets: parser of the stand-in's .prefab text format into a template hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Prefab
    {
        static Dictionary<string, Type> types;

        // Builds the template (not in the scene, never awoken); references are resolved once the whole file is read.
        internal static GameObject load(string file, string key)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                foreach (var t in typeof(Object).Assembly.GetTypes())
                {
                    if (t.IsSubclassOf(typeof(Component)) && !t.IsAbstract && (t.Namespace == null || t.Namespace.StartsWith("UnityEngine") && !types.ContainsKey(t.Name)))
                    {
                        types[t.Name] = t;
                    }
                }
            }
            GameObject root = null;
            var objs = new List<GameObject>();
            var todo = new List<Action>();
            var lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                string s = lines[i].TrimEnd(), w = s.TrimStart();
                int d = (s.Length - w.Length) / 2, line = i + 1;
                Action at(Action a) => () =>
                {
                    try
                    {
                        a();
                    }
                    catch (Exception e)
                    {
                        throw new FormatException(file + ":" + line + ": " + e.Message, e);
                    }
                };
                if (w.Length == 0 || w[0] == '#')
                {
                    continue;
                }
                at(() =>
                {
                    var tok = split(w, ' ');
                    if ((s.Length - w.Length) % 2 != 0)
                    {
                        throw new FormatException("odd indentation");
                    }
                    if (tok[0] == "+")
                    {
                        if (d < 1 || d > objs.Count || tok.Count < 2)
                        {
                            throw new FormatException("component line without its object");
                        }
                        var c = objs[d - 1].attach(types.GetValueOrDefault(tok[1]) ?? throw new FormatException("unknown component type " + tok[1]));
                        foreach (var kv in tok.Skip(2))
                        {
                            var (n, v) = pair(kv);
                            var f = field(c.GetType(), n);
                            todo.Add(at(() => f.SetValue(c, value(f.FieldType, v, root))));
                        }
                        todo.Add(() => Object.fill(c));
                        return;
                    }
                    if (d > objs.Count || d == 0 && root != null)
                    {
                        throw new FormatException(d == 0 ? "second root object" : "object line indented too deep");
                    }
                    var g = new GameObject(unq(tok[0]), false);
                    var t = g.transform;
                    if (d > 0)
                    {
                        t.SetParent(objs[d - 1].transform, false);
                    }
                    root ??= g;
                    objs.RemoveRange(d, objs.Count - d);
                    objs.Add(g);
                    foreach (var kv in tok.Skip(1))
                    {
                        var (n, v) = pair(kv);
                        switch (n)
                        {
                            case "pos":
                                t.localPosition = (Vector3)value(typeof(Vector3), v, g);
                                break;
                            case "rot":
                                t.localRotation = (Quaternion)value(typeof(Quaternion), v, g);
                                break;
                            case "scale":
                                t.localScale = (Vector3)value(typeof(Vector3), v, g);
                                break;
                            case "layer":
                                g.layer = int.Parse(v);
                                break;
                            case "active":
                                g.SetActive(bool.Parse(v));
                                break;
                            default:
                                throw new FormatException("unknown attribute " + n);
                        }
                    }
                })();
            }
            Resources.cache[key] = root ?? throw new FormatException(file + ": no root object");
            todo.ForEach(a => a());
            return root;
        }

        // Serialized field: public or [SerializeField], through base classes; [FormerlySerializedAs] names match too.
        static FieldInfo field(Type type, string n)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Object.serialized(f) && (f.Name == n || f.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>().Any(a => a.oldName == n)))
                    {
                        return f;
                    }
                }
            }
            throw new FormatException(type.Name + " has no serialized field " + n);
        }

        static object value(Type t, string v, GameObject root)
        {
            var inv = CultureInfo.InvariantCulture;
            if (v == "null")
            {
                return null;
            }
            if (t == typeof(string))
            {
                return unq(v);
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (v[0] != '[' || v[^1] != ']')
                {
                    throw new FormatException("expected [...] for " + t.Name);
                }
                var items = split(v[1..^1], ',');
                var l = t.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    var x = value(e, items[i], root);
                    if (t.IsArray)
                    {
                        l[i] = x;
                    }
                    else
                    {
                        l.Add(x);
                    }
                }
                return l;
            }
            if (v[0] == '@' || v.StartsWith("prefab:"))
            {
                var g = v[0] == '@' ? (v.Length == 1 ? root : root.transform.Find(v[1..])?.gameObject) : Resources.Load<GameObject>(v[7..]);
                var r = g == null ? null : t == typeof(GameObject) ? g : (object)g.GetComponent(t);
                return r ?? throw new FormatException("no " + t.Name + " at " + v);
            }
            if (t.IsEnum)
            {
                return Enum.Parse(t, v);
            }
            if (t.IsPrimitive)
            {
                return Convert.ChangeType(v, t, inv);
            }
            if (t == typeof(LayerMask))
            {
                return (LayerMask)int.Parse(v, inv);
            }
            if (v[0] == '(' && v[^1] == ')')
            {
                var f = split(v[1..^1], ',').Select(x => float.Parse(x, inv)).ToArray();
                int n = t == typeof(Vector2) ? 2 : t == typeof(Color) && f.Length == 4 ? 4 : 3;
                if (f.Length != n)
                {
                    throw new FormatException("wrong number of components for " + t.Name);
                }
                return t == typeof(Vector3) ? new Vector3(f[0], f[1], f[2]) : t == typeof(Vector2) ? new Vector2(f[0], f[1])
                    : t == typeof(Quaternion) ? Quaternion.Euler(f[0], f[1], f[2]) : t == typeof(Color) ? new Color(f[0], f[1], f[2], n > 3 ? f[3] : 1)
                    : throw new FormatException("can't parse " + v + " as " + t.Name);
            }
            if (v[0] == '{' && v[^1] == '}' && Object.plain(t))
            {
                var o = Activator.CreateInstance(t, true);
                foreach (var kv in split(v[1..^1], ','))
                {
                    var (n, x) = pair(kv);
                    var f = field(t, n);
                    f.SetValue(o, value(f.FieldType, x, root));
                }
                Object.fill(o);
                return o;
            }
            // Non-component assets such as Material or Mesh become empty placeholder objects,
            // cached by type and name and carrying only that name, whereas Unity loads the asset's
            // real data.
            if (t.IsSubclassOf(typeof(Object)) && !t.IsSubclassOf(typeof(Component)) && t != typeof(GameObject))
            {
                string k = t.Name + ":" + unq(v);
                if (!Resources.cache.TryGetValue(k, out var a))
                {
                    Resources.cache[k] = a = (Object)Activator.CreateInstance(t, true);
                    a.name = unq(v);
                }
                return a;
            }
            throw new FormatException("can't parse " + v + " as " + t.Name);
        }

        static (string, string) pair(string kv)
        {
            int e = kv.IndexOf('=');
            return e > 0 ? (kv[..e], kv[(e + 1)..]) : throw new FormatException("expected name=value, got " + kv);
        }

        static string unq(string s) => s.Length > 1 && s[0] == '"' && s[^1] == '"' ? s[1..^1] : s;

        // Splits at sep outside quotes and brackets; empty pieces are dropped.
        static List<string> split(string s, char sep)
        {
            var r = new List<string>();
            bool q = false;
            for (int i = 0, d = 0, st = 0; i <= s.Length; i++)
            {
                char c = i < s.Length ? s[i] : sep;
                if (c == '"')
                {
                    q = !q;
                }
                else if (!q && "([{".Contains(c))
                {
                    d++;
                }
                else if (!q && ")]}".Contains(c))
                {
                    d--;
                }
                else if (!q && d == 0 && c == sep)
                {
                    if (i > st)
                    {
                        r.Add(s[st..i]);
                    }
                    st = i + 1;
                }
            }
            return r;
        }
    }
}
