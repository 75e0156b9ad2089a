using System;
using System.Collections;
using System.Reflection;

namespace Game.Tests
{
    /// <summary>
    /// Reads and writes fields the way the engine's inspector does: private [SerializeField] fields
    /// too, looked up through the base classes.
    /// </summary>
    public static class TestUtil
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static FieldInfo Field(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, All);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(name);
        }

        /// <summary>Sets name/value pairs on o.</summary>
        public static void Set(object o, params object[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
                Field(o.GetType(), (string)pairs[i]).SetValue(o, pairs[i + 1]);
        }

        /// <summary>Fills a dictionary field (e.g. a SerializableDictionary) with key/value pairs.</summary>
        public static void Dict(object o, string name, params object[] pairs)
        {
            FieldInfo f = Field(o.GetType(), name);
            var d = (IDictionary)Activator.CreateInstance(f.FieldType);
            for (int i = 0; i < pairs.Length; i += 2)
                d.Add(pairs[i], pairs[i + 1]);
            f.SetValue(o, d);
        }

        public static T Get<T>(object o, string name)
        {
            return (T)Field(o.GetType(), name).GetValue(o);
        }

        public static T GetStatic<T>(Type t, string name)
        {
            return (T)Field(t, name).GetValue(null);
        }

        public static void SetStatic(Type t, string name, object value)
        {
            Field(t, name).SetValue(null, value);
        }
    }
}
