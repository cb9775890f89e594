// Stand-in for the Unity engine (UnityEngine): base of everything the engine owns.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        // A component shares its GameObject's name, as in Unity.
        public string name
        {
            get { return this is Component c ? c.gameObject.objectName : objectName; }
            set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
        }

        public static Object Instantiate(Object original)
        {
            if (original is Component c)
                return Clone(c.gameObject).components[c.gameObject.components.IndexOf(c)];
            return original is GameObject go ? Clone(go) : (Object)original.MemberwiseClone();
        }

        /// <summary>
        /// The rotation is ignored in this stub, unlike Unity, which gives it to the copy.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            ((copy as GameObject) ?? ((Component)copy).gameObject).transform.localPosition = position;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        // Copies the hierarchy inactive, points references within it at the copies, then activates.
        static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(original, map);
            root.name = original.name + "(Clone)";
            foreach (Component copy in map.Values.OfType<Component>())
                for (Type t = copy.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(copy) is Object v && map.TryGetValue(v, out Object mapped))
                            f.SetValue(copy, mapped);
            root.activeSelf = false;
            root.SetActive(original.activeSelf);
            return root;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { activeSelf = false };
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, unserialized ones too, and shares lists with
                // the original, unlike Unity, which copies only serialized fields and gives the
                // copy its own lists.
                var copy = (Component)c.MemberwiseClone();
                copy.gameObject = go;
                if (copy is MonoBehaviour b)
                    b.awoken = b.started = false;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.transform.children)
                CloneTree(child.gameObject, map).transform.parent = go.transform;
            go.activeSelf = original.activeSelf;
            return go;
        }

        // At once, not at the end of the frame. OnDestroy runs for behaviours that woke.
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                List<GameObject> all = go.Tree();
                foreach (MonoBehaviour b in all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                    if (b.awoken)
                        b.Send("OnDestroy");
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    g.components.ForEach(c => c.destroyed = true);
                    PlayerLoop.objects.Remove(g);
                }
                go.transform.parent = null;
                return;
            }
            // No OnDisable is sent before OnDestroy in this stub, for a component or a hierarchy,
            // unlike Unity, which disables an enabled behaviour first.
            if (obj is MonoBehaviour mb && mb.awoken)
                mb.Send("OnDestroy");
            obj.destroyed = true;
            (obj as Component)?.gameObject.components.Remove((Component)obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = (target as GameObject) ?? ((Component)target).gameObject;
            while (go.transform.parent is not null)
                go = go.transform.parent.gameObject;
            go.keepOnLoad = true;
        }

        public static Object[] FindObjectsOfType(Type type) => PlayerLoop.objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.Prepend<Object>(g)).Where(type.IsInstanceOfType).ToArray();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj != null;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && this == null;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Gives the short type name, where Unity gives the full name with its namespace.
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";
    }
}
