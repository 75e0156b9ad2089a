// Stand-in for the Unity engine's serializer (UnityEngine): which fields it keeps, used to copy
// objects in Instantiate and to read json settings assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        // Fields the engine keeps: public or [SerializeField], not static/readonly/[NonSerialized],
        // of a kind it can store. The engine's own types keep all their state this way.
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == engine;
                    if (marked && !f.IsInitOnly && !f.IsNotSerialized && Storable(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        static bool Storable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Storable(t.GetElementType());
            }
            // Lists of lists, and arrays whose elements are lists, pass this check. Unity's
            // serializer skips fields that nest one collection in another.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Storable(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || (t.Namespace ?? "").StartsWith("System"))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Copies the kept fields of src into dst; references to objects in map go to their copies.
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null field stays null in the copy. Unity's serializer gives a field of a
                // [Serializable] class type a new instance instead of null.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _:
                    return value;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    }
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map, depth));
                    }
                    return newList;
            }
            Type t = value.GetType();
            // Beyond a depth of 10, the value is not copied; the original and the copy share the
            // same instance. Unity's serializer stops at its depth limit of 10 and stores nothing
            // deeper.
            if (t.IsPrimitive || t.IsEnum || (t.IsValueType && t.Assembly == engine) || depth > 10)
            {
                return value;
            }
            (value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            object made = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? (t.IsValueType ? Activator.CreateInstance(t) : FormatterServices.GetUninitializedObject(t))
                : Activator.CreateInstance(t, true);
            CopyFields(value, made, map, depth + 1);
            (made as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return made;
        }

        // Instantiate: the GameObject tree of a GameObject or of one of its components is copied whole.
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject root = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copyRoot = CopyTree(root, map);
            copyRoot.name = root.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                }
            }
            Transform rt = copyRoot.transform, ot2 = root.transform;
            rt.SetParentRaw(parent);
            if (worldPositionStays || parent == null)
            {
                rt.position = ot2.position;
                rt.rotation = ot2.rotation;
            }
            foreach (Transform t in rt.SelfAndDescendants().ToArray())
            {
                if (t.gameObject.activeInHierarchy && !t.gameObject.destroyed)
                {
                    t.gameObject.OnActivationChanged(true);
                }
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            Transform st = src.transform;
            Transform tt = st is RectTransform srt
                ? new RectTransform { sizeDelta = srt.sizeDelta }
                : new Transform();
            tt.localPosition = st.localPosition;
            tt.localRot = st.localRot;
            tt.localScale = st.localScale;
            var copy = new GameObject(src.name, tt, src.activeSelf) { tag = src.tag };
            map[src] = copy;
            map[st] = tt;
            foreach (Component c in src.components.ToArray())
            {
                if (c is Transform)
                {
                    continue;
                }
                var made = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                {
                    ((Behaviour)made).SetEnabledRaw(b.enabled);
                }
                copy.AttachRaw(made);
                map[c] = made;
            }
            foreach (Transform child in st.Children().ToArray())
            {
                CopyTree(child.gameObject, map).transform.SetParentRaw(tt);
            }
            return copy;
        }
    }

    // Json for settings assets read with the engine's field rules.
    internal sealed class UnityJson : DefaultContractResolver
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new UnityJson() };

        protected override JsonContract CreateContract(Type objectType)
        {
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
            {
                JsonObjectContract c = CreateObjectContract(objectType);
                c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                return c;
            }
            return base.CreateContract(objectType);
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return Serializer.Fields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }
    }
}
