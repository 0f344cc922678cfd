// Заглушка движка Unity (стенд-ин, а не сам движок): цикл кадров, ввод, время, курсор, экран,
// качество, PlayerPrefs, лог и загрузка сцен. Хост (example/ или тест) вызывает Engine, как движок вёл бы игру.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        internal static int frameCount;

        // Все объекты сцены, и неактивные тоже (для хоста)
        public static IEnumerable<GameObject> Objects
        {
            get { return objects.ToArray(); }
        }

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            return objects.Where(go => go.activeInHierarchy).ToArray();
        }

        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
        }

        public static void PressMouseButton(int button)
        {
            Input.mouseButtonsDown.Add(button);
        }

        // Один кадр: Start, OnMouseDown под центром экрана, Update, корутины, уничтожение
        public static void Frame(float seconds)
        {
            frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            foreach (MonoBehaviour behaviour in ActiveBehaviours().Where(b => started.Add(b)))
            {
                Send(behaviour, "Start");
            }
            Camera camera = Object.FindObjectOfType<Camera>();
            RaycastHit hit;
            // Unlike Unity, which sends OnMouseDown to the collider under the mouse pointer, this
            // stub casts a single ray straight along the first camera's forward axis and ignores
            // where the pointer is.
            if (Input.GetMouseButtonDown(0) && camera != null &&
                Physics.Raycast(new Ray(camera.transform.position, camera.transform.forward), out hit, float.PositiveInfinity))
            {
                hit.collider.gameObject.SendMessage("OnMouseDown");
            }
            foreach (MonoBehaviour behaviour in ActiveBehaviours().Where(started.Contains))
            {
                Send(behaviour, "Update");
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.owner == null || !coroutine.owner.gameObject.activeInHierarchy || !coroutine.Tick(Time.deltaTime))
                {
                    coroutines.Remove(coroutine);
                }
            }
            // Играющий звук идёт своим временем, и на паузе игры тоже
            foreach (AudioSource source in ActiveObjects().SelectMany(go => go.GetComponents<AudioSource>()).Where(s => s.isPlaying))
            {
                source.time += seconds;
            }
            DestroyPending();
            Input.keysDown.Clear();
            Input.mouseButtonsDown.Clear();
        }

        // Новый запуск игры: сцена пуста, PlayerPrefs читаются из файла заново
        public static void Reset()
        {
            pendingDestroy.AddRange(objects);
            DestroyPending();
            coroutines.Clear();
            started.Clear();
            Input.keysDown.Clear();
            Input.mouseButtonsDown.Clear();
            Time.timeScale = 1f;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            SceneManagement.SceneManager.LoadScene("");
            PlayerPrefs.Load();
        }

        public static void SetMonitor(Resolution[] modes, int width, int height, bool fullScreen)
        {
            Screen.resolutions = modes;
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullScreen;
        }

        public static void SetQualityLevels(string[] names, int level)
        {
            QualitySettings.names = names;
            QualitySettings.SetQualityLevel(level);
        }

        internal static void Send(Component component, string methodName)
        {
            for (Type type = component.GetType(); component is MonoBehaviour && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    try
                    {
                        method.Invoke(component, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogError(e.InnerException);
                    }
                    return;
                }
            }
        }

        private static IEnumerable<MonoBehaviour> ActiveBehaviours()
        {
            return ActiveObjects().SelectMany(go => go.components.ToArray()).OfType<MonoBehaviour>().Where(b => b.enabled);
        }

        private static void DestroyPending()
        {
            foreach (Object obj in pendingDestroy.ToArray())
            {
                GameObject go = obj as GameObject;
                if (go != null && !go.destroyed)
                {
                    go.transform.SetParent(null);
                    DestroyTree(go);
                }
                else if (obj is Component component)
                {
                    component.gameObject.components.Remove(component);
                    component.destroyed = true;
                }
            }
            pendingDestroy.Clear();
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform)
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component component in go.components.ToArray())
            {
                Send(component, "OnDestroy");
                component.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        E = 101,
        I = 105
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<int> mouseButtonsDown = new HashSet<int>();

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return mouseButtonsDown.Contains(button);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Unity tags each entry as a warning. Here it is plain console output, the same as Log.
        /// </summary>
        public static void LogWarning(object message)
        {
            Log(message);
        }

        /// <summary>
        /// Unity tags each entry as an error. Here it is plain console output, the same as Log.
        /// </summary>
        public static void LogError(object message)
        {
            Log(message);
        }

        // Лучи рисует только редактор Unity
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    // Значения хранятся в файле: путь в переменной PLAYERPREFS, иначе playerprefs.txt в рабочей папке
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt"; }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    Load();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(pair => pair.Key + "\t" + (pair.Value is int ? "int" : "float") + "\t" +
                ((IFormattable)pair.Value).ToString(null, CultureInfo.InvariantCulture)));
        }

        internal static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                values[parts[0]] = parts[1] == "int" ? (object)int.Parse(parts[2], CultureInfo.InvariantCulture) : float.Parse(parts[2], CultureInfo.InvariantCulture);
            }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        public static Resolution[] resolutions { get; internal set; } = new Resolution[0];
        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static bool fullScreen { get; set; }

        /// <summary>
        /// The refresh rate argument is ignored here. Width, height and full-screen state change at
        /// once, whereas Unity applies a resolution change at the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        private static int level;

        public static string[] names { get; internal set; } = new string[0];

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            level = index;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    // Других сцен здесь нет: загрузка только делает сцену с этим именем активной
    public static class SceneManager
    {
        private static Scene activeScene;

        public static void LoadScene(string sceneName)
        {
            activeScene.name = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return activeScene;
        }
    }
}
