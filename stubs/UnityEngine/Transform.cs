// Stand-in for the Unity engine (UnityEngine): position, scale and place in the hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        // Moving under an active parent wakes what was inactive; the local position is kept.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                bool wasActive = gameObject.activeInHierarchy;
                if (parentTransform is not null)
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if (value is not null)
                    value.children.Add(this);
                if (!wasActive && gameObject.activeInHierarchy)
                    GameObject.Activate(gameObject);
            }
        }
    }
}
