// Stand-in for the Unity engine: objects, components, the transform hierarchy and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string object_name = "";
        internal bool destroyed;
        internal bool destroy_queued;

        public string name
        {
            get { return this is Component c && c.gameObject != null ? c.gameObject.object_name : object_name; }
            set { if (this is Component c && c.gameObject != null) c.gameObject.object_name = value; else object_name = value; }
        }

        internal bool IsDead => destroyed || (this is Component c && c.gameObject != null && c.gameObject.destroyed);

        public static bool operator ==(Object a, Object b)
        {
            bool a_null = a is null || a.IsDead;
            bool b_null = b is null || b.IsDead;
            if (a_null || b_null) return a_null == b_null;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && IsDead);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.IsDead) return;
            if (t > 0) Engine.timed_destroys.Add((obj, Time.time + t));
            else Engine.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            if (typeof(GameObject) == typeof(T))
                return Engine.objects.Where(g => g.activeInHierarchy).Cast<T>().ToArray();
            return Engine.objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().Where(c => !c.IsDead).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active_self = true;
        public Transform transform { get; internal set; }
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
            foreach (var t in types.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
                AddComponent(t);
        }
        internal GameObject(bool clone) { }

        public GameObject gameObject => this;
        public bool activeSelf => active_self;
        public bool activeInHierarchy => !IsDead && active_self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active_self == value) return;
            bool was = activeInHierarchy;
            active_self = value;
            if (!was && activeInHierarchy) Engine.Activated(this);
            else if (was && !activeInHierarchy) Engine.Deactivated(this);
        }
        internal void internal_set_active(bool value) { active_self = value; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Engine.FillEmpty(c);
            components.Add(c);
            if (Engine.started && activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.IsDead).OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.IsDead && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.IsDead).OfType<T>().ToArray();
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T GetComponentInChildren<T>(bool include_inactive = false) => GetComponentsInChildren<T>(include_inactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool include_inactive = false)
        {
            var result = new List<T>();
            if (!include_inactive && !activeInHierarchy) return result.ToArray();
            result.AddRange(GetComponents<T>());
            foreach (var child in transform.children)
                result.AddRange(child.gameObject.GetComponentsInChildren<T>(include_inactive));
            return result.ToArray();
        }
        public bool CompareTag(string t) => tag == t;

        /// <summary>
        /// Only the exact name of an active object is compared here, unlike Unity, which reads a
        /// name containing '/' as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool include_inactive = false) => gameObject.GetComponentInChildren<T>(include_inactive);
        public T[] GetComponentsInChildren<T>(bool include_inactive = false) => gameObject.GetComponentsInChildren<T>(include_inactive);
        public bool CompareTag(string t) => gameObject.tag == t;
    }

    public class Behaviour : Component
    {
        private bool is_enabled = true;
        public bool enabled
        {
            get => is_enabled;
            set
            {
                if (is_enabled == value) return;
                is_enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                    Engine.Call(mb, value ? "OnEnable" : "OnDisable", null);
                if (this is Animator a && value && gameObject.activeInHierarchy) a.Activate();
            }
        }
        internal void set_enabled_silent(bool value) { is_enabled = value; }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.Where(c => c.owner == this && c.routine == routine).ToList().ForEach(c => c.stopped = true);
        public void StopAllCoroutines() => Engine.coroutines.Where(c => c.owner == this).ToList().ForEach(c => c.stopped = true);
        public void Invoke(string method, float time) => Engine.invokes.Add((this, method, Time.time + time));
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.FillEmpty(o);
            return o;
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        private Transform parent_transform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get => parent_transform; set => SetParent(value); }
        public bool IsChildOf(Transform p) => this == p || (parent_transform != null && parent_transform.IsChildOf(p));
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only direct children are searched, by exact name, unlike Unity, which also follows a
        /// path such as "a/b" into grandchildren.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public void SetSiblingIndex(int index)
        {
            if (parent_transform == null) return;
            parent_transform.children.Remove(this);
            parent_transform.children.Insert(Math.Clamp(index, 0, parent_transform.children.Count), this);
        }

        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>
        /// With world_position_stays, this stub keeps only the world position and rotation, unlike
        /// Unity, which also adjusts localScale to keep the world scale.
        /// </summary>
        public void SetParent(Transform p, bool world_position_stays)
        {
            if (p == parent_transform) return;
            bool was = gameObject.activeInHierarchy;
            var pos = position; var rot = rotation;
            parent_transform?.children.Remove(this);
            parent_transform = p;
            p?.children.Add(this);
            if (world_position_stays) { position = pos; rotation = rot; }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Engine.Activated(gameObject);
            else if (was && !now) Engine.Deactivated(gameObject);
        }
        internal void AttachClone(Transform p) { parent_transform = p; p?.children.Add(this); }

        public Vector3 position
        {
            get => parent_transform == null ? localPosition : parent_transform.TransformPoint(localPosition);
            set => localPosition = parent_transform == null ? value : parent_transform.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent_transform == null ? localRotation : parent_transform.rotation * localRotation;
            set => localRotation = parent_transform == null ? value : Quaternion.Inverse(parent_transform.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale
        {
            get
            {
                var s = parent_transform == null ? Vector3.one : parent_transform.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localPosition + localRotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            return parent_transform == null ? v : parent_transform.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var v = parent_transform == null ? w : parent_transform.InverseTransformPoint(w);
            v = Quaternion.Inverse(localRotation) * (v - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        /// <summary>Moves along the object's own axes, as Unity's Translate does by default.</summary>
        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
    }

    public class RectTransform : Transform { }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    /// <summary>
    /// The header text is dropped in this stub, unlike Unity, where the attribute keeps it in its
    /// header field.
    /// </summary>
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public class SelectionBaseAttribute : Attribute { }
    public class CreateAssetMenuAttribute : Attribute { public string menuName; public string fileName; public int order; }
}

namespace NaughtyAttributes
{
    public class CurveRangeAttribute : Attribute { public CurveRangeAttribute(float min_x, float min_y, float max_x, float max_y) { } }
}
