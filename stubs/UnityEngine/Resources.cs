// Stand-in for the Unity engine's asset loading: Resources, AssetBundle, and Instantiate's deep
// clone. Prefabs are not stored: a GameObject asset is BUILT from the MonoBehaviour class named like
// the asset, its serialized reference fields filled with new child objects (recursively, with a
// cycle guard), plain values and array lengths taken from an optional view file
// <output>/Resources/Views/<ClassName>.json, and for an asset of a bundle the values of
// <output>/Resources/Views/<BundleName>/<ClassName>.json over them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv" };
        static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg" };

        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>A TextAsset from Resources/&lt;path&gt;.(json|txt|bytes|xml|csv), an image from
        /// .png/.jpg, else the prefab built from the class named like the last path segment; null when
        /// none of these exists.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            path = path.Replace('\\', '/').Trim('/');
            string key = type.FullName + "|" + path;
            if (s_Cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object asset = Find(path, type);
            if (asset != null) s_Cache[key] = asset;
            return asset;
        }

        internal static Object Find(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            string basePath = Path.Combine(Root, path);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in s_TextExtensions)
                {
                    if (File.Exists(basePath + ext)) return new TextAsset(File.ReadAllBytes(basePath + ext)) { name = name };
                }
            }
            if (type.IsAssignableFrom(typeof(Texture2D)) || type.IsAssignableFrom(typeof(Sprite)))
            {
                foreach (string ext in s_ImageExtensions)
                {
                    if (!File.Exists(basePath + ext)) continue;
                    Texture2D tex = new Texture2D(2, 2) { name = name };
                    tex.LoadImage(File.ReadAllBytes(basePath + ext));
                    if (type.IsAssignableFrom(typeof(Texture2D))) return tex;
                    return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }
            }
            if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
            {
                Type cls = Prefabs.FindClass(name);
                if (cls == null) return null;
                if (typeof(Component).IsAssignableFrom(type) && !type.IsAssignableFrom(cls)) return null;
                GameObject prefab = Prefabs.Build(cls, name);
                return typeof(Component).IsAssignableFrom(type) ? (Object)prefab.GetComponent(type) : prefab;
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest();
            EngineLoop.NextFrame(() =>
            {
                r.m_Asset = Load(path, type);
                r.Complete();
            });
            return r;
        }

        /// <summary>
        /// This stub finishes the operation at once and unloads nothing, unlike Unity, which frees
        /// assets no longer referenced and completes the operation later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>
        /// The body is empty, so the asset stays in memory and in the load cache. Unity frees the
        /// asset's memory here.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        internal static void ClearCache()
        {
            s_Cache.Clear();
            Prefabs.ClearViews();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle { get { return m_Bundle; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
        /// <summary>
        /// This holds at most the single asset this request loaded. Unity's request from
        /// LoadAllAssetsAsync lists every asset that was loaded.
        /// </summary>
        public Object[] allAssets { get { return m_Asset == null ? new Object[0] : new[] { m_Asset }; } }
    }

    /// <summary>A bundle has a name and builds its assets by asset name, like Resources.Load.</summary>
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

        internal AssetBundle(string name)
        {
            this.name = name ?? "";
            s_Loaded.Add(this);
        }

        /// <summary>
        /// This is always false here, even for a bundle holding scenes. In Unity it is true for a
        /// bundle built from scenes.
        /// </summary>
        public bool isStreamedSceneAssetBundle { get { return false; } }

        /// <summary>The bytes may be a JSON object with a "name"; any other content gives an unnamed bundle.</summary>
        public static AssetBundle LoadFromMemory(byte[] binary) { return LoadFromMemory(binary, 0); }

        /// <summary>
        /// The crc argument is ignored. Bytes that are not a bundle still give a bundle here, where
        /// Unity gives null and logs an error. Unity also rejects a bundle whose checksum does not
        /// match a nonzero crc.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            if (binary == null) return null;
            string name = "";
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(binary))
                {
                    if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("name", out JsonElement n) && n.ValueKind == JsonValueKind.String)
                    {
                        name = n.GetString();
                    }
                }
            }
            catch (JsonException)
            {
            }
            return new AssetBundle(name);
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return LoadFromMemoryAsync(binary, 0); }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest();
            EngineLoop.NextFrame(() =>
            {
                r.m_Bundle = LoadFromMemory(binary, crc);
                r.Complete();
            });
            return r;
        }

        public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0, 0); }
        public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path, crc, 0); }

        /// <summary>
        /// crc and offset are ignored, and the file's contents are never read; only its name
        /// without extension is used. Unity reads the bundle from the file starting at offset and
        /// checks a nonzero crc.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (!File.Exists(path)) return null;
            return new AssetBundle(Path.GetFileNameWithoutExtension(path));
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest();
            EngineLoop.NextFrame(() =>
            {
                r.m_Bundle = LoadFromFile(path);
                r.Complete();
            });
            return r;
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return s_Loaded.ToArray(); }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in s_Loaded.ToArray()) b.Unload(unloadAllObjects);
        }

        static string AssetKey(string name)
        {
            name = (name ?? "").Replace('\\', '/');
            name = name.Substring(name.LastIndexOf('/') + 1);
            int dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed) return null;
            string key = type.FullName + "|" + AssetKey(name);
            if (m_Assets.TryGetValue(key, out Object a) && a != null) return a;
            string outer = Prefabs.s_Bundle;
            Prefabs.s_Bundle = this.name;
            try
            {
                a = Resources.Find(AssetKey(name), type);
            }
            finally
            {
                Prefabs.s_Bundle = outer;
            }
            if (a != null) m_Assets[key] = a;
            return a;
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }

        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest r = new AssetBundleRequest();
            EngineLoop.NextFrame(() =>
            {
                r.m_Asset = LoadAsset(name, type);
                r.Complete();
            });
            return r;
        }

        /// <summary>
        /// This returns only assets that LoadAsset has already built and cached for this bundle.
        /// Unity loads and returns every asset the bundle contains.
        /// </summary>
        public Object[] LoadAllAssets() { return new List<Object>(m_Assets.Values).ToArray(); }

        /// <summary>
        /// This always returns an empty array. Unity returns the paths of all assets in the bundle.
        /// </summary>
        public string[] GetAllAssetNames() { return new string[0]; }

        /// <summary>
        /// This is true for any MonoBehaviour class name, whichever bundle is asked. Unity checks
        /// whether this bundle actually holds the named asset.
        /// </summary>
        public bool Contains(string name) { return Prefabs.FindClass(AssetKey(name)) != null; }

        /// <summary>
        /// The flag is ignored, and objects already loaded from the bundle survive. In Unity,
        /// Unload(true) also destroys every object that was loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            s_Loaded.Remove(this);
            m_Assets.Clear();
            m_Destroyed = true;
        }
    }

    /// <summary>Builds prefab assets from classes and view files.</summary>
    internal static class Prefabs
    {
        const int MaxDepth = 8;
        static readonly Dictionary<string, Type> s_Classes = new Dictionary<string, Type>();
        static readonly Dictionary<string, JsonDocument> s_Views = new Dictionary<string, JsonDocument>();

        internal static void ClearViews()
        {
            foreach (JsonDocument d in s_Views.Values) d?.Dispose();
            s_Views.Clear();
        }

        /// <summary>The MonoBehaviour class of that name (exact case first, then ignoring case),
        /// preferring the game's classes over the engine's.</summary>
        internal static Type FindClass(string name)
        {
            return FindClass(name, typeof(MonoBehaviour));
        }

        internal static Type FindClass(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string cacheKey = baseType.Name + "|" + name;
            if (s_Classes.TryGetValue(cacheKey, out Type t)) return t;
            Type exact = null, loose = null;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                string an = asm.GetName().Name;
                if (an.StartsWith("System") || an.StartsWith("Microsoft") || an == "mscorlib" || an == "netstandard") continue;
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = Array.FindAll(ex.Types, x => x != null);
                }
                bool engine = asm == typeof(Object).Assembly;
                foreach (Type c in types)
                {
                    if (c.IsAbstract || c.IsGenericTypeDefinition || !baseType.IsAssignableFrom(c)) continue;
                    if (c.Name == name && (exact == null || Serial.IsEngineType(exact) && !engine)) exact = c;
                    else if (string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) && (loose == null || Serial.IsEngineType(loose) && !engine)) loose = c;
                }
            }
            t = exact ?? loose;
            s_Classes[cacheKey] = t;
            return t;
        }

        internal static GameObject Build(Type type, string name)
        {
            Lifecycle.s_AssetBuild++;
            Lifecycle.s_Suspend++;
            try
            {
                GameObject go = new GameObject(name);
                BuildComponent(go, type, null, new List<Component>(), 0);
                return go;
            }
            finally
            {
                Lifecycle.s_AssetBuild--;
                Lifecycle.s_Suspend--;
            }
        }

        /// <summary>The name of the bundle whose asset is being built (null for Resources.Load):
        /// its view files Views/&lt;bundle&gt;/&lt;Class&gt;.json override the class's own values.</summary>
        internal static string s_Bundle;

        static JsonDocument ViewFile(string relative)
        {
            if (!s_Views.TryGetValue(relative, out JsonDocument doc))
            {
                string file = Path.Combine(Resources.Root, "Views", relative);
                doc = File.Exists(file) ? JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }) : null;
                s_Views[relative] = doc;
            }
            return doc;
        }

        static Dictionary<string, JsonElement> View(Type type, JsonElement? nested)
        {
            Dictionary<string, JsonElement> view = new Dictionary<string, JsonElement>();
            if (type != null)
            {
                JsonDocument[] docs = { ViewFile(type.Name + ".json"), string.IsNullOrEmpty(s_Bundle) ? null : ViewFile(s_Bundle + "/" + type.Name + ".json") };
                foreach (JsonDocument doc in docs)
                {
                    if (doc == null || doc.RootElement.ValueKind != JsonValueKind.Object) continue;
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject()) view[p.Name] = p.Value;
                }
            }
            if (nested.HasValue && nested.Value.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in nested.Value.EnumerateObject()) view[p.Name] = p.Value;
            }
            return view;
        }

        static Component BuildComponent(GameObject go, Type type, JsonElement? nested, List<Component> path, int depth)
        {
            Component c = go.AddComponent(type);
            path.Add(c);
            Dictionary<string, JsonElement> view = View(type, nested);
            if (view.TryGetValue("$components", out JsonElement extra) && extra.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement e in extra.EnumerateArray())
                {
                    Type et = e.ValueKind == JsonValueKind.String ? FindClass(e.GetString(), typeof(Component)) : null;
                    if (et == null) Debug.LogWarning("View of " + type.Name + ": no component class " + e.GetRawText());
                    else if (go.GetComponent(et) == null) BuildComponent(go, et, null, path, depth + 1);
                }
            }
            HashSet<string> used = FillFields(c, type, go, view, path, depth);
            foreach (KeyValuePair<string, JsonElement> kv in view)
            {
                if (!used.Contains(kv.Key)) SetProperty(c, kv.Key, kv.Value);
            }
            path.RemoveAt(path.Count - 1);
            return c;
        }

        /// <summary>A view key naming no field sets a public property of the component or of its
        /// RectTransform ({"text": "..."} on a Text, {"sizeDelta": {"x":..,"y":..}}); "active" sets the
        /// object's active flag; an asset property (AudioSource.clip) named by a string gets a blank
        /// asset of that name; "$components": ["EventTrigger", ...] adds more components to the
        /// object (built the same way).</summary>
        static void SetProperty(Component c, string key, JsonElement v)
        {
            if (key == "$components") return;
            if (key == "active")
            {
                if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) c.gameObject.m_ActiveSelf = v.GetBoolean();
                return;
            }
            foreach (object target in new object[] { c, c.transform })
            {
                PropertyInfo p = target.GetType().GetProperty(key, BindingFlags.Instance | BindingFlags.Public);
                if (p == null || !p.CanWrite) continue;
                if (typeof(Object).IsAssignableFrom(p.PropertyType))
                {
                    // An asset property named in the view ({"clip": "jackpot"}) gets a blank asset.
                    if (v.ValueKind != JsonValueKind.String || typeof(Component).IsAssignableFrom(p.PropertyType) || p.PropertyType == typeof(GameObject)) continue;
                    p.SetValue(target, MakeRef(p.PropertyType, v.GetString(), c.gameObject, null, new List<Component>(), MaxDepth));
                    return;
                }
                p.SetValue(target, Serial.Read(v, p.PropertyType, p.CanRead ? p.GetValue(target) : null, 0));
                return;
            }
        }

        static HashSet<string> FillFields(object target, Type type, GameObject owner, Dictionary<string, JsonElement> view, List<Component> path, int depth)
        {
            HashSet<string> used = new HashSet<string>();
            foreach (FieldInfo f in Serial.Fields(type))
            {
                bool has = view.TryGetValue(f.Name, out JsonElement v);
                if (has) used.Add(f.Name);
                Type ft = f.FieldType;
                object cur = f.GetValue(target);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    // {"field": null}: a reference the prefab leaves unassigned.
                    if (has && v.ValueKind == JsonValueKind.Null) f.SetValue(target, null);
                    else if (!(cur is Object o) || o == null) f.SetValue(target, MakeRef(ft, f.Name, owner, has ? v : (JsonElement?)null, path, depth));
                }
                else if (Serial.ElementType(ft) != null)
                {
                    Type et = Serial.ElementType(ft);
                    if (has && (v.ValueKind == JsonValueKind.Number || v.ValueKind == JsonValueKind.Array))
                    {
                        int count = v.ValueKind == JsonValueKind.Number ? v.GetInt32() : v.GetArrayLength();
                        IList list = Serial.NewList(ft, ft.IsArray ? count : 0);
                        for (int i = 0; i < count; i++)
                        {
                            JsonElement? ev = v.ValueKind == JsonValueKind.Array ? v[i] : (JsonElement?)null;
                            object item = MakeItem(et, f.Name + i, owner, ev, path, depth);
                            if (ft.IsArray) list[i] = item;
                            else list.Add(item);
                        }
                        f.SetValue(target, list);
                    }
                    else if (cur == null)
                    {
                        f.SetValue(target, Serial.NewList(ft, 0));
                    }
                }
                else if (Serial.IsStructured(ft))
                {
                    if (depth >= MaxDepth) continue;
                    object obj = cur ?? Serial.New(ft);
                    FillFields(obj, ft, owner, has && v.ValueKind == JsonValueKind.Object ? View(null, v) : new Dictionary<string, JsonElement>(), path, depth + 1);
                    f.SetValue(target, obj);
                }
                else if (has)
                {
                    f.SetValue(target, Serial.Read(v, ft, cur, 0));
                }
                else if (ft == typeof(string) && cur == null)
                {
                    f.SetValue(target, "");
                }
            }
            return used;
        }

        static object MakeItem(Type et, string name, GameObject owner, JsonElement? v, List<Component> path, int depth)
        {
            if (typeof(Object).IsAssignableFrom(et)) return MakeRef(et, name, owner, v, path, depth);
            if (Serial.IsStructured(et))
            {
                object obj = Serial.New(et);
                FillFields(obj, et, owner, v.HasValue && v.Value.ValueKind == JsonValueKind.Object ? View(null, v) : new Dictionary<string, JsonElement>(), path, depth + 1);
                return obj;
            }
            object def = et.IsValueType ? Activator.CreateInstance(et) : et == typeof(string) ? "" : null;
            return v.HasValue ? Serial.Read(v.Value, et, def, 0) : def;
        }

        static GameObject NewChild(GameObject owner, string name, JsonElement? v)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParentRaw(owner.transform);
            if (v.HasValue && v.Value.ValueKind == JsonValueKind.Object && v.Value.TryGetProperty("active", out JsonElement a)
                && (a.ValueKind == JsonValueKind.True || a.ValueKind == JsonValueKind.False))
            {
                child.m_ActiveSelf = a.GetBoolean();
            }
            return child;
        }

        static Object MakeRef(Type ft, string name, GameObject owner, JsonElement? v, List<Component> path, int depth)
        {
            if (ft == typeof(GameObject))
            {
                // {"gChatGroup": "$owner"}: the field names the object that carries the component.
                if (v.HasValue && v.Value.ValueKind == JsonValueKind.String && v.Value.GetString() == "$owner") return owner;
                // A GameObject field standing for a prefab gets its classes from the view:
                // {"itemPrefab": {"$components": ["UILMainGameItem"], ...field values...}}.
                GameObject child = NewChild(owner, name, v);
                if (depth < MaxDepth && v.HasValue && v.Value.ValueKind == JsonValueKind.Object
                    && v.Value.TryGetProperty("$components", out JsonElement extra) && extra.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement e in extra.EnumerateArray())
                    {
                        Type et = e.ValueKind == JsonValueKind.String ? FindClass(e.GetString(), typeof(Component)) : null;
                        if (et != null && child.GetComponent(et) == null) BuildComponent(child, et, v, path, depth + 1);
                    }
                }
                return child;
            }
            if (typeof(Transform).IsAssignableFrom(ft)) return NewChild(owner, name, v).transform;
            if (typeof(Component).IsAssignableFrom(ft))
            {
                for (int i = path.Count - 1; i >= 0; i--)
                {
                    if (ft.IsInstanceOfType(path[i])) return path[i];
                }
                // A component that the view put on this object ("$components") is the one meant;
                // the field's view values set its properties.
                Component own = owner.GetComponent(ft);
                if (own != null)
                {
                    if (v.HasValue && v.Value.ValueKind == JsonValueKind.Object)
                    {
                        foreach (JsonProperty p in v.Value.EnumerateObject()) SetProperty(own, p.Name, p.Value);
                    }
                    return own;
                }
                if (depth >= MaxDepth) return null;
                Type concrete = Concrete(ft);
                if (concrete == null) return null;
                return BuildComponent(NewChild(owner, name, v), concrete, v, path, depth + 1);
            }
            if (ft == typeof(Sprite)) return Sprite.Blank(name);
            if (ft == typeof(Texture2D) || ft == typeof(Texture)) return new Texture2D(2, 2) { name = name };
            if (ft == typeof(AudioClip)) return new AudioClip { name = name };
            if (ft == typeof(TextAsset))
            {
                return new TextAsset(v.HasValue && v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString() : "") { name = name };
            }
            if (ft == typeof(AnimationClip)) return new AnimationClip { name = name };
            if (ft == typeof(RuntimeAnimatorController)) return new RuntimeAnimatorController { name = name };
            if (ft == typeof(Font)) return new Font(name);
            if (ft == typeof(Material)) return new Material((Shader)null) { name = name };
            if (ft.IsAbstract || ft == typeof(Object) || ft.GetConstructor(Type.EmptyTypes) == null) return null;
            Object o = (Object)Activator.CreateInstance(ft);
            o.name = name;
            return o;
        }

        /// <summary>The type to build for a field: itself, or for the engine's abstract UI bases the
        /// usual concrete one; other abstract types stay unset (null).</summary>
        static Type Concrete(Type ft)
        {
            if (!ft.IsAbstract) return ft;
            if (typeof(UI.Graphic).IsAssignableFrom(ft) && ft.IsAssignableFrom(typeof(UI.Image))) return typeof(UI.Image);
            if (ft.IsAssignableFrom(typeof(UI.Button))) return typeof(UI.Button);
            if (ft.IsAssignableFrom(typeof(UI.VerticalLayoutGroup))) return typeof(UI.VerticalLayoutGroup);
            return null;
        }
    }

    /// <summary>Object.Instantiate: deep-clones a GameObject hierarchy with its components; references
    /// inside the hierarchy point at the clones. Game classes copy their serialized fields (as the
    /// engine does); the engine's own components copy their state.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.ShallowCopy();
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root;
            Lifecycle.s_Suspend++;
            try
            {
                root = CloneTree(src, map);
                foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
                {
                    if (kv.Key is Component sc && !(sc is Transform)) CopyComponent(sc, (Component)kv.Value, map);
                }
                root.name = src.name + "(Clone)";
                if (parent != null)
                {
                    root.transform.SetParentRaw(parent);
                    // Only the world position is carried over. Unity's Instantiate with
                    // instantiateInWorldSpace keeps world rotation and scale as well.
                    if (worldStays) root.transform.position = src.transform.position;
                }
                if (pose != null)
                {
                    root.transform.position = pose.Item1;
                    root.transform.rotation = pose.Item2;
                }
            }
            finally
            {
                Lifecycle.s_Suspend--;
            }
            Lifecycle.Activate(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            map[src] = dst;
            map[src.transform] = dst.transform;
            CopyFields(src.transform, dst.transform, typeof(Transform), map, true);
            CopyFields(src.transform, dst.transform, typeof(RectTransform), map, true);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(d);
                if (c is Behaviour b) ((Behaviour)d).m_Enabled = b.m_Enabled;
                map[c] = d;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                if (child.gameObject.m_Destroyed) continue;
                CloneTree(child.gameObject, map).transform.SetParentRaw(dst.transform);
            }
            return dst;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                CopyFields(src, dst, t, map, Serial.IsEngineType(t));
            }
        }

        /// <summary>Fields declared by t: all non-readonly ones for engine types, the serialized ones
        /// for game types.</summary>
        static void CopyFields(object src, object dst, Type t, Dictionary<Object, Object> map, bool engine)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsLiteral) continue;
                if (engine)
                {
                    if (f.Name == "m_Parent" || f.Name == "m_GameObject") continue;
                }
                else if (!Serial.Fields(f.DeclaringType).Contains(f))
                {
                    continue;
                }
                f.SetValue(dst, Copy(f.GetValue(src), map, engine, 0));
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map, bool engine, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            // A UnityEvent in the clone starts empty here. Unity copies its persistent listeners,
            // the ones set in the Inspector, along with the other serialized fields.
            if (v is Events.UnityEventBase) return Serial.New(t);
            if (v is Delegate) return engine ? v : null;
            if (depth > 10) return null;
            if (v is Array arr && arr.Rank == 1)
            {
                Array r = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) r.SetValue(Copy(arr.GetValue(i), map, engine, depth + 1), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) r.Add(Copy(item, map, engine, depth + 1));
                return r;
            }
            if (Serial.IsStructured(t))
            {
                object r = Serial.New(t);
                bool eng = Serial.IsEngineType(t);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType) CopyFields(v, r, bt, map, eng);
                return r;
            }
            return engine ? v : null;
        }
    }
}
