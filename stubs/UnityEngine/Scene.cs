// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement: scenes are built
// in code by a builder registered with the stand-in-only SceneManager.RegisterScene) and for Unity's
// RemoteSettings service (its keys come from the JSON file named by GAME_REMOTE_SETTINGS, default
// <output>/remote_settings.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
        internal int m_Index;

        public string name { get { return m_Name ?? ""; } }
        public int buildIndex { get { return m_Index; } }
        public bool isLoaded { get { return m_Name != null; } }
        public bool IsValid() { return m_Name != null; }
        public int rootCount { get { return GetRootGameObjects().Length; } }

        /// <summary>
        /// Unlike Unity, which returns only the roots that belong to this scene, this stub returns
        /// every live root object that is not marked DontDestroyOnLoad, whichever Scene value it is
        /// called on.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            return GameObject.s_Live.FindAll(g => !g.m_Destroyed && g.transform.parent == null && !g.m_DontDestroyOnLoad).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Name != b.m_Name; }
        public override bool Equals(object other) { return other is Scene s && s == this; }
        public override int GetHashCode() { return (m_Name ?? "").GetHashCode(); }
    }

    public static class SceneManager
    {
        static readonly List<string> s_Order = new List<string>();
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static Scene s_Active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        /// <summary>
        /// Additive loads are not counted here, so this is at most 1, unlike Unity, which counts
        /// every loaded scene.
        /// </summary>
        public static int sceneCount { get { return s_Active.isLoaded ? 1 : 0; } }
        public static int sceneCountInBuildSettings { get { return s_Order.Count; } }

        /// <summary>Stand-in-only: LoadScene/LoadSceneAsync(name) runs build to make the scene's root objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!s_Builders.ContainsKey(name)) s_Order.Add(name);
            s_Builders[name] = build;
        }

        public static Scene GetActiveScene() { return s_Active; }

        /// <summary>
        /// Only the active scene is searched, unlike Unity, which also finds scenes loaded
        /// additively.
        /// </summary>
        public static Scene GetSceneByName(string name) { return s_Active.name == name ? s_Active : default(Scene); }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Order.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return LoadSceneAsync(s_Order[sceneBuildIndex], mode);
        }

        /// <summary>Loads on the next frame: Single mode first destroys every root object that is not
        /// marked DontDestroyOnLoad, then the registered builder runs.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            // Progress starts at 0.9 right away, unlike Unity, which raises it step by step while
            // the scene loads.
            op.progress = 0.9f;
            EngineLoop.NextFrame(() => Perform(sceneName, mode, op));
            return op;
        }

        static void Perform(string sceneName, LoadSceneMode mode, AsyncOperation op)
        {
            if (!op.allowSceneActivation)
            {
                EngineLoop.NextFrame(() => Perform(sceneName, mode, op));
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                Scene old = s_Active;
                foreach (GameObject go in GameObject.s_Live.ToArray())
                {
                    if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad) Lifecycle.DestroyNow(go);
                }
                if (old.isLoaded) sceneUnloaded?.Invoke(old);
                s_Active = new Scene { m_Name = sceneName, m_Index = s_Order.IndexOf(sceneName) };
                Time.MarkLevelLoad();
            }
            s_Builders[sceneName]();
            op.Complete();
            sceneLoaded?.Invoke(new Scene { m_Name = sceneName, m_Index = s_Order.IndexOf(sceneName) }, mode);
        }

        /// <summary>
        /// The name is ignored and nothing is destroyed or announced: unlike Unity, which removes
        /// the scene's objects and raises sceneUnloaded, this stub only returns an operation that
        /// is already complete.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>Forgets the active scene (EngineLoop.Reset); registered builders stay.</summary>
        internal static void ResetState()
        {
            s_Active = default(Scene);
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}

namespace UnityEngine
{
    /// <summary>Unity's remote config service: ForceUpdate reads the settings file on the next frame,
    /// then raises Updated and Completed(true, true, 200); a missing or unreadable file raises
    /// Completed(false, false, -1). Values that are not JSON strings are returned as their JSON text.</summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;
        public static event Action BeforeFetchFromServer;
        public static event Action<bool, bool, int> Completed;

        static Dictionary<string, string> s_Values;
        static bool s_FromServer;

        static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_REMOTE_SETTINGS");
                return string.IsNullOrEmpty(p) ? Path.Combine(AppContext.BaseDirectory, "remote_settings.json") : p;
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null) s_Values = Read() ?? new Dictionary<string, string>();
                return s_Values;
            }
        }

        static Dictionary<string, string> Read()
        {
            try
            {
                string file = FilePath;
                if (!File.Exists(file)) return null;
                Dictionary<string, string> values = new Dictionary<string, string>();
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) return null;
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                    }
                }
                return values;
            }
            catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
            {
                Debug.LogWarning("RemoteSettings: " + ex.Message);
                return null;
            }
        }

        public static void ForceUpdate()
        {
            BeforeFetchFromServer?.Invoke();
            EngineLoop.NextFrame(() =>
            {
                Dictionary<string, string> values = Read();
                if (values == null)
                {
                    s_FromServer = false;
                    Completed?.Invoke(false, false, -1);
                    return;
                }
                s_Values = values;
                s_FromServer = true;
                Updated?.Invoke();
                Completed?.Invoke(true, true, 200);
            });
        }

        public static bool WasLastUpdatedFromServer() { return s_FromServer; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetCount() { return Values.Count; }
        public static string[] GetKeys() { return new List<string>(Values.Keys).ToArray(); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static long GetLong(string key, long defaultValue = 0) { return Values.TryGetValue(key, out string v) && long.TryParse(v, out long l) ? l : defaultValue; }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }

        public static bool GetBool(string key, bool defaultValue = false) { return Values.TryGetValue(key, out string v) && bool.TryParse(v, out bool b) ? b : defaultValue; }

        /// <summary>Forgets the values and the subscribers of the destroyed world (EngineLoop.Reset).</summary>
        internal static void ResetState()
        {
            s_Values = null;
            s_FromServer = false;
            Updated = null;
            BeforeFetchFromServer = null;
            Completed = null;
        }
    }
}
