// Stand-in for Unity's serializer as the game sees it (inspector defaults of added components, Instantiate's copy): a plain replacement so the game's scripts run outside the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Inspector
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> copied = new Dictionary<Type, FieldInfo[]>();

        // The stand-ins' own bookkeeping lives in these types; their state is copied by hand.
        static bool IsEngineBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);

        static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

        // Fields Unity's serializer keeps: public or [SerializeField], not static, not [NonSerialized], of a serializable type.
        internal static FieldInfo[] Serialized(Type type)
        {
            if (!serialized.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsEngineBase(t) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && IsSerializable(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                serialized[type] = fields;
            }
            return fields;
        }

        // Fields Instantiate copies: the serialized ones of game types, every field of the stand-ins' own types.
        static FieldInfo[] Copied(Type type)
        {
            if (!copied.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsEngineBase(t) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if (IsStandIn(t) ? !f.IsInitOnly : Array.IndexOf(Serialized(type), f) >= 0)
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                copied[type] = fields;
            }
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            Type element = ElementOf(t);
            if (element != null)
            {
                return ElementOf(element) == null && IsSerializableValue(element);
            }
            return IsSerializableValue(t);
        }

        static bool IsSerializableValue(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType);

        static Type ElementOf(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? t.GetElementType() : typeof(void);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        /// <summary>
        /// Only null string, array and List fields are given empty values here. A null field of a
        /// [Serializable] class type stays null, whereas Unity's serializer gives it a new
        /// instance.
        /// </summary>
        internal static void ApplyDefaults(Component c)
        {
            foreach (FieldInfo f in Serialized(c.GetType()))
            {
                if (f.GetValue(c) != null)
                {
                    continue;
                }
                if (f.FieldType == typeof(string))
                {
                    f.SetValue(c, "");
                }
                else if (f.FieldType.IsArray)
                {
                    f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                }
                else if (ElementOf(f.FieldType) != null)
                {
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
        }

        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Copied(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map, IsStandIn(f.DeclaringType), 0));
            }
        }

        // Object references inside the copied hierarchy point to the copy's; arrays, lists and
        // [Serializable] objects are copied as Unity's serializer would.
        static object CopyValue(object value, Dictionary<Object, Object> map, bool shallow, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case Array a when a.Rank == 1:
                    Array newArray = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        newArray.SetValue(CopyValue(a.GetValue(i), map, shallow, depth + 1), i);
                    }
                    return newArray;
                case IList list when ElementOf(value.GetType()) != null:
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map, shallow, depth + 1));
                    }
                    return newList;
            }
            Type t = value.GetType();
            if (shallow || t.IsPrimitive || t.IsEnum || t == typeof(string) || depth > 7 || !t.IsDefined(typeof(SerializableAttribute), false))
            {
                return value;
            }
            object clone = t.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(t);
            foreach (FieldInfo f in Serialized(t))
            {
                f.SetValue(clone, CopyValue(f.GetValue(value), map, false, depth + 1));
            }
            return clone;
        }
    }

    static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original switch
            {
                GameObject g => g,
                Component c => c.go,
                _ => null
            };
            // An Object that is neither a GameObject nor a Component is returned as it is, not
            // copied, unlike Unity's Instantiate, which makes a new copy of, for example, a
            // ScriptableObject or a Material.
            if (source == null)
            {
                return original;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject copy = CloneTree(source, null, map, pairs);
            copy.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                copy.tr.localPos = position.Value;
                copy.tr.localRot = rotation.Value;
            }
            foreach ((Component from, Component to) in pairs)
            {
                Inspector.CopyFields(from, to, map);
                to.AfterCopy();
                Inspector.ApplyDefaults(to);
            }
            Host.RefreshTree(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject g = new GameObject(source.name, source.activeSelf);
            g.tag = source.tag;
            map[source] = g;
            foreach (Component c in source.components)
            {
                if (c.destroyed)
                {
                    continue;
                }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
                if (c is Behaviour b)
                {
                    ((Behaviour)n).SetEnabledQuiet(b.enabled);
                }
            }
            Transform t = g.tr;
            t.localPos = source.tr.localPos;
            t.localRot = source.tr.localRot;
            t.localScl = source.tr.localScl;
            t.parentT = parent;
            parent?.children.Add(t);
            foreach (Transform child in source.tr.children)
            {
                if (!child.destroyed)
                {
                    CloneTree(child.go, t, map, pairs);
                }
            }
            return g;
        }
    }
}
