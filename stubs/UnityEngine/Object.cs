// Stand-in for the Unity engine: objects, components and the transform hierarchy. It keeps what the
// game's scripts read and write; there is no drawing, physics, audio or text layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// A destroyed object compares equal to null and is false in a condition, as in the engine.
    /// </summary>
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (!a || !b) { return !a && !b; }
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public static Object Instantiate(Object original) { return Engine.Instantiate(original); }
        /// <summary>
        /// Does nothing in this stub, whereas Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// Destroys at once, so the object compares equal to null straight after the call. Unity
        /// waits until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj) { return; }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) { Destroy(child.gameObject); }
                go.transform.SetParent(null, false);
                go.components.ForEach(c => c.destroyed = true);
                Engine.objects.Remove(go);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
            foreach (var type in types.Where(t => t != typeof(RectTransform))) { AddComponent(type); }
        }

        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// Only sets the flag. Unity also runs OnEnable or OnDisable on the object's scripts.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) { Engine.Awaken(behaviour); }
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class Coroutine { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    /// <summary>
    /// World position = parent's world position + parent's scale × local position. Rotation is
    /// kept about z for the object itself; it turns its bounds, not its children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 eulerAngles { get; set; }

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
            set { localPosition = parentTransform == null ? value : Vector3.Divide(value - parentTransform.position, parentTransform.lossyScale); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var worldPosition = position;
            var worldScale = lossyScale;
            if (parentTransform != null) { parentTransform.children.Remove(this); }
            parentTransform = newParent;
            if (newParent != null) { newParent.children.Add(this); }
            if (worldPositionStays)
            {
                position = worldPosition;
                localScale = newParent == null ? worldScale : Vector3.Divide(worldScale, newParent.lossyScale);
            }
        }

        public void Rotate(Vector3 eulers) { eulerAngles += eulers; }

        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Matches only a direct child by its whole name. Unity's Find, which FindChild stands for,
        /// also follows a path such as "a/b".
        /// </summary>
        public Transform FindChild(string childName) { return children.FirstOrDefault(c => c.name == childName); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    /// <summary>
    /// Anchors are taken as one point, so sizeDelta is the rect's size; rect lies around the pivot.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) { sizeDelta.x = size; } else { sizeDelta.y = size; }
        }
    }
}
