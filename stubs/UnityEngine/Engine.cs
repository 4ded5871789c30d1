// Stand-in for the Unity engine's services: time, input, screen, application, logging, saved
// preferences, resources and the frame loop that the player runs. Only the members that the game's
// scripts call, plus the host's entries (EngineLoop) that Unity's player keeps to itself. Not a
// rebuilt Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public enum SendMessageOptions
    {
        DontRequireReceiver
    }

    public enum KeyCode
    {
        Backspace,
        Return,
        Escape,
        Space,
        RightArrow,
        LeftArrow
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }

        /// <summary>
        /// Host entry: the key goes down or up before the next frame, as the device reports it.
        /// </summary>
        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown && _held.Add(key))
            {
                _down.Add(key);
            }
            else if (!isDown && _held.Remove(key))
            {
                _up.Add(key);
            }
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
        }

        internal static void Reset()
        {
            _held.Clear();
            EndFrame();
        }
    }

    public static class Screen
    {
        private static bool _fullScreen;
        private static bool _requestedFullScreen;

        /// <summary>
        /// A change is applied by the next frame, as on a real display.
        /// </summary>
        public static bool fullScreen
        {
            get { return _fullScreen; }
            set { _requestedFullScreen = value; }
        }

        internal static void ApplyChanges()
        {
            _fullScreen = _requestedFullScreen;
        }
    }

    public static class Application
    {
        private const string DATA_PATH_VARIABLE = "GAME_DATA_DIR";

        /// <summary>
        /// From GAME_DATA_DIR, else a folder in the user's local data.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(DATA_PATH_VARIABLE);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cy-game");
                }
                return path;
            }
        }

        /// <summary>
        /// Host entry: set once the game has asked to quit.
        /// </summary>
        public static bool IsQuitRequested { get; internal set; }

        public static void Quit()
        {
            IsQuitRequested = true;
        }

        /// <summary>
        /// No browser or mail program here: the address is written to stderr.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.Error.WriteLine("OpenURL: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
    }

    /// <summary>
    /// Integer preferences kept in a file under persistentDataPath, written on Save.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FILE_NAME = "prefs.txt";
        private static Dictionary<string, int> _values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, FILE_NAME); } }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int split = line.LastIndexOf('=');
                            _values[line.Substring(0, split)] = int.Parse(line.Substring(split + 1), CultureInfo.InvariantCulture);
                        }
                    }
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> entry in Values)
            {
                lines.Add(entry.Key + "=" + entry.Value.ToString(CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>
        /// A new run reads the file again; what was not saved is gone.
        /// </summary>
        internal static void Reload()
        {
            _values = null;
        }
    }

    public class Font : Object
    {
        public int fontSize = 20;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    /// <summary>
    /// Reads the files copied into a Resources folder beside the build.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : TextAsset, new()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(folder))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
            {
                return new T { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            return null;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
        }
    }

    /// <summary>
    /// The host's side of the player loop: the scene's root objects, running frames and sending
    /// application events. Unity keeps this inside its player.
    /// </summary>
    public static class EngineLoop
    {
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        private static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> _coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

        internal static readonly List<GameObject> Roots = new List<GameObject>();

        /// <summary>
        /// Drops the old scene and its state, as a new run of the program starts with none.
        /// </summary>
        public static void NewScene()
        {
            Roots.Clear();
            _coroutines.Clear();
            Input.Reset();
            PlayerPrefs.Reload();
            Application.IsQuitRequested = false;
            Time.time = 0.0f;
            Time.frameCount = 0;
        }

        /// <summary>
        /// One frame: Start before a component's first Update, Update for every enabled component
        /// of an active object, then the coroutines started before this frame's Updates.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Screen.ApplyChanges();
            // A coroutine that an Update starts resumes on the next frame, as in Unity.
            KeyValuePair<MonoBehaviour, IEnumerator>[] coroutines = _coroutines.ToArray();

            foreach (GameObject root in Roots.ToArray())
            {
                UpdateObject(root);
            }

            foreach (KeyValuePair<MonoBehaviour, IEnumerator> coroutine in coroutines)
            {
                if (!coroutine.Key.gameObject.activeInHierarchy || !coroutine.Value.MoveNext())
                {
                    _coroutines.Remove(coroutine);
                }
            }

            Input.EndFrame();
        }

        /// <summary>
        /// Sends OnApplicationPause to every enabled component of the active objects.
        /// </summary>
        public static void SendApplicationPause(bool isPaused)
        {
            foreach (GameObject root in Roots.ToArray())
            {
                foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>())
                {
                    if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                    {
                        Invoke(behaviour, "OnApplicationPause", isPaused);
                    }
                }
            }
        }

        internal static void AddCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(owner, routine));
        }

        private static void UpdateObject(GameObject go)
        {
            foreach (Component component in go.Components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour == null || !behaviour.enabled || !go.activeSelf)
                {
                    continue;
                }
                if (!behaviour._started)
                {
                    behaviour._started = true;
                    Invoke(behaviour, "Start");
                }
                Invoke(behaviour, "Update");
            }

            foreach (Transform child in go.transform)
            {
                if (go.activeSelf && child.parent == go.transform)
                {
                    UpdateObject(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Calls a method by name, private ones too, as Unity does for its messages, if the component
        /// has one.
        /// </summary>
        internal static void Invoke(Component component, string methodName, params object[] args)
        {
            Type type = component.GetType();
            string key = type.FullName + "." + methodName + "/" + args.Length;
            MethodInfo method;
            if (!_methods.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == methodName && candidate.GetParameters().Length == args.Length)
                        {
                            method = candidate;
                            break;
                        }
                    }
                }
                _methods[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
