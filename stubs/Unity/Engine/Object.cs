// Stand-in for the engine's object model: Object (with the engine's "destroyed equals null"),
// GameObject (tags, active state, components), Component, Behaviour, MonoBehaviour (coroutines,
// Invoke) and the serialization attributes the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    public enum Space { World = 0, Self = 1 }

    public class Object
    {
        [NonSerialized] string m_Name = "";
        /// <summary>Set at the end of the frame in which Destroy was called.</summary>
        [NonSerialized] internal bool destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Gives only the name, whereas Unity's ToString adds the type in brackets after it.
        /// </summary>
        public override string ToString() { return name; }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.pendingDestroy.Add(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, null, Tuple.Create(position, rotation));
        }

        /// <summary>Copy of an object that lives outside any scene hierarchy (materials, textures, meshes).</summary>
        internal virtual Object CloneAsset() { Object o = (Object)MemberwiseClone(); o.destroyed = false; return o; }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] bool m_Active = true;
        [NonSerialized] string m_Tag = "Untagged";

        public GameObject(string name) : this(name, typeof(Transform)) { }
        /// <summary>An object whose transform is of the given type (Transform or RectTransform).</summary>
        public GameObject(string name, Type transformType)
        {
            this.name = name;
            m_Transform = (Transform)Engine.Attach(this, transformType);
            Engine.objects.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws a UnityException for a tag
        /// that is not defined in the project.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { return m_Active && (ReferenceEquals(m_Transform.m_Parent, null) || m_Transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == m_Active) return;
            m_Active = value;
            // Deactivating calls nothing here, whereas Unity runs OnDisable on the object's
            // enabled scripts.
            if (value) Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) { m_Transform = m_Transform.ToRect(); return m_Transform; }
            if (typeof(UI.Graphic).IsAssignableFrom(type) || typeof(UI.Selectable).IsAssignableFrom(type)) m_Transform = m_Transform.ToRect();
            Component c = Engine.Attach(this, type);
            Engine.FillEmpty(c, 0);
            if (c is BoxCollider box) box.FitToMesh();
            if (activeInHierarchy) Engine.Wake(this);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in m_Transform.m_Children.ToList())
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>Active objects only.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, unlike Unity, which
            // throws a UnityException.
            return Engine.objects.Where(o => !o.destroyed && o.m_Tag == tag && o.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] internal bool awoken, started;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
            return Engine.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == (object)this && c.methodName == methodName)) c.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(Tuple.Create(this, Engine.FindMethod(GetType(), methodName, 0), Time.time + time));
        }
    }
}
