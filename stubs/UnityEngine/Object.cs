// Stand-in for Unity's UnityEngine.Object (engine): destroyed-equals-null, Instantiate (deep copy), Destroy, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        /// <summary>
        /// Returns only the name; Unity's Object.ToString adds the type name in parentheses after
        /// it.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Clone(original, null, (position, rotation));

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Clone(original, parent, (position, rotation));

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.pendingDestroy.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                // Marks the root of the hierarchy even when given a child; Unity applies
                // DontDestroyOnLoad only to root objects and warns otherwise.
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        static T Clone<T>(T original, Transform parent, (Vector3 p, Quaternion r)? place) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Only GameObjects and components can be copied here: any other Object, which Unity's
            // Instantiate would clone, throws as if it were null.
            if (!src)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>();
            bool loading = Engine.loading;
            Engine.loading = true;  // no Awake until the whole copy is in place
            GameObject copy;
            try
            {
                copy = CopyTree(src, map);
                copy.name = src.name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component c)
                    {
                        CopyFields(c, (Component)pair.Value, map);
                    }
                }
                Transform t = copy.transform;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                }
                if (place != null)
                {
                    t.position = place.Value.p;
                    t.rotation = place.Value.r;
                }
            }
            finally
            {
                Engine.loading = loading;
            }
            Engine.AwakeTree(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.tag = src.tag;
            go.activeSelfField = src.activeSelfField;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (!(c is Transform))
                {
                    map[c] = go.AddComponentUnawoken(c.GetType());
                }
            }
            foreach (Transform child in src.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in FieldsOf(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
            }
        }

        // Stand-ins copy all their fields; game scripts only what Unity serializes (public or [SerializeField]).
        static FieldInfo[] FieldsOf(Type type)
        {
            if (!copiedFields.TryGetValue(type, out FieldInfo[] list))
            {
                var found = new List<FieldInfo>();
                for (Type t = type; t != typeof(Component) && t != null; t = t.BaseType)
                {
                    bool standIn = !IsGameScript(t);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly && !standIn)
                        {
                            continue;
                        }
                        if (standIn || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                        {
                            found.Add(f);
                        }
                    }
                }
                copiedFields[type] = list = found.ToArray();
            }
            return list;
        }

        static bool IsGameScript(Type t)
        {
            string ns = t.Namespace;
            return ns == null || ns == "ZennoVia" || ns.StartsWith("S.") || t.Name.StartsWith("O_");
        }

        static bool Serializable(Type t) => !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface
            && !(t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>));

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object c) ? c : o;
                case Array a when a.Rank == 1:
                    Array na = (Array)a.Clone();
                    for (int i = 0; i < na.Length; i++)
                    {
                        na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    }
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l)
                    {
                        nl.Add(CopyValue(e, map, depth + 1));
                    }
                    return nl;
            }
            Type t = v.GetType();
            // Serializable classes from other assemblies, and any nested deeper than eight levels,
            // are returned as the same instance, so the original and the copy share them; Unity's
            // clone never shares a plain serializable class instance with the original.
            if (t.IsClass && t.Assembly == typeof(Object).Assembly && t.IsDefined(typeof(SerializableAttribute), false)
                && !(v is Delegate) && depth < 8)
            {
                object n = RuntimeHelpers.GetUninitializedObject(t);
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                {
                    foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                    }
                }
                return n;
            }
            return v;
        }
    }
}
