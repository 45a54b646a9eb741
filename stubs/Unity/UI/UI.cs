// Stand-in for the engine's UI and event parts (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems): the state the scripts read and write (texts, pictures, fill, buttons and
// their click events, scroll position, grid cells) and UnityEvent with runtime listeners and the
// persistent calls a scene wires. Nothing is drawn or laid out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A call wired in the scene: a public method of a target object, with at most one argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        /// <summary>Wires a call as a scene does; the argument is parsed for the method's parameter.</summary>
        public void AddPersistentCall(Object target, string methodName, string argument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        public void Invoke()
        {
            foreach (PersistentCall c in m_PersistentCalls.ToList())
                if (c.target != null) Arguments.CallMethod(c.target, c.methodName, c.argument == null ? new string[0] : new[] { c.argument });
            foreach (UnityAction a in listeners.ToList()) a();
        }
    }

    /// <summary>Turns text arguments into a method call: numbers, true/false, enum names, text, or object names.</summary>
    public static class Arguments
    {
        public static object CallMethod(object target, string methodName, string[] args)
        {
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(x => x.Name == methodName && x.GetParameters().Length == args.Length)
                .OrderBy(x => x.GetParameters().Any(p => p.ParameterType == typeof(string)) ? 1 : 0)
                .FirstOrDefault(x => x.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType, out _)).All(ok => ok));
            if (m == null) throw new ArgumentException("no method " + methodName + " taking " + args.Length + " argument(s) that fit on " + target.GetType().Name);
            object[] values = m.GetParameters().Select((p, i) => { Parse(args[i], p.ParameterType, out object v); return v; }).ToArray();
            try { return m.Invoke(target, values); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        public static bool Parse(string text, Type type, out object value)
        {
            value = null;
            if (type == typeof(string)) { value = text; return true; }
            if (type == typeof(bool)) { bool ok = bool.TryParse(text, out bool b); value = b; return ok; }
            if (type.IsEnum) { bool ok = Enum.TryParse(type, text, true, out object e); value = e; return ok; }
            if (type.IsPrimitive)
            {
                if (!double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d)) return false;
                value = Convert.ChangeType(d, type);
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                GameObject go = Engine.Find(text);
                if (go == null) return false;
                value = type == typeof(GameObject) ? go : (object)go.GetComponent(type);
                return value != null;
            }
            return false;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }
        void Awake() { current = this; }
        /// <summary>
        /// This only stores the object; Unity's EventSystem also sends a deselect event to the old
        /// selection and a select event to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>
    /// Empty here, with no options, value or onValueChanged, unlike Unity's Dropdown.
    /// </summary>
    public class Dropdown : Selectable { }

    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition;
    }

    /// <summary>
    /// Empty here, so nothing is resized; Unity's ContentSizeFitter sets its RectTransform's size
    /// from the layout of its content.
    /// </summary>
    public class ContentSizeFitter : Behaviour { }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }
}
