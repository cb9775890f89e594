// Stand-in for the Unity engine (UnityEngine): a scene object holding components and children.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        public readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            PlayerLoop.objects.Add(this);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf { get; internal set; }

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Deactivating sends no message in this stub, unlike Unity, which calls OnDisable on
        /// enabled behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (!wasActive && activeInHierarchy)
                Activate(this);
        }

        // Wakes and enables the behaviours of a hierarchy that just became active.
        internal static void Activate(GameObject go)
        {
            if (!go.activeSelf)
                return;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                b.Enable();
            foreach (Transform child in go.transform.children.ToList())
                Activate(child.gameObject);
        }

        // This object and all below it.
        internal List<GameObject> Tree() => transform.children.SelectMany(t => t.gameObject.Tree()).Prepend(this).ToList();

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T));
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && activeInHierarchy)
                b.Enable();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>
        /// The name is matched whole, so a path with slashes finds nothing here, unlike Unity,
        /// which follows it down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }
}
