// Stand-in for the Unity engine: time, screen, input, saved settings, logging, the application,
// Resources, scenes, the camera and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Scaled seconds since the scene opened; set by Host's frame loop.</summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }

        /// <summary>0 freezes scaled time, and with it tweens, invokes and waits.</summary>
        public static float timeScale { get; set; } = 1f;
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Host.pointer; } }
    }

    /// <summary>
    /// Kept in memory for the run; Host.Reset clears them.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { values[key] = value; }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value) { values[key] = value; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogException(Exception exception)
        {
            Host.Errors.Add(exception);
            Console.WriteLine(exception);
        }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Path.GetTempPath(), "unity-stand-in-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
            Host.OpenedUrl = url;
        }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Host.QuitCalled = true;
        }
    }

    /// <summary>
    /// Reads the assets kept under src/Resources (copied beside the program); art that is not
    /// there, a Sprite or an AudioClip, loads as a blank placeholder named after its path.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.Name + ":" + path;
            if (!loaded.TryGetValue(key, out Object asset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");
                if (File.Exists(file) && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
                {
                    asset = Prefab.Read(file);
                }
                else if (systemTypeInstance == typeof(Sprite))
                {
                    asset = new Sprite { name = path, rect = new Rect(0f, 0f, 100f, 100f) };
                }
                else if (systemTypeInstance == typeof(AudioClip))
                {
                    asset = new AudioClip { name = path };
                }
                loaded[key] = asset;
            }
            return asset;
        }
    }

    /// <summary>
    /// Reads Unity's prefab text for the facts the stand-in keeps: each GameObject's name, tag and
    /// active flag, and the AudioSource on it. The asset is not part of any scene.
    /// </summary>
    static class Prefab
    {
        internal static GameObject Read(string file)
        {
            GameObject go = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.StartsWith("--- !u!82 ") && go != null)
                {
                    go.AddComponent<AudioSource>();
                }
                else if (line.StartsWith("m_Name:") && go == null)
                {
                    go = new GameObject(line.Substring(7).Trim());
                    Host.objects.Remove(go);
                }
                else if (line.StartsWith("m_TagString:") && go != null)
                {
                    go.tag = line.Substring(12).Trim();
                }
                else if (line.StartsWith("m_IsActive:") && go != null)
                {
                    go.active = line.Substring(11).Trim() == "1";
                }
            }
            return go;
        }
    }

    public class Camera : Behaviour
    {
        const float orthographicSize = 5f;

        static Camera fallback;

        /// <summary>
        /// The scene's camera tagged MainCamera, or a default one where the scene has none.
        /// </summary>
        public static Camera main
        {
            get
            {
                GameObject tagged = GameObject.FindGameObjectWithTag("MainCamera");
                if (tagged != null && tagged.GetComponent<Camera>() != null)
                {
                    return tagged.GetComponent<Camera>();
                }
                if (!fallback)
                {
                    var go = new GameObject("Main Camera") { tag = "MainCamera" };
                    go.transform.position = new Vector3(0f, 0f, -10f);
                    fallback = go.AddComponent<Camera>();
                }
                return fallback;
            }
        }

        /// <summary>
        /// An orthographic camera: the screen's height spans twice orthographicSize world units
        /// about the camera's position; z is the distance in front of it.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 at = transform.position;
            return new Vector3(at.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                at.y + (position.y - Screen.height / 2f) * unitsPerPixel, at.z + position.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    /// <summary>
    /// A load takes effect at the end of the frame: every object not kept by DontDestroyOnLoad is
    /// destroyed and the scene becomes the active one. Scenes are engine data, so none has content
    /// here; a scene's index is the order in which its name was first opened.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Host.pendingScene = sceneName;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (KeyValuePair<string, int> entry in Host.sceneIndices)
            {
                if (entry.Value == sceneBuildIndex)
                {
                    Host.pendingScene = entry.Key;
                }
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Host.activeScene, buildIndex = Host.sceneIndices[Host.activeScene] };
        }
    }
}
