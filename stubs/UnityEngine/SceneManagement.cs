// Stand-in for Unity's UnityEngine.SceneManagement: scenes are builders the host registers by name.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    /// <summary>One loaded scene; objects created while its builder runs come alive when it ends.</summary>
    internal sealed class SceneData
    {
        internal readonly string name;
        internal bool loaded;
        internal SceneData(string name, bool loaded) { this.name = name; this.loaded = loaded; }
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name => m_Data?.name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<(string name, AsyncOperation op)> s_Pending = new List<(string, AsyncOperation)>();
        internal static SceneData s_Active = new SceneData("", true);
        internal static SceneData s_DontDestroy = new SceneData("DontDestroyOnLoad", true);

        /// <summary>Raised after a scene's builder ran and its objects got Awake/OnEnable.</summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host: the builder creates the root objects the scene holds in the editor.</summary>
        public static void Register(string name, Action build) => s_Builders[name] = build;

        public static Scene GetActiveScene() => new Scene(s_Active);

        /// <summary>Loads at the start of the next frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!Known(sceneName)) return;
            s_Pending.Add((sceneName, null));
        }

        /// <summary>Progress rises over a few frames (held at 0.9 until the load), then the scene loads at a frame start.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation();
            s_Pending.Add((sceneName, op));
            return op;
        }

        static bool Known(string sceneName)
        {
            if (sceneName != null && s_Builders.ContainsKey(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        /// <summary>Frame start: runs the loads that are due, in order.</summary>
        internal static void ProcessLoads()
        {
            while (s_Pending.Count > 0)
            {
                var (name, op) = s_Pending[0];
                if (op != null && (!op.m_Ready)) return;
                s_Pending.RemoveAt(0);
                LoadNow(name);
                op?.Complete();
            }
        }

        /// <summary>Frame end: async loads make progress.</summary>
        internal static void AdvanceLoads()
        {
            foreach (var (_, op) in s_Pending)
                if (op != null)
                {
                    if (op.m_Progress >= 0.9f) op.m_Ready = true;
                    else op.m_Progress = Math.Min(0.9f, op.m_Progress + 0.3f);
                    break;
                }
        }

        static void LoadNow(string name)
        {
            foreach (var go in EngineLoop.s_Objects.ToArray())
                if (go.m_Transform.m_Parent is null && go.m_Scene != s_DontDestroy) EngineLoop.DestroyNow(go);
            EngineLoop.ProcessDestroys();
            var scene = new SceneData(name, false);
            s_Active = scene;
            try { s_Builders[name](); }
            catch (Exception e) { EngineLoop.PrintException(e); }
            scene.loaded = true;
            foreach (var go in EngineLoop.s_Objects.ToArray())
                if (go.m_Scene == scene && go.m_Transform.m_Parent is null) EngineLoop.HierarchyChanged(go, false);
            Time.s_LevelLoadTime = Time.s_Time;
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try { handler(new Scene(scene), LoadSceneMode.Single); }
                catch (Exception e) { EngineLoop.PrintException(e); }
            }
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            sceneLoaded = null;
            s_Active = new SceneData("", true);
            s_DontDestroy = new SceneData("DontDestroyOnLoad", true);
        }
    }
}
