// Stand-in for the Unity engine: the frame loop, messages to scripts, scene loads, time, input,
// application, cursor, debug output and JSON. The host drives it through Engine, Input's setters and
// Application.QuitRequested.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>What the host calls: it builds named scenes through SceneBuilder and runs frames with Step.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<(Object target, float due)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int suspendAwake;
        static string requestedScene;

        /// <summary>Builds the objects of the named scene; set by the host.</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Destroys every object and sets time and input back to their start.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) DestroyNow(go);
            objects.Clear();
            components.Clear();
            destroys.Clear();
            requestedScene = null;
            Time.time = Time.deltaTime = 0f;
            Input.Reset();
            Physics2D.Reset();
            Application.QuitRequested = false;
        }

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, builds the named scene, then awakens and starts it.</summary>
        public static void LoadScene(string name)
        {
            requestedScene = null;
            foreach (var go in objects.Where(o => o.transform.parent is null && !o.keptOnLoad).ToArray()) DestroyNow(go);
            Sweep();
            suspendAwake++;
            try { SceneBuilder(name); }
            finally { suspendAwake--; }
            foreach (var go in objects.Where(o => o.transform.parent is null).ToArray()) Awaken(go);
            RunStarts();
        }

        internal static void RequestScene(string name) { requestedScene = name; }

        /// <summary>Runs one frame of the given length.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            RunStarts();
            Physics2D.Step(deltaTime);
            foreach (var script in Scripts().Where(s => s.started && s.enabled && s.gameObject.activeInHierarchy))
            {
                if (!script.destroyed) Invoke(script, "Update");
            }
            foreach (var animator in Active<Animator>()) animator.Advance(deltaTime);
            foreach (var source in Active<AudioSource>()) source.Advance(deltaTime);
            foreach (var (target, _) in destroys.Where(d => d.due <= Time.time).ToArray())
            {
                if (target is GameObject go) DestroyNow(go);
                else if (!target.destroyed) { target.destroyed = true; ((Component)target).gameObject.components.Remove((Component)target); }
            }
            destroys.RemoveAll(d => d.due <= Time.time);
            Sweep();
            Input.EndFrame();
            if (requestedScene != null) LoadScene(requestedScene);
        }

        static T[] Active<T>() where T : Behaviour => components.OfType<T>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();

        static MonoBehaviour[] Scripts() => components.OfType<MonoBehaviour>().ToArray();

        static void RunStarts()
        {
            MonoBehaviour[] due;
            while ((due = Scripts().Where(s => s.awoken && !s.started && s.enabled && s.gameObject.activeInHierarchy).ToArray()).Length > 0)
            {
                foreach (var script in due)
                {
                    script.started = true;
                    Invoke(script, "Start");
                }
            }
        }

        internal static void Awaken(GameObject go)
        {
            if (suspendAwake > 0 || !go.activeInHierarchy) return;
            foreach (var script in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (script.awoken || script.destroyed) continue;
                script.awoken = true;
                Invoke(script, "Awake");
            }
            foreach (var child in go.transform.children.ToArray()) Awaken(child.gameObject);
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (target is not null && !target.destroyed) destroys.Add((target, Time.time + delay));
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            go.transform.parent?.children.Remove(go.transform);
            foreach (var component in go.components) component.destroyed = true;
            go.destroyed = true;
        }

        static void Sweep()
        {
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        /// <summary>Sends a message to every script on the object, as the engine does for physics and animation events.</summary>
        internal static void SendMessage(GameObject go, string method, object argument)
        {
            foreach (var script in go.components.OfType<MonoBehaviour>().ToArray()) Invoke(script, method, argument);
        }

        /// <summary>Calls the named method declared on the script's class or a base class, public or not.</summary>
        internal static void Invoke(MonoBehaviour script, string method, object argument = null)
        {
            var type = script.GetType();
            if (!methods.TryGetValue((type, method), out var info))
            {
                for (var t = type; info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    info = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == method);
                }
                methods[(type, method)] = info;
            }
            if (info == null) return;
            var parameters = info.GetParameters();
            object[] arguments = null;
            if (parameters.Length == 1)
            {
                var parameterType = parameters[0].ParameterType;
                if (argument is AnimationEvent e && parameterType != typeof(AnimationEvent))
                {
                    argument = parameterType == typeof(float) ? e.floatParameter : parameterType == typeof(string) ? e.stringParameter : e.intParameter;
                }
                arguments = new[] { parameterType.IsEnum && argument is int i ? Enum.ToObject(parameterType, i) : argument };
            }
            try
            {
                info.Invoke(script, arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Return = 13, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseButtonsDown = new HashSet<int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
        static string[] joystickNames = new string[0];

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouseButtonsDown.Contains(button);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool GetButton(string buttonName) => buttons.TryGetValue(buttonName, out var v) && v;
        public static string[] GetJoystickNames() => (string[])joystickNames.Clone();

        /// <summary>Host: the key is down during the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        /// <summary>Host: the mouse button is down during the next frame.</summary>
        public static void PressMouseButton(int button) => mouseButtonsDown.Add(button);
        /// <summary>Host: the axis keeps this value until it is set again.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        /// <summary>Host: the button stays held or released until it is set again.</summary>
        public static void SetButton(string buttonName, bool held) => buttons[buttonName] = held;
        /// <summary>Host: what GetJoystickNames returns from now on.</summary>
        public static void SetJoystickNames(params string[] names) => joystickNames = names;

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseButtonsDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            axes.Clear();
            buttons.Clear();
            joystickNames = new string[0];
        }
    }

    public static class Application
    {
        /// <summary>The folder the program runs from.</summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        /// <summary>Host: set once a script has asked to quit.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void Quit() { QuitRequested = true; }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static bool isDebugBuild => false;

        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);

        /// <summary>Nothing is drawn.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest = true) { }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        /// <summary>Sets each public field that the JSON names; the others keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var document = JsonDocument.Parse(json);
            foreach (var property in document.RootElement.EnumerateObject())
            {
                var field = objectToOverwrite.GetType().GetField(property.Name, BindingFlags.Public | BindingFlags.Instance);
                field?.SetValue(objectToOverwrite, property.Value.Deserialize(field.FieldType, options));
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is loaded after the current frame.</summary>
        public static void LoadSceneAsync(string sceneName) => Engine.RequestScene(sceneName);
    }
}
