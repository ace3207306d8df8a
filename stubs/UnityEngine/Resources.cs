// Stand-in for the Unity engine's Resources and TextAsset, and for the engine's serialization: Resources.Load reads
// files under StandIn.ResourcesPath (.prefab = the stand-in's JSON prefab form, .txt/.json/.bytes = TextAsset,
// .png/.jpg = Texture2D); Instantiate copies serialized fields; Unity's defaults and blank placeholders for missing art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        internal TextAsset() { }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache() { cache.Clear(); }

        /// <summary>The asset at Resources/&lt;path&gt;.&lt;ext&gt; (loaded once), or null. A prefab is a template kept
        /// out of the scene.</summary>
        public static Object Load(string path)
        {
            Object found;
            if (cache.TryGetValue(path, out found) && found) return found;
            foreach (string ext in new[] { ".prefab", ".txt", ".json", ".bytes", ".png", ".jpg" })
            {
                string file = Path.Combine(StandIn.ResourcesPath, path + ext);
                if (!File.Exists(file)) continue;
                if (ext == ".prefab") found = Serialization.LoadPrefab(file);
                else if (ext == ".png" || ext == ".jpg")
                {
                    Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                    tex.LoadImage(File.ReadAllBytes(file));
                    found = tex;
                }
                else found = new TextAsset { data = File.ReadAllBytes(file) };
                found.name = Path.GetFileName(path);
                cache[path] = found;
                return found;
            }
            return null;
        }

        /// <summary>
        /// This stub returns an already finished operation and frees nothing, and the Load cache is
        /// left as it is. Unity's UnloadUnusedAssets works asynchronously and unloads assets that
        /// nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    /// <summary>Unity's serialization rules as far as the stand-in needs them.</summary>
    internal static class Serialization
    {
        const BindingFlags All = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Fields Unity saves: public or [SerializeField], not static/readonly/[NonSerialized], of a type it saves.</summary>
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(All))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSaved(f.FieldType))
                        yield return f;
        }

        static bool IsSaved(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSaved(t.GetElementType());
            if (IsList(t)) return IsSaved(t.GetGenericArguments()[0]);
            return IsPlainSerializable(t);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>A [Serializable] class or struct of the game or the engine (Vector3, Color, AnimationCurve...).</summary>
        static bool IsPlainSerializable(Type t)
        {
            if (t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static object NewPlain(Type t)
        {
            object o;
            try { o = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            if (!t.IsValueType) ApplyDefaults(o, 0);
            return o;
        }

        internal static void ApplyDefaults(Component c) { ApplyDefaults(c, 0); }

        /// <summary>Null saved fields become "", empty arrays, new lists, new [Serializable] instances.</summary>
        static void ApplyDefaults(object o, int depth)
        {
            // Unity nests serialized plain classes down to a depth limit of 10. Here new instances
            // are made only while depth is below 6, so a [Serializable] field nested deeper stays
            // null where Unity would give it an instance; strings, arrays and lists at depth 6 are
            // still filled.
            if (depth > 6) return;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (f.GetValue(o) != null || f.FieldType.IsValueType) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(o, Activator.CreateInstance(t));
                else if (!typeof(Object).IsAssignableFrom(t) && depth < 6)
                {
                    object v = NewPlainNoDefaults(t);
                    f.SetValue(o, v);
                    ApplyDefaults(v, depth + 1);
                }
            }
        }

        static object NewPlainNoDefaults(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject src = original as GameObject;
            if (src == null && original is Component) src = ((Component)original).gameObject;
            if (src == null)
            {
                // This is a member-wise copy, so reference fields stay shared with the original.
                // For example, a Material clone shares its colour table, so SetColor on either one
                // changes both. Unity's Instantiate of such an asset gives an independent copy.
                Object copy = original.ShallowCopy();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(src, null, map);
            clone.name = src.name + "(Clone)";
            foreach (KeyValuePair<object, object> p in map.ToArray())
                if (p.Key is Component && !(p.Key is Transform))
                    foreach (FieldInfo f in Fields(p.Key.GetType())) f.SetValue(p.Value, Copy(f.GetValue(p.Key), map, 0));
            clone.transform.position = position ?? src.transform.position;
            clone.transform.localRotation = rotation ?? src.transform.rotation;
            foreach (object o in map.Values)
                if (o is GameObject) { ((GameObject)o).inScene = true; StandIn.Objects.Add((GameObject)o); }
            StandIn.ActivationChanged(clone, false);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(src.name, false);
            if (!src.activeSelf) g.SetActive(false);
            map[src] = g;
            map[src.transform] = g.transform;
            Transform s = src.transform, t = g.transform;
            t.localPosition = s.localPosition;
            t.localScale = s.localScale;
            t.localEulerAngles = s.localEulerAngles;
            t.localRotation = s.localRotation;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.components.Add(n);
                if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
                map[c] = n;
            }
            foreach (Transform child in s.children) CloneTree(child.gameObject, t, map);
            return g;
        }

        /// <summary>A saved value copied: objects inside the cloned hierarchy remapped, containers and
        /// [Serializable] instances copied deeply, other objects shared.</summary>
        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            Type t = v.GetType();
            if (t.IsArray)
            {
                Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth), i);
                return n;
            }
            if (IsList(t))
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) l.Add(Copy(e, map, depth));
                return l;
            }
            // A struct is returned whole. A list or array inside it therefore stays shared with
            // the original, and an Object reference inside it keeps pointing into the original
            // hierarchy, where Unity copies and remaps both. Past depth 6, class instances are
            // shared instead of copied, which also differs from Unity's deeper limit.
            if (t.IsValueType || depth > 6) return v;
            object o = NewPlainNoDefaults(t);
            foreach (FieldInfo f in Fields(t)) f.SetValue(o, Copy(f.GetValue(v), map, depth + 1));
            return o;
        }

        // ---- placeholders ----

        /// <summary>Null Object-typed saved fields get blank placeholders (children named like the field).</summary>
        internal static void FillPlaceholders(Component c, int depth)
        {
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                Type t = f.FieldType;
                if (!typeof(Object).IsAssignableFrom(t) || (object)f.GetValue(c) != null) continue;
                object p = Placeholder(c, t, f.Name, depth);
                if (p != null) f.SetValue(c, p);
            }
        }

        static Object Placeholder(Component owner, Type t, string name, int depth)
        {
            if (t.IsAbstract || owner.gameObject == null) return null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                GameObject g = new GameObject(name, owner.gameObject.inScene);
                g.SetActive(false);
                g.transform.SetParent(owner.transform, false);
                Object result = g;
                if (t == typeof(Transform)) result = g.transform;
                else if (t != typeof(GameObject))
                {
                    Component pc = g.AddComponent(t);
                    if (depth < 3) FillPlaceholders(pc, depth + 1);
                    result = pc;
                }
                g.SetActive(true);
                return result;
            }
            if (t == typeof(Object)) return null;
            Object o = (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }

        // ---- the prefab form ----

        internal static GameObject LoadPrefab(string file)
        {
            JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options))
            {
                List<KeyValuePair<Component, JsonElement>> values = new List<KeyValuePair<Component, JsonElement>>();
                GameObject root = Build(doc.RootElement, null, values, Path.GetFileNameWithoutExtension(file), file);
                foreach (KeyValuePair<Component, JsonElement> p in values)
                    if (p.Value.ValueKind == JsonValueKind.Object) foreach (JsonProperty v in p.Value.EnumerateObject())
                    {
                        FieldInfo f = FindField(p.Key.GetType(), v.Name);
                        if (f == null) { Debug.LogWarning("Prefab " + file + ": " + p.Key.GetType().Name + " has no field " + v.Name); continue; }
                        f.SetValue(p.Key, Convert(v.Value, f.FieldType, root, p.Key, f.Name));
                    }
                // Unity leaves an unassigned reference field of a prefab null. This stub fills
                // every such field with a blank placeholder (a child object named after the field,
                // or a new asset), so a game-side null check on that field finds an object here.
                foreach (KeyValuePair<Component, JsonElement> p in values) FillPlaceholders(p.Key, 1);
                return root;
            }
        }

        static GameObject Build(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> values, string name, string file)
        {
            JsonElement v;
            GameObject g = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : name, false);
            if (e.TryGetProperty("active", out v) && v.ValueKind == JsonValueKind.False) g.SetActive(false);
            if (parent != null) g.transform.SetParent(parent, false);
            if (e.TryGetProperty("components", out v))
                foreach (JsonElement ce in v.EnumerateArray())
                {
                    string typeName = ce.GetProperty("type").GetString();
                    Type type = FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new InvalidDataException(file + ": no component type " + typeName);
                    Component c = type == typeof(Transform) ? g.transform : g.GetComponent(type) ?? g.AddComponent(type);
                    JsonElement x;
                    if (ce.TryGetProperty("enabled", out x) && x.ValueKind == JsonValueKind.False && c is Behaviour) ((Behaviour)c).enabled = false;
                    values.Add(new KeyValuePair<Component, JsonElement>(c, ce.TryGetProperty("fields", out x) ? x : default(JsonElement)));
                }
            if (e.TryGetProperty("children", out v))
                foreach (JsonElement child in v.EnumerateArray()) Build(child, g.transform, values, "GameObject", file);
            return g;
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, All);
                if (f != null && !f.IsStatic) return f;
            }
            return null;
        }

        static object Convert(JsonElement v, Type t, GameObject root, Component owner, string name)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (v.ValueKind != JsonValueKind.String) return null;
                string path = v.GetString();
                Transform tr = path == "" ? root.transform : root.transform.Find(path);
                Object found = tr == null ? null : t.IsAssignableFrom(typeof(GameObject)) ? (Object)tr.gameObject
                    : typeof(Component).IsAssignableFrom(t) ? tr.gameObject.GetComponent(t) : null;
                if (found == null) Debug.LogWarning("Prefab " + root.name + ": no " + t.Name + " at \"" + path + "\" for " + name);
                return found;
            }
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t == typeof(float)) return v.GetSingle();
            if (t == typeof(double)) return v.GetDouble();
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDecimal(), t, CultureInfo.InvariantCulture);
            Type elem = t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
            if (elem != null)
            {
                List<object> items = new List<object>();
                if (v.ValueKind == JsonValueKind.Number && typeof(Object).IsAssignableFrom(elem))
                    for (int i = 0; i < v.GetInt32(); i++) items.Add(Placeholder(owner, elem, name + i, 1));
                else foreach (JsonElement e in v.EnumerateArray()) items.Add(Convert(e, elem, root, owner, name));
                IList list = t.IsArray ? (IList)Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                return list;
            }
            object o = NewPlain(t);
            foreach (JsonProperty p in v.EnumerateObject())
            {
                FieldInfo f = FindField(t, p.Name);
                if (f != null) f.SetValue(o, Convert(p.Value, f.FieldType, root, owner, p.Name));
            }
            return o;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>A type by full or simple name, from any loaded assembly (the game's or the stubs).</summary>
        internal static Type FindType(string name)
        {
            Type found;
            if (types.TryGetValue(name, out found)) return found;
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
            foreach (Assembly a in assemblies)
                if (found == null) found = a.GetType(name);
            foreach (Assembly a in assemblies)
            {
                string an = a.GetName().Name;
                if (found != null || an.StartsWith("System") || an.StartsWith("Microsoft") || an == "mscorlib" || an == "netstandard") continue;
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                found = all.FirstOrDefault(x => x.Name == name);
            }
            if (found != null) types[name] = found;
            return found;
        }
    }
}
