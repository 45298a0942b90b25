// Stand-in for the rest of the Unity runtime the game touches: Time (simulated), Input (fed by the
// player), Screen, Camera, Canvas, Application, Debug, Resources (files under Resources/, prefabs
// from the player's table, blank placeholders for art), textures, sprites, audio, Animator,
// LineRenderer, JsonUtility, attributes and the Android bridge (printed only).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return Engine.time; } }

        public static int frameCount { get { return Engine.frame; } }

        /// <summary>Inside a fixed step (FixedUpdate, WaitForFixedUpdate) it is the fixed step, as in Unity.</summary>
        public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : Engine.FrameTime; } }

        /// <summary>
        /// Read-only and always 0.02 here; in Unity 0.02 is only the default, and the property can
        /// be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public enum KeyCode { Escape, Home, Menu }

    public static class Input
    {
        private static bool held, wasHeld;
        private static Vector3 pointer;
        private static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; }

        public static Vector3 mousePosition { get { return pointer; } }

        /// <summary>
        /// Only button 0 is fed, so buttons 1 and 2 always read false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }

        /// <summary>
        /// A key counts only in the frame it was fed, because EndFrame clears it, so GetKey matches
        /// GetKeyDown; in Unity GetKey stays true for every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        /// <summary>The player's feed for the next frame: pointer position and button 0.</summary>
        public static void SetPointer(Vector3 screenPosition, bool pressed) { pointer = screenPosition; held = pressed; }

        /// <summary>The player's feed: a key pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) { keys.Add(key); }

        internal static void EndFrame() { wasHeld = held; keys.Clear(); }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080 x 1920 portrait screen; Unity reports the real window or device size.
        /// </summary>
        public static int width { get { return 1080; } }

        public static int height { get { return 1920; } }

        public static bool fullScreen { get; set; }

        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
    }

    public enum Space { World, Self }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The enabled, active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject root in Engine.roots.ToList())
                    foreach (Camera c in root.GetComponentsInChildren<Camera>())
                        if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        private float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        /// <summary>
        /// Orthographic and unrotated only: with orthographicSize 5 a unit is 1920 / 10 = 192
        /// pixels, so a point 1 unit right of the camera lands at x = 540 + 192 = 732; Unity also
        /// applies the camera's rotation and perspective.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Vector3((s.x - Screen.width / 2f) / PixelsPerUnit + c.x, (s.y - Screen.height / 2f) / PixelsPerUnit + c.y, s.z + c.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public enum SystemLanguage { English }

    public static class Application
    {
        internal static bool quitRequested;
        /// <summary>The URLs the game asked the system to open, as a record of the player.</summary>
        public static List<string> OpenedURLs = new List<string>();

        /// <summary>The save folder: the GAME_SAVE_DIR environment variable, else one under the home folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "unity-player");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static int targetFrameRate { get; set; }

        public static string version { get { return "1.0"; } }

        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static bool isQuitting { get { return quitRequested; } }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("[OpenURL] " + url);
        }

        /// <summary>
        /// Only records the request and prints it; Unity's Quit ends the application.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Console.WriteLine("[Quit]");
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }

        public static string deviceModel { get { return "Stand-in player"; } }
    }

    public static class Debug
    {
        /// <summary>Set by the player or tests to silence the game's logging.</summary>
        public static bool Quiet = Environment.GetEnvironmentVariable("GAME_QUIET") == "1";

        public static void Log(object message) { if (!Quiet) Console.Error.WriteLine(message); }

        public static void LogError(object message) { if (!Quiet) Console.Error.WriteLine("Error: " + message); }
    }

    // ---------------------------------------------------------------- assets

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public enum TextureFormat { RGB24 }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>There is no rendered screen, so the read pixels are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }

        /// <summary>
        /// Does nothing here; in Unity, Apply uploads the texture's pixel changes to the graphics
        /// card.
        /// </summary>
        public void Apply() { }

        /// <summary>A real PNG of the texture's size, blank (black) like the placeholder art.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + 3 * width];
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            WriteInt(ihdr, width); WriteInt(ihdr, height);
            ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            WriteInt(s, (int)~crc);
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored here; a Unity sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = texture.name };
        }
    }

    public sealed class Material : Object
    {
        public Color color = Color.white;
    }

    public sealed class AudioClip : Object { }

    public static class Resources
    {
        /// <summary>
        /// Only .json and .txt files load as text here; Unity's TextAsset also takes other
        /// extensions such as .bytes, .csv and .xml.
        /// </summary>
        private static readonly string[] TextExtensions = { ".json", ".txt" };

        public static Object Load(string path) { return LoadText(path) ?? (Object)Engine.Prefab(path); }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset)) return LoadText(path) as T;
            if (typeof(T) == typeof(GameObject)) return Engine.Prefab(path) as T;
            if (typeof(T) == typeof(Object)) return Load(path) as T;
            // Other types never come from disk: the result is a named blank placeholder, or null
            // for a type Placeholder does not know; Unity returns null when no asset exists at the
            // path.
            return Placeholder(typeof(T), path.Substring(path.LastIndexOf('/') + 1)) as T;
        }

        private static TextAsset LoadText(string path)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string ext in TextExtensions)
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            return null;
        }

        /// <summary>Missing art: a blank sprite, texture, clip or material named after its path.</summary>
        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(100, 100) { name = name };
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (type == typeof(Material)) return new Material { name = name };
            return null;
        }
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[2];

        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, value); }
        }

        public void SetPosition(int index, Vector3 position) { points[index] = position; }
    }

    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }

        /// <summary>There is no state machine to consume it, so a trigger stays set.</summary>
        public void SetTrigger(string name) { bools[name] = true; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        /// <summary>The clip last heard, as a record of the stand-in (there is no sound device).</summary>
        public string lastPlayed;

        public void Play()
        {
            if (!mute && clip != null) lastPlayed = clip.name;
        }

        public void PlayOneShot(AudioClip shot)
        {
            if (!mute && shot != null) lastPlayed = shot.name;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Json.NET fills public properties and more kinds of types than Unity's JsonUtility, which
        /// fills only serializable fields, so the same text may load differently.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header) { this.header = header; }
    }

    /// <summary>The Android bridge: there is no Java side, so calls are printed.</summary>
    public class AndroidJavaObject
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Print("new", args);
        }

        protected void Print(string method, object[] args)
        {
            Console.WriteLine("[Android] " + className + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ")");
        }

        public void Call(string method, params object[] args) { Print(method, args); }

        /// <summary>
        /// Returns default (null, zero or false) instead of a value from Java.
        /// </summary>
        public T Call<T>(string method, params object[] args) { Print(method, args); return default(T); }

        public void CallStatic(string method, params object[] args) { Print(method, args); }

        public T CallStatic<T>(string method, params object[] args) { Print(method, args); return default(T); }

        public T GetStatic<T>(string field) { Print(field, null); return default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class WWW
    {
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
