// Stand-in for UnityEngine.Resources (engine not available here): reads Engine.ResourcesPath. .prefab (JSON read by
// BuildNode below) → never-awake GameObject template; .csv/.txt/.json → TextAsset; .wav → AudioClip; .controller →
// RuntimeAnimatorController; .png → Texture2D or Sprite; .asset (JSON with "type") → ScriptableObject. Loads are cached.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExts = { ".csv", ".txt", ".json", ".bytes", ".xml" };
        static readonly string[] Exts = TextExts.Concat(new[] { ".prefab", ".wav", ".controller", ".png", ".asset" }).ToArray();
        static Dictionary<string, List<string>> index; // relative path without extension → files
        static string indexedRoot;
        static readonly Dictionary<(string, bool), Object> cache = new Dictionary<(string, bool), Object>();
        static readonly Dictionary<(string, Type), Type> typeCache = new Dictionary<(string, Type), Type>();

        internal static void ClearCache() { cache.Clear(); index = null; }

        static Dictionary<string, List<string>> Index
        {
            get
            {
                if (index != null && indexedRoot == Engine.ResourcesPath) return index;
                indexedRoot = Engine.ResourcesPath;
                index = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                if (Directory.Exists(indexedRoot))
                    foreach (var f in Directory.EnumerateFiles(indexedRoot, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        if (!Exts.Contains(Path.GetExtension(f).ToLowerInvariant())) continue;
                        string rel = Path.GetRelativePath(indexedRoot, f).Replace('\\', '/');
                        rel = rel.Substring(0, rel.Length - Path.GetExtension(f).Length);
                        if (!index.TryGetValue(rel, out var l)) index[rel] = l = new List<string>();
                        l.Add(f);
                    }
                return index;
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!Index.TryGetValue(path.Trim('/'), out var files)) return null;
            foreach (var f in files)
            {
                var o = LoadAs(f, systemTypeInstance);
                if (o != null) return o;
            }
            return null;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = path.Trim('/');
            return Index.Where(kv => folder == "" || kv.Key.Equals(folder, StringComparison.OrdinalIgnoreCase) || kv.Key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase))
                .OrderBy(kv => kv.Key, StringComparer.Ordinal)
                .SelectMany(kv => kv.Value).Select(f => LoadAs(f, systemTypeInstance)).Where(o => o != null).ToArray();
        }

        // The asset stays usable; this engine keeps nothing to free.
        public static void UnloadAsset(Object assetToUnload) { }

        // Loads a file as the asked type, or null when the file cannot be that type.
        static Object LoadAs(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            bool sprite = ext == ".png" && type == typeof(Sprite);
            Object o;
            try { o = Cached(file, ext, sprite); }
            catch (Exception e) when (e is IOException || e is JsonException || e is FormatException || e is InvalidOperationException || e is KeyNotFoundException)
            {
                Debug.LogError("Resources: cannot read " + file + ": " + e.Message);
                return null;
            }
            if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            return type.IsInstanceOfType(o) ? o : null;
        }

        static Object Cached(string file, string ext, bool sprite)
        {
            if (cache.TryGetValue((file, sprite), out var o)) return o;
            string name = Path.GetFileNameWithoutExtension(file);
            // A .controller file is never read. Every load gives an empty
            // RuntimeAnimatorController, whereas in Unity the loaded controller holds the states
            // authored in the file.
            if (TextExts.Contains(ext)) o = new TextAsset(File.ReadAllBytes(file));
            else if (ext == ".wav") o = ReadWav(File.ReadAllBytes(file));
            else if (ext == ".controller") o = new RuntimeAnimatorController();
            else if (ext == ".png")
            {
                // Any .png loads as a Sprite here, wrapped around the cached Texture2D. In Unity,
                // Resources.Load returns a Sprite only for an image imported as one.
                if (sprite) o = new Sprite((Texture2D)Cached(file, ext, false));
                else { var tex = new Texture2D(2, 2); tex.LoadImage(File.ReadAllBytes(file)); o = tex; }
            }
            else if (ext == ".prefab") return LoadPrefab(file, name);
            else if (ext == ".asset") return LoadAsset(file, name);
            o.objName = name;
            return cache[(file, sprite)] = o;
        }

        /// <summary>
        /// Only length is set: the data chunk size divided by the byte rate from the fmt chunk. No
        /// samples are kept, unlike a clip imported by Unity. For example, 88200 data bytes at a
        /// byte rate of 44100 give 2 seconds.
        /// </summary>
        static AudioClip ReadWav(byte[] d)
        {
            var clip = new AudioClip();
            int byteRate = 0;
            for (int p = 12; p + 8 <= d.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(d, p, 4);
                int size = BitConverter.ToInt32(d, p + 4);
                if (id == "fmt ")
                {
                    byteRate = BitConverter.ToInt32(d, p + 16);
                }
                else if (id == "data")
                {
                    int len = Math.Min(size, d.Length - p - 8);
                    clip.length = byteRate > 0 ? (float)len / byteRate : 0f;
                }
                p += 8 + size + (size & 1);
            }
            return clip;
        }

        // ---- prefabs and assets ----
        class Ctx { public GameObject root; public string file; }
        static readonly JsonDocumentOptions JsonOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        static GameObject LoadPrefab(string file, string name)
        {
            using (var doc = JsonDocument.Parse(File.ReadAllText(file), JsonOptions))
            {
                Engine.templateDepth++;
                try
                {
                    var pending = new List<(object, JsonElement)>();
                    var root = BuildNode(doc.RootElement, null, 0, name, pending, file);
                    cache[(file, false)] = root;
                    var ctx = new Ctx { root = root, file = file };
                    foreach (var (target, obj) in pending) ApplyMembers(target, obj, ctx);
                    return root;
                }
                finally { Engine.templateDepth--; }
            }
        }

        static GameObject BuildNode(JsonElement n, Transform parent, int parentLayer, string defaultName, List<(object, JsonElement)> pending, string file)
        {
            var g = new GameObject(n.TryGetProperty("name", out var nm) ? nm.GetString() : defaultName);
            if (parent != null) { g.tr.parentT = parent; parent.children.Add(g.tr); }
            if (n.TryGetProperty("active", out var act)) g.activeFlag = act.GetBoolean();
            if (n.TryGetProperty("tag", out var tag)) g.tag = tag.GetString();
            g.layer = parentLayer;
            if (n.TryGetProperty("layer", out var layer))
            {
                if (layer.ValueKind == JsonValueKind.Number) g.layer = layer.GetInt32();
                else
                {
                    g.layer = LayerMask.NameToLayer(layer.GetString());
                    if (g.layer < 0) { Debug.LogError("Prefab " + file + ": unknown layer '" + layer.GetString() + "'"); g.layer = 0; }
                }
            }
            if (n.TryGetProperty("position", out var pos)) g.tr.localPosition = (Vector3)Convert(pos, typeof(Vector3), null);
            if (n.TryGetProperty("rotation", out var rot)) g.tr.localRotation = Quaternion.Euler((Vector3)Convert(rot, typeof(Vector3), null));
            if (n.TryGetProperty("scale", out var scl)) g.tr.localScale = (Vector3)Convert(scl, typeof(Vector3), null);
            var claimed = new HashSet<Component>();
            if (n.TryGetProperty("components", out var comps))
                foreach (var c in comps.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    var t = ResolveType(typeName, typeof(Component));
                    if (t == null) { Debug.LogError("Prefab " + file + ": unknown component type '" + typeName + "'"); continue; }
                    var comp = g.comps.FirstOrDefault(x => x.GetType() == t && !claimed.Contains(x)) ?? g.AddComponent(t);
                    claimed.Add(comp);
                    pending.Add((comp, c));
                }
            if (n.TryGetProperty("children", out var children))
                foreach (var ch in children.EnumerateArray()) BuildNode(ch, g.tr, g.layer, "GameObject", pending, file);
            return g;
        }

        static Object LoadAsset(string file, string name)
        {
            using (var doc = JsonDocument.Parse(File.ReadAllText(file), JsonOptions))
            {
                string typeName = doc.RootElement.GetProperty("type").GetString();
                var t = ResolveType(typeName, typeof(ScriptableObject));
                if (t == null) { Debug.LogError("Asset " + file + ": unknown type '" + typeName + "'"); return null; }
                var o = (Object)Activator.CreateInstance(t, true);
                o.objName = name;
                cache[(file, false)] = o;
                ApplyMembers(o, doc.RootElement, new Ctx { file = file });
                return o;
            }
        }

        const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static void ApplyMembers(object target, JsonElement obj, Ctx ctx)
        {
            foreach (var p in obj.EnumerateObject())
            {
                if (p.Name == "type") continue; // the class; a member called "type" is written ".type"
                try
                {
                    if (!SetMember(target, p.Name.TrimStart('.'), p.Value, ctx))
                        Debug.LogError("Resources " + ctx.file + ": " + target.GetType().Name + " has no settable member '" + p.Name + "'");
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidOperationException || e is KeyNotFoundException || e is TargetInvocationException)
                {
                    Debug.LogError("Resources " + ctx.file + ": " + target.GetType().Name + "." + p.Name + ": " + (e.InnerException ?? e).Message);
                }
            }
        }

        static bool SetMember(object target, string name, JsonElement value, Ctx ctx)
        {
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                var f = t.GetField(name, MemberFlags);
                // A public field marked NonSerialized is still set here, whereas Unity's
                // serializer skips it.
                if (f != null && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                {
                    f.SetValue(target, Convert(value, f.FieldType, ctx));
                    return true;
                }
                // Unity's serializer fills only fields, but here a settable, non-indexed property
                // with the same name is also set.
                var p = t.GetProperty(name, MemberFlags);
                if (p != null && p.SetMethod != null && p.GetIndexParameters().Length == 0)
                {
                    p.SetValue(target, Convert(value, p.PropertyType, ctx));
                    return true;
                }
            }
            return false;
        }

        static float F(JsonElement a, int i) => a.GetArrayLength() > i ? a[i].GetSingle() : 0f;

        static object Convert(JsonElement v, Type t, Ctx ctx)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDecimal(), t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
            if (t == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), F(v, 2));
            if (t == typeof(Quaternion)) return v.GetArrayLength() == 4 ? new Quaternion(F(v, 0), F(v, 1), F(v, 2), F(v, 3)) : Quaternion.Euler(F(v, 0), F(v, 1), F(v, 2));
            if (t == typeof(Color)) return new Color(F(v, 0), F(v, 1), F(v, 2), v.GetArrayLength() > 3 ? F(v, 3) : 1f);
            if (t == typeof(Rect)) return new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
            // Object fields take a path string here instead of the file and GUID references that
            // Unity uses.
            if (typeof(Object).IsAssignableFrom(t)) return Reference(v.GetString(), t, ctx);
            if (t.IsArray)
            {
                var items = v.EnumerateArray().Select(e => Convert(e, t.GetElementType(), ctx)).ToList();
                var a = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (var e in v.EnumerateArray()) l.Add(Convert(e, t.GetGenericArguments()[0], ctx));
                return l;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                object o = Cloner.NewInstance(t);
                ApplyMembers(o, v, ctx);
                return o;
            }
            throw new FormatException("cannot read " + v.GetRawText() + " as " + t.Name);
        }

        // "@Path/To/Child", "@Path:Type" (inside the same prefab) or "asset:Path" (a Resources asset).
        static Object Reference(string s, Type t, Ctx ctx)
        {
            Object o = null;
            if (s.StartsWith("@") && ctx.root != null)
            {
                string path = s.Substring(1), typeName = null;
                int colon = path.IndexOf(':');
                if (colon >= 0) { typeName = path.Substring(colon + 1); path = path.Substring(0, colon); }
                var tr = path == "" ? ctx.root.tr : ctx.root.tr.Find(path);
                if (tr != null)
                {
                    if (typeName != null) { var ct = ResolveType(typeName, typeof(Component)); o = ct == null ? null : tr.go.GetComponent(ct); }
                    else if (t.IsAssignableFrom(typeof(GameObject))) o = tr.go;
                    else if (typeof(Component).IsAssignableFrom(t)) o = tr.go.GetComponent(t);
                }
            }
            else if (s.StartsWith("asset:"))
                o = Load(s.Substring(6), t);
            if (o == null || !t.IsInstanceOfType(o))
            {
                Debug.LogError("Resources " + ctx.file + ": reference '" + s + "' does not name a " + t.Name);
                return null;
            }
            return o;
        }

        static bool referencesLoaded;
        internal static Type ResolveType(string name, Type baseType)
        {
            if (typeCache.TryGetValue((name, baseType), out var t)) return t;
            t = FindType(name, baseType);
            if (t == null && !referencesLoaded)
            {
                referencesLoaded = true;
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies().ToList())
                    foreach (var r in a.GetReferencedAssemblies())
                        try { Assembly.Load(r); } catch (Exception) { }
                t = FindType(name, baseType);
            }
            if (t != null) typeCache[(name, baseType)] = t;
            return t;
        }

        static Type FindType(string name, Type baseType)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                var t = types.FirstOrDefault(x => x.Name == name && baseType.IsAssignableFrom(x) && !x.IsAbstract);
                if (t != null) return t;
            }
            return null;
        }
    }
}
