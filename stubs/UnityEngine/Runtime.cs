// Stand-in for the Unity engine: time, input, logging, settings, resources, the device, and the
// frame loop that the start program and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
    }

    public static class Input
    {
        internal static bool tapped;

        /// <summary>True in the one frame after a tap.</summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && tapped; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("log: " + message); }
        public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }
    }

    public static class Application
    {
        public static int targetFrameRate;

        /// <summary>The folder in GAME_DATA_DIR, else a folder in the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                return Engine.DataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ??
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "endless-runner");
            }
        }
    }

    /// <summary>Kept in prefs.json in the persistent data folder, read again when the folder changes.</summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string storePath;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

        static Store Current
        {
            get
            {
                if (store == null || storePath != FilePath)
                {
                    storePath = FilePath;
                    store = File.Exists(storePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(storePath)) : new Store();
                }
                return store;
            }
        }

        static T Get<T>(Dictionary<string, T> values, string key, T defaultValue) { return values.TryGetValue(key, out T value) ? value : defaultValue; }

        static void Set<T>(Dictionary<string, T> values, string key, T value)
        {
            DeleteKey(key);
            values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(Current.Ints, key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(Current.Floats, key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(Current.Strings, key, defaultValue); }
        public static void SetInt(string key, int value) { Set(Current.Ints, key, value); }
        public static void SetFloat(string key, float value) { Set(Current.Floats, key, value); }
        public static void SetString(string key, string value) { Set(Current.Strings, key, value); }
        public static bool HasKey(string key) { return Current.Ints.ContainsKey(key) || Current.Floats.ContainsKey(key) || Current.Strings.ContainsKey(key); }

        internal static void Forget() { store = null; }

        public static void DeleteKey(string key)
        {
            Current.Ints.Remove(key);
            Current.Floats.Remove(key);
            Current.Strings.Remove(key);
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Current));
        }
    }

    /// <summary>
    /// Load(name) gives the prefab that the start program registered under that name, or null;
    /// Load&lt;Sprite&gt;(name) gives a blank placeholder sprite for any name.
    /// </summary>
    public static class Resources
    {
        internal sealed class Prefab : Object
        {
            internal Func<GameObject> build;
        }

        static readonly Dictionary<string, Prefab> prefabs = new Dictionary<string, Prefab>();

        public static void Register(string name, Func<GameObject> build) { prefabs[name] = new Prefab { name = name, build = build }; }

        public static Object Load(string path) { return prefabs.TryGetValue(path, out Prefab prefab) ? prefab : null; }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite)) { return new Sprite { name = path, rect = new Rect(0, 0, 100, 100), pixelsPerUnit = 100 } as T; }
            return Load(path) as T;
        }
    }

    public enum AndroidActivityIndicatorStyle { Large }

    /// <summary>The device's activity indicator: nothing visible.</summary>
    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    /// <summary>The device's Java side is not there: a static call is printed.</summary>
    public class AndroidJavaObject
    {
        protected readonly string className;

        public AndroidJavaObject(string className) { this.className = className; }

        public override string ToString() { return className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        /// <summary>Gives an object that stands for the static field, such as the current activity.</summary>
        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject { return (T)new AndroidJavaObject(className + "." + fieldName); }

        public void CallStatic(string methodName, params object[] args)
        {
            Console.WriteLine("android: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }
    }

    /// <summary>
    /// The engine's part that the start program drives: the scene's objects, Awake, Start, Update
    /// and coroutines, frames of 1/60 s, and a tap before a frame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> waitingForAwake = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        static bool running;
        static int instantiating;

        public const float FrameTime = 1f / 60f;

        /// <summary>Overrides the persistent data folder when set.</summary>
        public static string DataPath { get; set; }

        public static IReadOnlyList<GameObject> Objects { get { return objects; } }

        /// <summary>
        /// Destroys the scene, sets the clock back and forgets the settings read, as a new start of
        /// the program would, so that a new scene can be built.
        /// </summary>
        public static void Reset()
        {
            PlayerPrefs.Forget();
            objects.ToList().ForEach(Object.Destroy);
            waitingForAwake.Clear();
            coroutines.Clear();
            running = false;
            Time.time = Time.fixedTime = Time.deltaTime = 0;
        }

        /// <summary>Awakes the scene that has been built; from now on new components awake at once.</summary>
        public static void Run()
        {
            running = true;
            AwakeWaiting();
        }

        public static void Frame(bool tap = false)
        {
            Input.tapped = tap;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Time.fixedTime = Time.time;

            var behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b)) { Call(behaviour, "Update"); }

            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutine.Key || !coroutine.Value.MoveNext()) { coroutines.Remove(coroutine); }
            }
            Input.tapped = false;
        }

        /// <summary>The engine saves the settings when the program quits.</summary>
        public static void Quit() { PlayerPrefs.Save(); }

        internal static Object Instantiate(Object original)
        {
            var prefab = original as Resources.Prefab;
            if (prefab == null) { throw new NotSupportedException("only prefabs from Resources can be instantiated"); }
            instantiating++;
            var instance = prefab.build();
            instantiating--;
            instance.name = prefab.name + "(Clone)";
            AwakeWaiting();
            return instance;
        }

        internal static void Awaken(MonoBehaviour behaviour)
        {
            waitingForAwake.Add(behaviour);
            AwakeWaiting();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext()) { coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(owner, routine)); }
            return new Coroutine();
        }

        static void AwakeWaiting()
        {
            if (!running || instantiating > 0) { return; }
            var waiting = waitingForAwake.ToList();
            waitingForAwake.Clear();
            waiting.ForEach(b => Call(b, "Awake"));
        }

        static void Call(MonoBehaviour behaviour, string method)
        {
            for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (info != null)
                {
                    try { info.Invoke(behaviour, null); }
                    catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                    return;
                }
            }
        }
    }
}
