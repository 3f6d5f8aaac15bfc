// Stand-in for the Unity engine's player services: time, input, screen, sound, GUI, PlayerPrefs,
// web requests, resources and the application. No window and no speakers: what would be drawn or
// played is kept so that the start program can print it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Unlike Unity, which smooths the frame time over several frames, this stub returns the
        /// same value as deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        /// <summary>
        /// Unlike Unity, which measures the real time of each frame, this stub gives the fixed
        /// frame time, whatever timeScale is.
        /// </summary>
        public static float unscaledDeltaTime => Engine.FrameTime;
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        /// <summary>The unscaled frame clock: frames run since the start at 1/60 s each, so runs repeat.</summary>
        public static float realtimeSinceStartup => frameCount * Engine.FrameTime;
        internal static void Reset() { time = deltaTime = 0; timeScale = 1; frameCount = 0; }
        internal static void Advance()
        {
            frameCount++;
            deltaTime = Engine.FrameTime * timeScale;
            time += deltaTime;
        }
    }

    public enum KeyCode { None, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, P = 112, Q = 113 }

    /// <summary>The input of the current frame, as the start program sets it.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; private set; }
        static bool mouseDown;
        static float scroll;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static string typed;

        internal static void Reset() { mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f); EndFrame(); typed = null; }
        internal static void EndFrame() { mouseDown = false; scroll = 0; keys.Clear(); }

        /// <summary>A click at GUI coordinates (from the top-left) for the next frame.</summary>
        public static void Click(float x, float y)
        {
            mousePosition = new Vector3(x, Screen.height - y);
            mouseDown = true;
            GUI.click = new Vector2(x, y);
        }
        public static void Key(KeyCode k) => keys.Add(k);
        public static void Scroll(float d) => scroll = d;
        public static void Type(string text) => typed = text;

        /// <summary>
        /// Unlike Unity, where buttons 1 and 2 report the right and middle mouse buttons, this stub
        /// only knows button 0, so any other button gives false.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// Unlike Unity, which reads configured axes such as Horizontal and throws for an axis that
        /// is not set up, this stub answers only "Mouse ScrollWheel" and gives 0 for any other
        /// name.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scroll : 0f;
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen;
        public static bool showCursor = true;
        /// <summary>The display's modes: some inside 1024x600 to 1920x1200, some outside.</summary>
        public static Resolution[] resolutions => new[] { (800, 600), (1024, 576), (1024, 768), (1280, 720), (1280, 800), (1600, 900), (1920, 1080), (2560, 1440) }
            .Select(r => new Resolution { width = r.Item1, height = r.Item2 }).ToArray();
        internal static void Reset() { width = 1024; height = 768; fullScreen = false; showCursor = true; }
        /// <summary>
        /// Unlike Unity, which switches after the current frame ends, this stub changes width,
        /// height and fullScreen at once.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    /// <summary>Plays its clip in real frames (not game time), at its pitch, until the clip's length.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float level = 1f;
        public float pitch = 1f;
        public float volume { get => level; set => level = Mathf.Clamp01(value); }
        public bool mute, loop;
        [NonSerialized] public float time;
        [NonSerialized] bool playing;

        public bool isPlaying => playing;
        public void Play() { time = 0; playing = clip != null; }
        public void Stop() { playing = false; time = 0; }

        internal void Advance(float dt)
        {
            if (!playing) return;
            time += dt * pitch;
            if (time < clip.length) return;
            if (loop) time -= clip.length; else Stop();
        }
    }

    public class GUISkin : Object { }

    public class GUIStyle
    {
        public string name;
        /// <summary>
        /// Unlike Unity, which looks the name up as a style of the current skin, this stub only
        /// keeps the name.
        /// </summary>
        public static implicit operator GUIStyle(string name) => new GUIStyle { name = name };
    }

    /// <summary>One GUI call of a frame, kept for the start program's look.</summary>
    public sealed class GuiCall
    {
        public string Kind, Text, Style;
        public Rect Rect;
        public bool Enabled;
        public float Alpha;
    }

    public static class GUI
    {
        public static GUISkin skin;
        public static Color color = Color.white;
        public static bool enabled = true;
        internal static Vector2? click;
        static bool clickUsed;
        static readonly Stack<Vector2> groups = new Stack<Vector2>();
        static List<GuiCall> calls = new List<GuiCall>();
        /// <summary>The GUI calls of the last whole frame.</summary>
        public static IReadOnlyList<GuiCall> LastFrame { get; private set; } = new List<GuiCall>();

        internal static void Reset() { click = null; LastFrame = calls = new List<GuiCall>(); BeginScript(); }
        internal static void BeginFrame() { calls = new List<GuiCall>(); clickUsed = false; }
        internal static void BeginScript() { skin = null; color = Color.white; enabled = true; groups.Clear(); }
        internal static void EndFrame() { LastFrame = calls; click = null; }

        internal static Rect Place(string kind, Rect r, string text, GUIStyle style)
        {
            var o = groups.Count > 0 ? groups.Peek() : new Vector2(0, 0);
            var abs = new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
            calls.Add(new GuiCall { Kind = kind, Text = text ?? string.Empty, Style = style?.name ?? string.Empty, Rect = abs, Enabled = enabled, Alpha = color.a });
            return abs;
        }

        public static void Label(Rect r, string text) => Place("Label", r, text, null);
        public static void Label(Rect r, string text, GUIStyle style) => Place("Label", r, text, style);
        public static void Box(Rect r, string text) => Place("Box", r, text, null);
        public static void DrawTexture(Rect r, Texture t) => Place("Texture", r, t?.name, null);
        public static bool Button(Rect r, string text) => Button(r, text, null);

        /// <summary>True for the first enabled button under this frame's click.</summary>
        public static bool Button(Rect r, string text, GUIStyle style)
        {
            var abs = Place("Button", r, text, style);
            if (!enabled || clickUsed || click == null || !abs.Contains(click.Value)) return false;
            clickUsed = true;
            return true;
        }

        /// <summary>What the player typed, cut at the field's maximum length.</summary>
        public static string TextField(Rect r, string text, int maxLength)
        {
            if (Input.typed != null) { text = Input.typed; Input.typed = null; }
            if (text.Length > maxLength) text = text.Substring(0, maxLength);
            Place("TextField", r, text, null);
            return text;
        }

        public static void BeginGroup(Rect r)
        {
            var o = groups.Count > 0 ? groups.Peek() : new Vector2(0, 0);
            groups.Push(new Vector2(o.x + r.x, o.y + r.y));
        }
        public static void EndGroup() { if (groups.Count > 0) groups.Pop(); }
    }

    public static class GUILayout
    {
        static Rect area;
        static float y;
        public static void BeginArea(Rect r) { area = r; y = r.y; }
        /// <summary>
        /// Unlike Unity, which measures each label from its content and style, this stub gives
        /// every label the full area width and 20 pixels of height, and sets it 20 pixels below the
        /// last one.
        /// </summary>
        public static void Label(string text) { GUI.Place("Label", new Rect(area.x, y, area.width, 20), text, null); y += 20; }
        public static void EndArea() { }
    }

    /// <summary>Kept in a plain text file, a key a line, so that they last from one start to the next:
    /// its path from PLAYERPREFS, else a file under the user's home folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS") is string p && p.Length > 0 ? p
            : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-standin", "playerprefs.txt");

        internal static void Reload() => values = null;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(Path))
                    foreach (var line in File.ReadAllLines(Path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Unlike Unity, which writes on PlayerPrefs.Save or on quitting, this stub rewrites
            // the whole file on every set.
            Save();
        }

        static void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
            File.WriteAllLines(Path, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int fallback = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : fallback;
        public static float GetFloat(string key, float fallback = 0f) => Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : fallback;
        public static string GetString(string key, string fallback = "") => Values.TryGetValue(key, out var v) ? v : fallback;
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddField(string name, int value) => AddField(name, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>A real HTTP POST of the form, url-encoded, through the proxy in http_proxy. It is done
    /// before the constructor returns, so no frame begins while it is pending.</summary>
    public class WWW
    {
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public string text { get; private set; } = string.Empty;

        public WWW(string url, WWWForm form)
        {
            var proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
            var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy) };
            try
            {
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
                {
                    var reply = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult();
                    text = reply.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!reply.IsSuccessStatusCode) error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                }
            }
            catch (Exception e) { error = e.GetBaseException().Message; }
            isDone = true;
        }

        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }

    public static class Resources
    {
        /// <summary>Prefabs that the start program files under a path.</summary>
        public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        /// <summary>The game's resources folder, with pictures as PNG files.</summary>
        public static string folder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path, Type type)
        {
            if (prefabs.TryGetValue(path, out var g)) return type == typeof(GameObject) ? g : (Object)g.GetComponent(type);
            var file = System.IO.Path.Combine(folder, path + ".png");
            if (type != typeof(Texture2D) || !File.Exists(file)) return null;
            var b = File.ReadAllBytes(file);
            int Big(int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
            // Unlike Unity, which loads the image itself, this stub's texture gets only a width
            // and height, read big-endian from the PNG header, and no pixels.
            return new Texture2D(Big(16), Big(20)) { name = System.IO.Path.GetFileName(path) };
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = string.Empty;
        /// <summary>
        /// Unlike Unity, which reports the device's actual connection, this stub always gives a
        /// local network.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void LoadLevel(string name) => Engine.RequestLoad(name);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.RequestLoad(name);
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>
        /// Unlike Unity, which opens the URL in the browser, this stub only prints it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        // There is no web page here: the calls to its script are printed.
        public static void ExternalEval(string script) => Console.WriteLine("ExternalEval " + script);
        public static void ExternalCall(string function, params object[] args)
            => Console.WriteLine("ExternalCall " + function + "(" + string.Join(", ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
    }

    public static class SystemInfo
    {
        /// <summary>An id of this machine that stays the same from start to start.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
            }
        }
    }

    /// <summary>Game Center through the Social API: nobody is signed in here.</summary>
    public static class Social
    {
        public sealed class LocalUser { public bool authenticated => false; }
        public static LocalUser localUser { get; } = new LocalUser();
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Console.WriteLine("Social.ReportProgress " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture) + ": nobody is signed in");
            callback?.Invoke(false);
        }
    }
}
