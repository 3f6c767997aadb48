// Stand-in for the Unity engine: the frame loop and what it drives (lifecycle messages,
// coroutines, simulated time, input, the application, PlayerPrefs and scene loading).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Runs the frames that Unity's player would run. The start calls Frame or Run.
    public static class EngineLoop
    {
        internal static List<GameObject> objects = new List<GameObject>();
        private static List<Coroutine> routines = new List<Coroutine>();
        internal static int frame;
        internal static bool loading;
        public static bool quit;

        public static void Frame()
        {
            frame++;
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started || !Live(b)) continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
            }
            // Physics steps once per frame by the scaled deltaTime; Unity steps it in
            // fixedDeltaTime units, zero or more times a frame.
            foreach (Rigidbody2D body in ActiveComponents().OfType<Rigidbody2D>()) body.Step(Time.deltaTime);
            foreach (MonoBehaviour b in Behaviours())
            {
                // Only Start and Update are sent each frame; Unity also sends FixedUpdate and
                // LateUpdate.
                if (b.started && Live(b)) Call(b, "Update");
            }
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.stopped || co.frame == frame || !co.Ready()) continue;
                if (!co.Next()) routines.Remove(co);
            }
            foreach (Animator animator in ActiveComponents().OfType<Animator>()) animator.Step();
            SceneManager.EndOfFrame();
            Input.Clear();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.unscaledDeltaTime) && !quit; i++) Frame();
        }

        // Ends every object and routine, as a new process starts with none.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) Object.Destroy(go);
            routines.Clear();
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Input.Clear();
            SceneManager.pending = null;
            quit = false;
        }

        internal static List<Component> ActiveComponents()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return ActiveComponents().OfType<MonoBehaviour>().ToList();
        }

        private static bool Live(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static object Call(Component target, string method)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return m == null ? null : m.Invoke(target, null);
        }

        // Awake the first time a behaviour's object is active, then OnEnable.
        internal static void Awaken(Component c)
        {
            if (loading || !(c is MonoBehaviour b) || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (Live(b)) Call(b, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Awaken(c);
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Activate(child.gameObject);
            }
        }

        // An object that goes inactive stops its routines and resets its animators.
        internal static void Deactivate(GameObject go)
        {
            // Sends no OnDisable, unlike Unity.
            foreach (Component c in go.components)
            {
                StopCoroutines(c);
                if (c is Animator animator) animator.ResetParameters();
            }
            foreach (Transform child in go.transform.children)
            {
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            routines.Add(co);
            if (!co.Next()) routines.Remove(co);
            return co;
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine co in routines.Where(r => r.owner == owner).ToArray()) StopCoroutine(co);
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.stopped = true;
            routines.Remove(co);
        }

        internal static void Load(Action builder)
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToArray()) Object.Destroy(go);
            int first = objects.Count;
            loading = true;
            builder();
            loading = false;
            foreach (GameObject go in objects.Skip(first).ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) Awaken(c);
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float timer;
        internal int frame;
        internal bool stopped;

        internal bool Next()
        {
            frame = EngineLoop.frame;
            if (!routine.MoveNext() || stopped) return false;
            wait = routine.Current;
            if (wait is WaitForSeconds w) timer = w.seconds;
            return true;
        }

        internal bool Ready()
        {
            if (wait is WaitForSeconds)
            {
                timer -= Time.deltaTime;
                return timer <= 0;
            }
            if (wait is WaitUntil until) return until.predicate();
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitUntil
    {
        internal Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    /// <summary>
    /// A yield of this class is treated as a plain yield here: the routine resumes after the next
    /// frame's Update, not at the end of the current frame as in Unity.
    /// </summary>
    public class WaitForEndOfFrame
    {
    }

    // A fixed frame of 1/60 s; deltaTime is scaled by timeScale.
    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float unscaledDeltaTime
        {
            // Fixed here; Unity measures the real duration of the last frame.
            get { return 1f / 60f; }
        }

        public static float deltaTime
        {
            get { return unscaledDeltaTime * timeScale; }
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    // The start presses a key or the mouse button for the next frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        private static KeyCode keyDown;
        private static bool mouseDown;
        private static bool mouseUp;

        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && keyDown == key;
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 exists here; Unity also reads buttons 1 and 2.
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        public static void PressKey(KeyCode key)
        {
            keyDown = key;
        }

        public static void PressMouse(bool down, Vector3 position)
        {
            mousePosition = position;
            if (down) mouseDown = true;
            else mouseUp = true;
        }

        internal static void Clear()
        {
            keyDown = KeyCode.None;
            mouseDown = mouseUp = false;
        }
    }

    public enum SystemLanguage
    {
        English,
        Korean,
        Japanese,
        Chinese,
        ChineseSimplified,
        German,
        Spanish
    }

    public static class Application
    {
        // GAME_DATA_DIR names the folder, so each test and each try can have its own.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data", "files");
                }
                Directory.CreateDirectory(path);
                return Path.GetFullPath(path).TrimEnd('/');
            }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/'); }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Read from the LANG variable here, not from the system settings as in Unity.
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                if (lang.StartsWith("ko")) return SystemLanguage.Korean;
                if (lang.StartsWith("ja")) return SystemLanguage.Japanese;
                if (lang.StartsWith("zh_CN")) return SystemLanguage.ChineseSimplified;
                if (lang.StartsWith("zh")) return SystemLanguage.Chinese;
                if (lang.StartsWith("de")) return SystemLanguage.German;
                if (lang.StartsWith("es")) return SystemLanguage.Spanish;
                return SystemLanguage.English;
            }
        }

        public static void Quit()
        {
            // Only stops Run here; Unity closes the player.
            EngineLoop.quit = true;
        }
    }

    public static class Screen
    {
        public static int width
        {
            // Fixed at 720 by 1280 here; Unity reports the real screen size.
            get { return 720; }
        }

        public static int height
        {
            get { return 1280; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("error: " + message);
        }
    }

    // Kept in memory, written to persistentDataPath on Save, read back at the next start.
    public static class PlayerPrefs
    {
        /// <summary>
        /// Holds ints only, and reaches disk only through Save; Unity also writes preferences when
        /// the application quits.
        /// </summary>
        private static Dictionary<string, int> prefs;
        private static string loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, int> Prefs
        {
            get
            {
                string file = FilePath;
                if (file != loadedFrom)
                {
                    loadedFrom = file;
                    prefs = new Dictionary<string, int>();
                    if (File.Exists(file))
                    {
                        foreach (string[] pair in File.ReadAllLines(file).Select(l => l.Split('=')))
                        {
                            prefs[pair[0]] = int.Parse(pair[1]);
                        }
                    }
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Prefs.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Prefs.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public bool isLoaded;
    }

    // The start registers each scene's builder under its name.
    public static class SceneManager
    {
        private static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pending;

        public static void Register(string sceneName, Action builder)
        {
            builders[sceneName] = builder;
        }

        /// <summary>
        /// Returns no AsyncOperation, unlike Unity.
        /// </summary>
        public static void LoadSceneAsync(string sceneName)
        {
            pending = sceneName;
        }

        public static Scene GetActiveScene()
        {
            // Reads as not loaded while a load is pending; in Unity the current scene stays active
            // and loaded until the new one takes over.
            return new Scene { isLoaded = pending == null };
        }

        // At the end of the frame the old scene goes, but for what DontDestroyOnLoad keeps.
        internal static void EndOfFrame()
        {
            if (pending == null) return;
            Action builder = builders[pending];
            pending = null;
            EngineLoop.Load(builder);
        }
    }
}
