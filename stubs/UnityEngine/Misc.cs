// Stand-in for the Unity engine (a host program that can't be had here): time, logging, resources, the
// platform, and the components the scripts use (animator, renderers, audio, collider).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch s_clock = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>Game time, advanced by the frames.</summary>
        public static float time;
        public static float deltaTime;
        /// <summary>Wall clock since the start.</summary>
        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        Android = 11,
    }

    public enum SystemLanguage
    {
        Arabic = 1,
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Thai = 36,
        Turkish = 37,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
    }

    /// <summary>Platform, language and data folder are what a run sets; the defaults are Android, English and a folder beside the program.</summary>
    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        static string s_persistent = Path.Combine(AppContext.BaseDirectory, "persistent");

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(s_persistent);
                return s_persistent;
            }
            set { s_persistent = value; }
        }
    }

    public static class SystemInfo
    {
        /// <summary>The machine's memory in MB; a run may set it.</summary>
        public static int systemMemorySize = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
    }

    public static class Resources
    {
        static Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, string> s_files;

        /// <summary>A prefab or asset built in code, loaded under this path as the engine loads the project's assets.</summary>
        public static void Register(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null) go.m_is_asset = true;
            s_assets[path] = asset;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>A registered asset, else a file of src/Resources: text for .json/.txt/.bytes, blank art otherwise.</summary>
        public static Object Load(string path, Type type)
        {
            Object asset;
            if (s_assets.TryGetValue(path, out asset)) return type.IsInstanceOfType(asset) ? asset : null;
            if (s_files == null)
            {
                s_files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string root = Path.Combine(AppContext.BaseDirectory, "Resources");
                if (Directory.Exists(root))
                {
                    foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                    {
                        string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                        s_files[rel.Substring(0, rel.Length - Path.GetExtension(rel).Length)] = f;
                    }
                }
            }
            string file;
            if (!s_files.TryGetValue(path, out file)) return null;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".json" || ext == ".txt" || ext == ".bytes")
                asset = new TextAsset(File.ReadAllBytes(file));
            else if (type == typeof(Object) || type == typeof(Texture))
                asset = new Texture2D();
            else
                asset = (Object)Activator.CreateInstance(type);
            if (!type.IsInstanceOfType(asset)) return null;
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }
    }

    public class TextAsset : Object
    {
        byte[] m_bytes;

        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_options); }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        string m_name;

        internal AnimatorStateInfo(string name, float normalized_time)
        {
            m_name = name;
            normalizedTime = normalized_time;
        }

        public float normalizedTime { get; }

        public bool IsName(string name) { return name == m_name; }
    }

    /// <summary>Plays states by name; the state, its time, parameters and triggers are kept in plain fields.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public string state = string.Empty;
        public float stateStartTime;
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        public List<string> triggers = new List<string>();

        float ClipLength(string name)
        {
            if (runtimeAnimatorController == null) return 1;
            foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
                if (clip.name == name) return clip.length;
            return -1;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            float length = ClipLength(stateName);
            if (length < 0)
            {
                Debug.LogWarning("Animator.Play: State could not be found: " + stateName);
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (state == stateName) return;
                normalizedTime = 0;
            }
            state = stateName;
            stateStartTime = Time.time - normalizedTime * length;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public void SetTrigger(string name) { triggers.Add(name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = ClipLength(state);
            return new AnimatorStateInfo(state, length > 0 ? (Time.time - stateStartTime) / length : 0);
        }

        internal override void OnClone()
        {
            floats = new Dictionary<string, float>(floats);
            triggers = new List<string>(triggers);
        }
    }

    public class Texture : Object
    {
        public float mipMapBias;
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public int renderQueue = 2000;
    }

    public class Renderer : Component
    {
        bool m_instanced;

        public Material sharedMaterial;
        public int sortingLayerID;
        public int sortingOrder;

        /// <summary>The first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!m_instanced && sharedMaterial != null)
                {
                    sharedMaterial = (Material)sharedMaterial.Copy();
                    m_instanced = true;
                }
                return sharedMaterial;
            }
        }

        internal override void OnClone() { m_instanced = false; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class BoxCollider : Component
    {
        public bool isTrigger;
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        /// <summary>How many times Play was called.</summary>
        public int playCount;

        public void Play() { playCount++; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponentAttribute : Attribute
    {
    }
}

namespace UnityEngine.UI
{
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public RaycastResult pointerCurrentRaycast;
        public Vector2 position;
    }
}
