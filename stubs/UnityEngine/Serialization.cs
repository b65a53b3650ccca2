// Stand-in for Unity's engine (serialized fields, Instantiate's copy, blank placeholders): not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Which fields Unity would serialize, and how it fills and copies them.</summary>
    internal static class Serialization
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly HashSet<Type> s_EngineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };
        static readonly Dictionary<Type, FieldInfo[]> s_Cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public or [SerializeField] instance fields; for the stand-ins' own classes, every field (their state).</summary>
        public static FieldInfo[] Fields(Type type)
        {
            if (s_Cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !s_EngineBases.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool stub = t.Assembly == typeof(Object).Assembly;
                    if (f.IsPublic || stub || f.IsDefined(typeof(SerializeField))) list.Add(f);
                }
            return s_Cache[type] = list.ToArray();
        }

        /// <summary>As Unity fills a new component: no null string, array or list in a serialized field.</summary>
        public static void FillEmpty(object c)
        {
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                if (f.GetValue(c) != null || f.IsInitOnly) continue;
                Type ft = f.FieldType;
                if (ft == typeof(string)) f.SetValue(c, "");
                else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
            }
        }

        static bool Copyable(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || t.IsArray
                || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass;
        }

        public static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                if (Copyable(f.FieldType)) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case string _: return v;
                case Object o: return map != null && map.TryGetValue(o, out Object m) ? m : o;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return na;
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && depth < 8 && !typeof(Delegate).IsAssignableFrom(t))
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(Flags))
                        f.SetValue(copy, typeof(Delegate).IsAssignableFrom(f.FieldType) ? f.GetValue(v) : CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }
    }

    /// <summary>Instantiate: a deep copy of an object tree whose inner references point into the copy.</summary>
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            Engine.BeginBuild();
            GameObject root = CloneTree(srcGo, map, pairs);
            root.name = srcGo.name + "(Clone)";
            foreach (var (s, d) in pairs)
            {
                Serialization.CopyFields(s, d, map);
                if (d is Behaviour db) db.m_Enabled = ((Behaviour)s).m_Enabled;
            }
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
            Engine.EndBuild(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.m_ActiveSelf = src.m_ActiveSelf;
            g.m_Placeholder = src.m_Placeholder;
            g.m_PlaceholderDepth = src.m_PlaceholderDepth;
            map[src] = g; map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = Engine.CreateComponent(c.GetType());
                g.Attach(nc);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (Transform child in src.transform.m_Children)
                CloneTree(child.gameObject, map, pairs).transform.SetParent(g.transform, false);
            return g;
        }
    }

    /// <summary>
    /// Blank placeholders for what a scene or prefab would hold. A placeholder object's components get blank child
    /// objects for their null component or GameObject references (to a small depth), and GetComponent on it adds a
    /// missing component. Nothing is drawn.
    /// </summary>
    public static class Placeholders
    {
        public static int MaxDepth = 2;

        /// <summary>Objects the host supplies for a reference type (a prefab made in its scene set-up); used instead of a blank one.</summary>
        public static readonly Dictionary<Type, Object> Supplied = new Dictionary<Type, Object>();

        /// <summary>Marks an object (and its children) as placeholder content and fills its components' references.</summary>
        public static GameObject Mark(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
            {
                t.gameObject.m_Placeholder = true;
                foreach (Component c in t.gameObject.m_Components.ToList()) Fill(c);
            }
            return go;
        }

        /// <summary>Fills the null references of the components of an object built by the host (and its children) with
        /// blank placeholder objects; the object itself stays as built.</summary>
        public static GameObject FillReferences(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
                foreach (Component c in t.gameObject.m_Components.ToList()) Fill(c, true);
            return go;
        }

        /// <summary>Fills the component's null references with blank children; a blank part of an object the host
        /// built holds just the component of its field (it adds none when asked for another).</summary>
        internal static void Fill(Component c, bool blank = false)
        {
            GameObject owner = c.gameObject;
            if (owner.m_PlaceholderDepth >= MaxDepth) return;
            foreach (FieldInfo f in Serialization.Fields(c.GetType()))
            {
                if (f.GetValue(c) is object v && !(v is Object o && o == null)) continue;
                // a stand-in's own state is no part of a scene
                if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                Type ft = f.FieldType;
                if (ft != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)) continue;
                if (Supplied.TryGetValue(ft, out Object supplied) && supplied != null) { f.SetValue(c, supplied); continue; }
                var child = new GameObject(f.Name) { m_Placeholder = !blank, m_PlaceholderDepth = owner.m_PlaceholderDepth + 1 };
                if (owner.m_Asset) Engine.MakeAsset(child);
                child.transform.SetParent(c.transform, false);
                // a screen's part starts hidden, as in a scene until its code shows it
                child.m_ActiveSelf = false;
                Component part = ft == typeof(GameObject) ? null : blank ? child.AddComponent(ft) : child.GetComponent(ft);
                if (blank && part != null) Fill(part, true);
                f.SetValue(c, ft == typeof(GameObject) ? (object)child : part);
            }
        }

        static readonly Dictionary<(string, Type), Object> s_Assets = new Dictionary<(string, Type), Object>();
        static Placeholders() { Engine.ResetHooks += s_Assets.Clear; }

        /// <summary>
        /// Resources.Load of what is not a text asset: a blank asset of the asked type, the same one for the same path.
        /// A GameObject or component type gives a placeholder prefab (holding that component) that stays out of the scene.
        /// </summary>
        internal static Object Asset(string path, Type type)
        {
            if (s_Assets.TryGetValue((path, type), out Object found) && found != null) return found;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object asset = null;
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name);
                Engine.MakeAsset(go);
                Mark(go);
                asset = type == typeof(Object) || type == typeof(GameObject) ? go : (Object)go.GetComponent(type);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) asset = ScriptableObject.CreateInstance(type);
            else if (!type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                asset = (Object)Activator.CreateInstance(type, true);
            if (asset != null) { asset.name = name; s_Assets[(path, type)] = asset; }
            return asset;
        }

        internal static Component AddMissing(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsInterface || type.ContainsGenericParameters) return null;
            if (type.IsAbstract && (type = Concrete(type)) == null) return null;
            return go.AddComponent(type);
        }

        static readonly Dictionary<Type, Type> s_Concrete = new Dictionary<Type, Type>();

        /// <summary>For an abstract component type, the first concrete one of its own assembly that derives from it, by name.</summary>
        static Type Concrete(Type type)
        {
            if (!s_Concrete.TryGetValue(type, out Type found))
                s_Concrete[type] = found = type.Assembly.GetTypes()
                    .Where(t => type.IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                    .OrderBy(t => t.Name, StringComparer.Ordinal).FirstOrDefault();
            return found;
        }
    }
}
