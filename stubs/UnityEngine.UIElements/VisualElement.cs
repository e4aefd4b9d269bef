// Stand-in for UnityEngine.UIElements' VisualElement, TextElement, Label and UIDocument, written from the project's calls.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.UIElements
{
    public class VisualElement
    {
        readonly List<VisualElement> kids = new List<VisualElement>();
        readonly List<string> classes = new List<string>();

        public string name { get; set; }
        public VisualElement parent { get; private set; }
        public IStyle style { get; } = new IStyle();

        public void Add(VisualElement child) => Insert(kids.Count, child);

        public void Insert(int index, VisualElement child)
        {
            ArgumentNullException.ThrowIfNull(child);
            if (child.parent == this && kids.IndexOf(child) < index)
            {
                index--;
            }
            child.RemoveFromHierarchy();
            kids.Insert(index, child);
            child.parent = this;
        }

        public void Remove(VisualElement element)
        {
            ArgumentNullException.ThrowIfNull(element);
            if (element.parent != this)
            {
                throw new ArgumentException("This VisualElement is not my child");
            }
            RemoveAt(kids.IndexOf(element));
        }

        public void RemoveAt(int index)
        {
            kids[index].parent = null;
            kids.RemoveAt(index);
        }

        public void Clear()
        {
            while (kids.Count > 0)
            {
                RemoveAt(kids.Count - 1);
            }
        }

        public void RemoveFromHierarchy() => parent?.Remove(this);

        public void AddToClassList(string className)
        {
            if (!classes.Contains(className))
            {
                classes.Add(className);
            }
        }

        public void RemoveFromClassList(string className) => classes.Remove(className);
        public bool ClassListContains(string cls) => classes.Contains(cls);

        public void EnableInClassList(string className, bool enable)
        {
            if (enable)
            {
                AddToClassList(className);
            }
            else
            {
                RemoveFromClassList(className);
            }
        }

        internal IEnumerable<VisualElement> walk()
        {
            yield return this;
            foreach (var k in kids.ToArray())
            {
                foreach (var e in k.walk())
                {
                    yield return e;
                }
            }
        }

        internal void dump(StringBuilder sb, int depth)
        {
            sb.Append(' ', depth * 2).Append(GetType().Name);
            if (!string.IsNullOrEmpty(name))
            {
                sb.Append(" #").Append(name);
            }
            foreach (var c in classes)
            {
                sb.Append(" .").Append(c);
            }
            if (this is TextElement t && !string.IsNullOrEmpty(t.text))
            {
                sb.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"');
            }
            sb.Append('\n');
            foreach (var k in kids)
            {
                k.dump(sb, depth + 1);
            }
        }
    }

    public class TextElement : VisualElement
    {
        public virtual string text { get; set; } = "";
    }

    public class Label : TextElement
    {
    }

    public class UIDocument : MonoBehaviour
    {
        VisualElement root;

        /// <summary>
        /// The root is an empty element made on first access and never null, and nothing is loaded
        /// into it; Unity's UIDocument builds its root from its panel settings and source asset.
        /// </summary>
        public VisualElement rootVisualElement => root ??= new VisualElement();
    }
}
