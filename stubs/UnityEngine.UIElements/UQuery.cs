// Stand-in for UnityEngine.UIElements' UQuery (Q, Query, UQueryBuilder), written from the project's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public static class UQueryExtensions
    {
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
            => e.Query<T>(name, className).First();

        public static VisualElement Q(this VisualElement e, string name = null, string className = null)
            => e.Q<VisualElement>(name, className);

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
            => new UQueryBuilder<T>(e ?? throw new ArgumentNullException(nameof(e)), name, className);
    }

    public struct UQueryBuilder<T> where T : VisualElement
    {
        readonly VisualElement root;
        readonly string name, className;

        public UQueryBuilder(VisualElement root, string name, string className)
        {
            this.root = root;
            this.name = name;
            this.className = className;
        }

        IEnumerable<T> all()
        {
            foreach (var e in root.walk())
            {
                if (e is T t && (name == null || e.name == name) && (className == null || e.ClassListContains(className)))
                {
                    yield return t;
                }
            }
        }

        public List<T> ToList() => all().ToList();
        public T First() => all().FirstOrDefault();
    }
}
