// Stand-in for the Unity engine: ScriptableObject, TextAsset and Resources, read from the Resources folder beside the program.
// <path>.json holding {"components": [...], "children": [...]} is a prefab; any other <path>.json is a ScriptableObject
// (its class from "$type", else the type asked for), or an animator controller asked for as one ({"parameters": [...], "states": [...]});
// <path>.xml/.txt/.bytes is a TextAsset. Art and prefabs with no file are blank placeholders. A UnityEvent field is a list of persistent calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = Create(type);
            EngineLoop.Send(so, "Awake");
            EngineLoop.Send(so, "OnEnable");
            return so;
        }

        internal static ScriptableObject Create(Type type)
        {
            var so = (ScriptableObject)Serializer.New(type);
            Serializer.InitDefaults(so, 0);
            return so;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public byte[] bytes => Encoding.UTF8.GetBytes(text);
    }

    public static class Resources
    {
        static readonly string[] extensions = { ".json", ".xml", ".txt", ".bytes" };
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            var asset = Asset(path, systemTypeInstance);
            return asset == null ? Placeholder(path, systemTypeInstance) : Pick(asset, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => extensions.Contains(Path.GetExtension(f)))
                .Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
                .Select(f => f.Substring(0, f.Length - Path.GetExtension(f).Length))
                .Distinct().OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Pick(Asset(f, typeof(T), true), typeof(T))).OfType<T>().ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };

        internal static void Clear()
        {
            foreach (var o in assets.Values.Concat(placeholders.Values)) EngineLoop.DestroyNow(o as GameObject ?? (o as Component)?.go);
            assets.Clear();
            placeholders.Clear();
        }

        static string Name(string path) => path.Substring(path.LastIndexOf('/') + 1);

        static Object Pick(Object asset, Type type)
        {
            if (asset == null || type.IsInstanceOfType(asset)) return asset;
            return asset is GameObject g && (typeof(Component).IsAssignableFrom(type) || type.IsInterface) ? g.GetComponent(type) : null;
        }

        // strict (LoadAll): a ScriptableObject file with no "$type" is taken as the asked type only if that type has all its fields.
        static Object Asset(string path, Type type, bool strict = false)
        {
            string typedKey = path + "|" + type.FullName;
            if (assets.TryGetValue(path, out var found) || assets.TryGetValue(typedKey, out found))
                if (!Object.IsNull(found)) return found;
            var file = extensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            if (file == null) return null;
            var text = File.ReadAllText(file);
            if (!file.EndsWith(".json") || type == typeof(TextAsset))
                return assets[file.EndsWith(".json") ? typedKey : path] = new TextAsset(text) { name = Name(path) };
            using var doc = JsonDocument.Parse(text, options);
            var root = doc.RootElement;
            if (root.TryGetProperty("components", out _) || root.TryGetProperty("children", out _))
                return assets[path] = new JsonReader(path).Prefab(root);
            var concrete = root.TryGetProperty("$type", out var typeName) ? FindType(typeName.GetString()) : null;
            string key = concrete != null ? path : typedKey;
            if (strict && concrete == null && root.EnumerateObject().Any(p => !p.Name.StartsWith("$") && JsonReader.Member(type, p.Name) == null)) return null;
            concrete ??= type;
            bool controller = concrete == typeof(RuntimeAnimatorController), material = concrete == typeof(PhysicMaterial);
            if (!controller && !material && (!typeof(ScriptableObject).IsAssignableFrom(concrete) || concrete.IsAbstract))
                return assets[key] = new TextAsset(text) { name = Name(path) };
            var so = controller ? new RuntimeAnimatorController() : material ? new PhysicMaterial() : (Object)ScriptableObject.Create(concrete);
            so.name = Name(path);
            assets[key] = so;
            new JsonReader(path).Populate(so, root, false);
            EngineLoop.Send(so, "Awake");
            EngineLoop.Send(so, "OnEnable");
            return so;
        }

        // No file: art gets a blank object of the asked type; a prefab a blank GameObject (holding the asked component).
        static Object Placeholder(string path, Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(TextAsset) || type.IsInterface || type.IsAbstract && type != typeof(Object)) return null;
            bool prefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            string key = prefab ? path : path + "|" + type.FullName;
            if (!placeholders.TryGetValue(key, out var p) || Object.IsNull(p))
            {
                p = prefab ? new GameObject(Name(path), true) : (Object)Serializer.New(type);
                p.name = Name(path);
                placeholders[key] = p;
            }
            if (p is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type) ?? g.AddComponent(type);
            return p;
        }

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
            }).ToArray();
            t = all.FirstOrDefault(x => x.FullName == name || x.FullName?.Replace('+', '.') == name)
                ?? all.Where(x => x.Name == name).OrderBy(x => typeof(Object).IsAssignableFrom(x) ? 0 : 1).FirstOrDefault();
            if (t == null) throw new TypeLoadException("Resources: no type named '" + name + "'");
            return types[name] = t;
        }

        // Reads serialized fields from JSON: Object references are resource paths ("./a/b" = an object inside the prefab being read),
        // enums by name or number, a LayerMask by the names of its layers, nested classes and structs (Vector3, Color...) as objects, "$type" picks a subclass.
        class JsonReader
        {
            readonly string path;
            GameObject prefabRoot;
            readonly List<(object target, JsonElement data)> pending = new List<(object, JsonElement)>();

            public JsonReader(string path) { this.path = path; }

            public GameObject Prefab(JsonElement root)
            {
                prefabRoot = Build(root, Name(path), null);
                foreach (var (target, data) in pending) Populate(target, data, true);
                return prefabRoot;
            }

            GameObject Build(JsonElement e, string name, Transform parent)
            {
                var g = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : name, true);
                if (parent != null)
                {
                    g.transform.parentT = parent;
                    parent.children.Add(g.transform);
                }
                if (e.TryGetProperty("active", out var active)) g.activeSelfField = active.GetBoolean();
                if (e.TryGetProperty("layer", out var layer)) g.layer = layer.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(layer.GetString()) : layer.GetInt32();
                if (e.TryGetProperty("tag", out var tag)) g.tag = tag.GetString();
                var claimed = new HashSet<Component>();
                if (e.TryGetProperty("components", out var components))
                    foreach (var c in components.EnumerateArray())
                    {
                        var type = FindType((c.TryGetProperty("$type", out var t) ? t : c.GetProperty("type")).GetString());
                        var component = g.components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? g.AddComponent(type);
                        claimed.Add(component);
                        pending.Add((component, c));
                    }
                if (e.TryGetProperty("children", out var children))
                    foreach (var child in children.EnumerateArray()) Build(child, "GameObject", g.transform);
                return g;
            }

            public void Populate(object target, JsonElement data, bool component)
            {
                var type = target.GetType();
                foreach (var p in data.EnumerateObject())
                {
                    if (p.Name.StartsWith("$") || component && p.Name == "type" && !data.TryGetProperty("$type", out _)) continue;
                    var member = Member(type, p.Name);
                    if (member is FieldInfo field) field.SetValue(target, Read(p.Value, field.FieldType));
                    else if (member is PropertyInfo property) property.SetValue(target, Read(p.Value, property.PropertyType));
                    else Debug.LogWarning("Resources '" + path + "': " + type.Name + " has no field or property '" + p.Name + "'");
                }
            }

            internal static MemberInfo Member(Type type, string name)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; t != null; t = t.BaseType)
                    if (t.GetField(name, flags) is FieldInfo f) return f;
                for (var t = type; t != null; t = t.BaseType)
                    if (t.GetProperty(name, flags) is PropertyInfo p && p.CanWrite) return p;
                return null;
            }

            object Read(JsonElement e, Type t)
            {
                if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
                t = Nullable.GetUnderlyingType(t) ?? t;
                if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                if (t == typeof(bool)) return e.GetBoolean();
                if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
                if (t.IsPrimitive || t == typeof(decimal))
                    return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? e.GetString() : (object)e.GetDouble(), t, CultureInfo.InvariantCulture);
                if (typeof(Object).IsAssignableFrom(t) || t.IsInterface && e.ValueKind == JsonValueKind.String) return Reference(e.GetString(), t);
                if (t == typeof(LayerMask) && e.ValueKind == JsonValueKind.Array) return (LayerMask)LayerMask.GetMask(e.EnumerateArray().Select(x => x.GetString()).ToArray());
                if (t.IsArray)
                {
                    var items = e.EnumerateArray().Select(x => Read(x, t.GetElementType())).ToArray();
                    var array = Array.CreateInstance(t.GetElementType(), items.Length);
                    for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                    return array;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (var x in e.EnumerateArray()) list.Add(Read(x, t.GetGenericArguments()[0]));
                    return list;
                }
                if (typeof(UnityEventBase).IsAssignableFrom(t) && e.ValueKind == JsonValueKind.Array)
                {
                    var unityEvent = (UnityEventBase)Serializer.New(t);
                    foreach (var c in e.EnumerateArray()) unityEvent.calls.Add(Call(c));
                    return unityEvent;
                }
                var concrete = e.TryGetProperty("$type", out var typeName) ? FindType(typeName.GetString()) : t;
                var value = Serializer.New(concrete);
                if (!Serializer.IsEngine(concrete) && !concrete.IsValueType) Serializer.InitDefaults(value, 1);
                Populate(value, e, false);
                return value;
            }

            // A persistent call of a UnityEvent: {"target": "./Path", "type": "ComponentType", "method": "PublicMethod"}.
            PersistentCall Call(JsonElement c)
            {
                var type = FindType(c.GetProperty("type").GetString());
                var target = Reference(c.GetProperty("target").GetString(), type)
                    ?? throw new InvalidDataException("Resources '" + path + "': no " + type.Name + " at '" + c.GetProperty("target").GetString() + "'");
                return new PersistentCall { target = target, method = c.GetProperty("method").GetString() };
            }

            Object Reference(string s, Type t)
            {
                if (string.IsNullOrEmpty(s)) return null;
                if (prefabRoot == null || s != "." && !s.StartsWith("./")) return Load(s, t);
                var target = prefabRoot.transform;
                foreach (var part in s.Split('/').Skip(1)) target = target?.children.FirstOrDefault(c => c.name == part);
                if (target == null) throw new InvalidDataException("Resources '" + path + "': nothing at '" + s + "' in the prefab");
                return t.IsInstanceOfType(target.go) ? target.go : target.go.GetComponent(t);
            }
        }
    }
}
