// The host's `set` and `listen` paths: fields and properties of a component, with array and list
// indexes that grow the array to fit, as a scene's inspector does.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Resolves a dotted member path on an object into a getter, a setter and a declared type, one
/// field, property or numeric index at a time. Each step's Slot closes over the owner found by the
/// step before. Growing an array or creating a missing object is therefore written back through the
/// previous slot's setter. Get reads the final slot, and Set parses the text to the final slot's
/// type with Parse and writes it there.
/// </summary>
public static class Members
{
    class Slot
    {
        public Func<object> get;
        public Action<object> set;
        public Type type;
    }

    const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static Slot Resolve(object root, string[] path)
    {
        Slot s = new Slot { get = () => root, type = root.GetType() };
        foreach (string member in path)
        {
            object owner = s.get();
            if (int.TryParse(member, out int index))
            {
                // A numeric step takes its element type from the array, or else from the first
                // generic argument, as for List<T>.
                Type element = s.type.IsArray ? s.type.GetElementType() : s.type.GetGenericArguments()[0];
                // Arrays cannot grow in place: index 5 on a 3-long array makes a 6-long copy,
                // which is stored back into the field or element that held the old one.
                if (owner is Array array && index >= array.Length)
                {
                    Array grown = Array.CreateInstance(element, index + 1);
                    Array.Copy(array, grown, array.Length);
                    s.set(grown);
                    owner = grown;
                }
                // A list gets default or null elements appended until the index exists, so index 2
                // on an empty List<int> adds three zeros; an array is already long enough at this
                // point.
                IList list = (IList)owner;
                while (list.Count <= index) list.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
                s = new Slot { get = () => list[index], set = v => list[index] = v, type = element };
            }
            else
            {
                FieldInfo f = null;
                // A private field of a base class is only returned by the type that declares it,
                // so the search walks up the base types with DeclaredOnly.
                for (Type t = owner.GetType(); f == null && t != null; t = t.BaseType) f = t.GetField(member, any | BindingFlags.DeclaredOnly);
                PropertyInfo p = f == null ? owner.GetType().GetProperty(member, any) : null;
                if (f == null && p == null) throw new ArgumentException("no member " + member + " on " + owner.GetType().Name);
                s = f != null ? new Slot { get = () => f.GetValue(owner), set = v => f.SetValue(owner, v), type = f.FieldType }
                    : new Slot { get = () => p.GetValue(owner), set = v => p.SetValue(owner, v), type = p.PropertyType };
            }
            // As the inspector does, a null plain class value found on the way is filled with a
            // new instance, using a non-public constructor if needed; strings, arrays and engine
            // objects stay null.
            if (s.get() == null && s.type.IsClass && s.type != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(s.type) && !s.type.IsArray)
                s.set(Activator.CreateInstance(s.type, true));
        }
        return s;
    }

    public static object Get(object root, string[] path) { return Resolve(root, path).get(); }

    public static void Set(object root, string[] path, string value)
    {
        Slot s = Resolve(root, path);
        s.set(Parse(value, s.type));
    }

    /// <summary>Vectors as "x,y[,z]", arrays as "a,b,c", else as a method argument is read.</summary>
    static object Parse(string text, Type type)
    {
        // Vector text is split on commas and read in the invariant culture, so "1.5,0,2" gives
        // (1.5, 0, 2).
        float[] n = type == typeof(Vector3) || type == typeof(Vector2) ? text.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray() : null;
        if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
        if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
        if (type.IsArray)
        {
            // Each comma-separated item is parsed with the element type, so an element cannot hold
            // a comma itself; empty text gives one empty item.
            string[] items = text.Split(',');
            Array a = Array.CreateInstance(type.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++) a.SetValue(Parse(items[i], type.GetElementType()), i);
            return a;
        }
        if (!Arguments.Parse(text, type, out object value)) throw new ArgumentException("cannot read " + text + " as " + type.Name);
        return value;
    }
}
