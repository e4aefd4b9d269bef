// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour, written from the project's calls.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    // Awake/Start/FixedUpdate/Update are found by reflection and sent by Engine.
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
    }
}
