// Stand-in for the Unity engine: assets and media (Sprite, Texture2D, AudioSource, Animator, renderers, WWW), Camera, Canvas, Input, Screen, Application, Network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Texture : Object { public int width { get; set; } public int height { get; set; } }

    public class Texture2D : Texture
    {
        [NonSerialized] byte[] png;
        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        // Reads the size of a PNG; keeps the bytes.
        public bool LoadImage(byte[] data)
        {
            // Only a PNG header is accepted and no pixels are decoded; Unity's LoadImage also
            // takes JPG data.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            int I(int o) => data[o] << 24 | data[o + 1] << 16 | data[o + 2] << 8 | data[o + 3];
            width = I(16); height = I(20); png = data;
            return true;
        }
        // The loaded PNG, else a blank 1x1 PNG.
        public byte[] EncodeToPNG() => png ?? Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        // Reads nothing; outside a drawn frame (WaitForEndOfFrame) the screen can't be read, and the engine says so.
        public void ReadPixels(Rect source, int destX, int destY) { if (!Engine.endOfFrame) Debug.LogError("ReadPixels: the screen is read outside a drawn frame"); }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        [NonSerialized] Texture2D tex;
        [NonSerialized] Rect r = new Rect(0, 0, 100, 100);
        public Sprite() { }
        public Texture2D texture => tex ??= new Texture2D((int)r.width, (int)r.height) { name = name };
        public Rect rect => r;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { tex = texture, r = rect, nm = texture?.name ?? "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }

    /// <summary>
    /// Always 0 here; in Unity it is the clip's length in seconds.
    /// </summary>
    public class AudioClip : Object { public float length => 0; }
    public class Material : Object { }
    public class Font : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public bool isPlaying { get; private set; }
        internal AudioClip lastShot;
        /// <summary>
        /// isPlaying stays true until Stop or Pause, since no sound runs; in Unity it turns false
        /// by itself when a clip that does not loop ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip c) => lastShot = c;
        public void PlayOneShot(AudioClip c, float volumeScale) => lastShot = c;
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal string state;
        public float speed { get; set; } = 1;
        public void SetBool(string n, bool v) => values[n] = v;
        public bool GetBool(string n) => values.TryGetValue(n, out var v) && v is bool b && b;
        public void SetTrigger(string n) => values[n] = true; // GetBool reads a trigger that is set, as in Unity
        public void ResetTrigger(string n) => values.Remove(n);
        public void SetInteger(string n, int v) => values[n] = v;
        public void SetFloat(string n, float v) => values[n] = v;
        public void Play(string stateName) => state = stateName;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        // Size: the sprite's pixels at 100 pixels a unit, times the scale.
        public override Bounds bounds
        {
            get { var s = transform.lossyScale; var r = sprite?.rect ?? new Rect(0, 0, 100, 100); return new Bounds(transform.position, new Vector3(r.width / 100 * s.x, r.height / 100 * s.y, 0)); }
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Camera : Behaviour
    {
        internal static Camera cam;
        // The scene's camera tagged MainCamera, else one stand-alone camera (not in the scene).
        public static Camera main
        {
            get
            {
                var c = Engine.all.Where(g => g.tg == "MainCamera" && g.activeInHierarchy && !g.dead).Select(g => g.GetComponents<Camera>().FirstOrDefault()).FirstOrDefault(x => x != null);
                if (c != null) return c;
                // Unity's Camera.main gives null when no enabled camera is tagged MainCamera.
                if (cam == null) { var g = new GameObject("Main Camera", true, false) { tg = "MainCamera" }; cam = g.AddComponent<Camera>(); }
                return cam;
            }
        }
        public float orthographicSize { get; set; } = 5;
        // Screen and world coordinates are the same here.
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
    }

    public class Canvas : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    public enum RuntimePlatform { LinuxPlayer = 13, Android = 11, IPhonePlayer = 8 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    // No touch; the mouse (left button) moves only when a test moves it: SetMouseButton counts from the next frame.
    public static class Input
    {
        static bool held; static int changed;
        public static Vector3 mousePosition { get; set; }
        public static void SetMouseButton(bool down) { held = down; changed = Engine.frame + 1; }
        internal static void Reset() { held = false; changed = -1; mousePosition = Vector3.zero; }
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => GetMouseButton(button) && changed == Engine.frame;
        public static bool GetMouseButtonUp(int button) => button == 0 && !held && changed == Engine.frame;
        public static int touchCount => 0;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size here; Unity reports the real window or display size in pixels.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Application
    {
        public static bool runInBackground { get; set; }
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => false;
        /// <summary>
        /// A folder under the system temp path, created on each read; Unity gives a folder of its
        /// own for each application.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "casino-data")).FullName;
        /// <summary>
        /// Always a local network, whatever the real connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only writes the URL to standard error; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) => Console.Error.WriteLine("OpenURL: " + url);
        public static void LoadLevel(string name) => Engine.LoadScene(name);
        // Sends OnApplicationQuit to the scripts; the program itself is the host's to end.
        public static void Quit()
        {
            Console.Error.WriteLine("Application.Quit");
            foreach (var m in Engine.mbs.ToArray()) if (!m.dead) Engine.Call(m, "OnApplicationQuit");
        }
    }

    public struct NetworkPlayer { public string ipAddress => Network.address ?? Network.LocalAddress(); }

    public static class Network
    {
        public static NetworkPlayer player => default;
        public static string address; // set by a host or test: this machine's address changes (null: the real one)
        // This machine's first non-loopback IPv4 address, else 127.0.0.1.
        internal static string LocalAddress()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !System.Net.IPAddress.IsLoopback(a))?.ToString() ?? "127.0.0.1";
            }
            catch (Exception) { return "127.0.0.1"; }
        }
    }

    public static class GUIUtility { public static string systemCopyBuffer { get; set; } = ""; }
    /// <summary>
    /// Does nothing here.
    /// </summary>
    public static class Handheld { public static void Vibrate() { } }

    // Fetches file:// and http(s) URLs in the background; a failure sets error.
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        volatile bool done;
        byte[] data; string err;
        public string url { get; }
        public WWW(string url)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try { data = url.StartsWith("file://") ? File.ReadAllBytes(new Uri(url).LocalPath) : await http.GetByteArrayAsync(url); }
                catch (Exception e) { err = e.Message; data = new byte[0]; }
                done = true;
            });
        }
        public bool isDone => done;
        public string error => done ? err : null;
        public byte[] bytes => done ? data : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public Texture2D texture { get { var t = new Texture2D(8, 8) { name = url }; t.LoadImage(bytes); return t; } }
        public void Dispose() { }
    }
}
