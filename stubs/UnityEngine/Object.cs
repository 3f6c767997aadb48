// Stand-in for the Unity engine: objects, game objects, components and transforms.
// Plain, with only the members that the game's scripts and its start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object equals null and is false, as in Unity.
        public static implicit operator bool(Object obj)
        {
            return !(obj is null) && !obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !this;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>();
            GameObject clone = source.CloneTree(null, map);
            clone.name = source.name + "(Clone)";
            if (clone.activeInHierarchy) EngineLoop.Activate(clone);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here, like DestroyImmediate; Unity's Destroy waits
            // until the end of the current frame's update and sends OnDisable and OnDestroy, which
            // this stub never sends.
            if (!obj) return;
            if (obj is GameObject go)
            {
                go.DestroyTree();
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                EngineLoop.StopCoroutines(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component).gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are searched, so FindObjectsOfType<GameObject> finds nothing here,
            // though Unity returns game objects.
            return EngineLoop.ActiveComponents().OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineLoop.objects.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was == activeInHierarchy) return;
            if (value) EngineLoop.Activate(this);
            else EngineLoop.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) EngineLoop.Awaken(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // Matches the name only; Unity also accepts a path of names separated by '/'.
            return EngineLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null here; Unity throws for a tag missing from its
            // tag list.
            return EngineLoop.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        }

        // Copies this object, its children and components. References inside the copied tree are
        // pointed at the copies, and arrays and collections are copied, so the clone shares no
        // mutable state with the original.
        internal GameObject CloneTree(Transform parent, Dictionary<object, object> map)
        {
            var clone = new GameObject(name);
            clone.tag = tag;
            clone.active = active;
            map[this] = clone;
            clone.components.Clear();
            foreach (Component c in components)
            {
                // MemberwiseClone copies every field, while Unity's Instantiate copies only
                // serialized fields and leaves the others at their defaults.
                var copy = (Component)c.Copy();
                copy.gameObject = clone;
                copy.awoken = copy.started = false;
                clone.components.Add(copy);
                map[c] = copy;
            }
            clone.transform = (Transform)map[transform];
            clone.transform.children = new List<Transform>();
            clone.transform.parent = parent;
            if (parent != null) parent.children.Add(clone.transform);
            foreach (Transform child in transform.children) child.gameObject.CloneTree(clone.transform, map);
            foreach (Component c in components) ((Component)map[c]).Remap(map);
            return clone;
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            EngineLoop.Deactivate(this);
            destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            EngineLoop.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awoken;
        internal bool started;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal object Copy()
        {
            return MemberwiseClone();
        }

        internal void Remap(Dictionary<object, object> map)
        {
            for (Type t = GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(this);
                    if (value == null || f.Name == "gameObject" || f.Name == "parent" || f.Name == "children") continue;
                    if (map.TryGetValue(value, out object mapped)) f.SetValue(this, mapped);
                    else if (value is Array array)
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            object item = copy.GetValue(i);
                            if (item != null && map.TryGetValue(item, out object m)) copy.SetValue(m, i);
                        }
                        f.SetValue(this, copy);
                    }
                    else if (value is ICollection && !(value is Delegate))
                    {
                        f.SetValue(this, Activator.CreateInstance(value.GetType(), value));
                    }
                }
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineLoop.StopCoroutine(routine);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this);
        }
    }

    // Positions only: a child keeps its offset from its parent, so it moves with it. Rotation is
    // about z, as in 2D.
    public class Transform : Component
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        private Vector3 euler;

        public Vector3 position
        {
            // Parent scale and rotation are not applied to the child here, unlike Unity.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Vector3 eulerAngles
        {
            get { return euler; }
            // Only z is wrapped into 0..360 here; Unity's eulerAngles wraps every axis.
            set { euler = new Vector3(value.x, value.y, Wrap(value.z)); }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            position = world;
        }

        public void Rotate(Vector3 eulers)
        {
            eulerAngles = euler + eulers;
        }

        // Moves along the object's own axes, turned by its z rotation.
        public void Translate(Vector3 move)
        {
            float r = euler.z * Mathf.Deg2Rad;
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            position += new Vector3(move.x * c - move.y * s, move.x * s + move.y * c, move.z);
        }

        private static float Wrap(float z)
        {
            z %= 360f;
            return z < 0 ? z + 360f : z;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
