// Stand-in for Unity's UnityEngine.Resources and ScriptableObject: assets and prefabs read from Resources/<path>.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's ScriptableObject, this stub class declares no CreateInstance.
    /// </summary>
    public class ScriptableObject : Object { }

    /// <summary>
    /// Load&lt;T&gt;(path), cached per path. A ScriptableObject or other asset: Resources/&lt;path&gt;.json holds its serialized
    /// fields. A GameObject or Component: the JSON is a prefab {"name","tag","layer","active","position","rotation","scale",
    /// "components":[{"type","fields"}],"children":[...]}; "./Child/Grandchild" names an object inside it. Missing files give
    /// blank placeholders (a Component type: a game object named after the path holding it). Null references of a prefab's
    /// scripts are auto-wired with children named after the field; Sprite/Texture/Material/AudioClip fields get placeholders.
    /// Prefabs stay outside every scene; Instantiate brings a copy in.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly string[] s_PlaceholderTypes =
            { "UnityEngine.Sprite", "UnityEngine.Texture", "UnityEngine.RenderTexture", "UnityEngine.Material", "UnityEngine.AudioClip" };
        const int MaxWireDepth = 3;
        static readonly JsonDocumentOptions s_JsonOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Only single loads exist here: unlike Unity's Resources, this stub has no LoadAll,
        /// LoadAsync or UnloadAsset.
        /// </summary>
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance;
            bool prefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            string file = Path.Combine(Root, path + ".json");
            string key = (prefab ? "prefab:" : "asset:") + path;
            if (!prefab && s_Cache.TryGetValue(key, out var cached) && !type.IsInstanceOfType(cached)) key = type.FullName + ":" + path;
            if (!s_Cache.TryGetValue(key, out var obj) || obj.m_Destroyed)
                obj = prefab ? LoadPrefab(path, file, key) : LoadAsset(path, file, type, key);
            if (!prefab) return type.IsInstanceOfType(obj) ? obj : null;
            var go = (GameObject)obj;
            if (type == typeof(GameObject)) return go;
            var c = go.GetComponent(type);
            // Unity gives null when a prefab lacks the requested component, and so does this stub
            // for an existing file; for a missing file it adds the component to the blank object
            // instead.
            if (c is null && !File.Exists(file) && !type.IsAbstract)
            {
                c = go.AddComponent(type);
                AutoWire(c, 0, null);
            }
            return c;
        }

        internal static void ClearCache() => s_Cache.Clear();

        static string LastSegment(string path) => path.Substring(path.LastIndexOf('/') + 1);

        internal static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out var t) && t != null) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                if ((t = asm.GetType(name)) != null) return s_Types[name] = t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch { continue; }
                foreach (var x in types) if (x.Name == name) return s_Types[name] = x;
            }
            return null;
        }

        static Object LoadAsset(string path, string file, Type type, string key)
        {
            // Where Unity's Load gives null for a path with no asset, a missing file here still
            // yields a fresh instance of a concrete type, named after the path's last segment,
            // with defaults and placeholder references.
            JsonDocument doc = File.Exists(file) ? JsonDocument.Parse(File.ReadAllText(file), s_JsonOptions) : null;
            try
            {
                if (type.IsAbstract) return null;
                var obj = (Object)Activator.CreateInstance(type, true);
                obj.name = LastSegment(path);
                s_Cache[key] = obj;
                Serializer.ApplyDefaults(obj);
                var keys = new HashSet<string>();
                if (doc != null) Serializer.ReadInto(obj, doc.RootElement, new Serializer.Context { path = path }, keys);
                Serializer.ApplyDefaults(obj);
                Wire(obj, null, 0, keys);
                return obj;
            }
            finally { doc?.Dispose(); }
        }

        static GameObject LoadPrefab(string path, string file, string key)
        {
            // A missing prefab file gives an empty object instead of Unity's null. That object is
            // cached, so later loads of the same path return it.
            if (!File.Exists(file))
            {
                var blank = new GameObject(LastSegment(path), (SceneData)null);
                s_Cache[key] = blank;
                return blank;
            }
            using var doc = JsonDocument.Parse(File.ReadAllText(file), s_JsonOptions);
            var ctx = new Serializer.Context { path = path };
            var pending = new List<(GameObject go, Component c, JsonElement fields, HashSet<string> keys)>();
            var go = Build(doc.RootElement, LastSegment(path), null, pending);
            ctx.root = go;
            s_Cache[key] = go;
            foreach (var p in pending)
                Serializer.ReadInto(p.c ?? p.go.transform, p.fields, ctx, p.keys);
            ctx.ResolveDeferred();
            foreach (var c in go.GetComponentsInChildren<Component>(true)) Serializer.ApplyDefaults(c);
            var explicitKeys = new Dictionary<Component, HashSet<string>>(ReferenceEqualityComparer.Instance);
            foreach (var p in pending) if (p.c != null) explicitKeys[p.c] = p.keys;
            foreach (var c in go.GetComponentsInChildren<Component>(true))
                AutoWire(c, 0, explicitKeys.TryGetValue(c, out var k) ? k : null);
            return go;
        }

        static GameObject Build(JsonElement e, string defaultName, Transform parent,
            List<(GameObject, Component, JsonElement, HashSet<string>)> pending)
        {
            string Str(string k, string d) => e.TryGetProperty(k, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : d;
            var go = new GameObject(Str("name", defaultName), (SceneData)null);
            go.m_Tag = Str("tag", "Untagged");
            if (e.TryGetProperty("layer", out var layer)) go.m_Layer = layer.GetInt32();
            if (e.TryGetProperty("active", out var active)) go.m_ActiveSelf = active.GetBoolean();
            if (parent != null)
            {
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            var ctx = new Serializer.Context { path = defaultName };
            if (e.TryGetProperty("position", out var pos)) go.transform.m_LocalPosition = (Vector3)Serializer.ReadValue(pos, typeof(Vector3), ctx, null);
            if (e.TryGetProperty("rotation", out var rot)) go.transform.m_LocalRotation = (Quaternion)Serializer.ReadValue(rot, typeof(Quaternion), ctx, null);
            if (e.TryGetProperty("scale", out var scale)) go.transform.m_LocalScale = (Vector3)Serializer.ReadValue(scale, typeof(Vector3), ctx, null);
            var claimed = new HashSet<Component>(ReferenceEqualityComparer.Instance);
            if (e.TryGetProperty("components", out var comps))
                foreach (var entry in comps.EnumerateArray())
                {
                    string tn = entry.GetProperty("type").GetString();
                    var type = FindType(tn);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogWarning("Resources: unknown component type '" + tn + "'");
                        continue;
                    }
                    Component c = null;
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        if (type == typeof(RectTransform)) go.EnsureRectTransform();
                    }
                    else
                    {
                        foreach (var x in go.m_Components)
                            if (x.GetType() == type && claimed.Add(x)) { c = x; break; }
                        if (c is null) { c = go.AddComponent(type); claimed.Add(c); }
                        if (c is null) continue;
                    }
                    if (entry.TryGetProperty("fields", out var fields)) pending.Add((go, c, fields, new HashSet<string>()));
                }
            if (e.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, "GameObject", go.transform, pending);
            return go;
        }

        /// <summary>Stands in for the references an editor-made prefab would hold (see the class summary).</summary>
        static void AutoWire(Component c, int depth, HashSet<string> keys)
        {
            if (!Serializer.IsStub(c.GetType())) Wire(c, c.gameObject, depth, keys);
        }

        static void Wire(object o, GameObject owner, int depth, HashSet<string> keys)
        {
            foreach (var f in Serializer.Fields(o.GetType()))
            {
                // Fields that the prefab or asset JSON sets stay as read, even when null. Unity
                // never fills a prefab's null references, while here other empty Object fields may
                // be filled.
                if (keys != null && keys.Contains(f.Name)) continue;
                var ft = f.FieldType;
                var v = f.GetValue(o);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (v is Object ov && ov) continue;
                    var made = Make(ft, f.Name, owner, depth);
                    if (made != null) f.SetValue(o, made);
                }
                else if (Serializer.ListElement(ft) is Type et && v is IList list)
                {
                    if (list.Count == 0 && owner != null && (et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et)))
                    {
                        var made = Make(et, f.Name, owner, depth);
                        if (made == null) continue;
                        if (ft.IsArray) { var arr = Array.CreateInstance(et, 1); arr.SetValue(made, 0); f.SetValue(o, arr); }
                        else list.Add(made);
                    }
                    else if (!et.IsValueType && !typeof(Object).IsAssignableFrom(et) && et != typeof(string) && depth < MaxWireDepth)
                        foreach (var item in list) if (item != null) Wire(item, owner, depth, null);
                }
                else if (v != null && !ft.IsValueType && ft != typeof(string) && !Serializer.IsStub(ft) && depth < MaxWireDepth)
                    Wire(v, owner, depth, null);
            }
        }

        static Object Make(Type t, string name, GameObject owner, int depth)
        {
            foreach (var n in s_PlaceholderTypes)
                for (var b = t; b != null; b = b.BaseType)
                    if (b.FullName == n)
                    {
                        if (t.IsAbstract) return null;
                        var p = (Object)Activator.CreateInstance(t, true);
                        p.name = name;
                        return p;
                    }
            if (owner == null) return null;
            if (t == typeof(GameObject)) return NewChild(owner, name);
            if (t == typeof(Transform)) return NewChild(owner, name).transform;
            if (t == typeof(RectTransform)) { var g = NewChild(owner, name); g.EnsureRectTransform(); return g.transform; }
            // The depth check stops chains of auto-made child components after MaxWireDepth
            // (three) levels; Unity creates no such children at all.
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || depth >= MaxWireDepth ||
                t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            var c = NewChild(owner, name).AddComponent(t);
            if (c != null) AutoWire(c, depth + 1, null);
            return c;
        }

        static GameObject NewChild(GameObject owner, string name)
        {
            var go = new GameObject(name, (SceneData)null);
            go.transform.m_Parent = owner.transform;
            owner.transform.m_Children.Add(go.transform);
            return go;
        }
    }
}
