// Stand-in for the Unity engine's services that the scripts call: Resources, PlayerPrefs, Debug,
// Application, Screen, Camera, AudioSource, AudioClip, SceneManager and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Engine.Prefabs.TryGetValue(path, out var prefab) ? prefab : null;

        /// <summary>For the host: takes the object out of the scene and serves it as a prefab.</summary>
        public static void Register(string path, GameObject prefab)
        {
            Engine.Roots.Remove(prefab.transform);
            Engine.Prefabs[path] = prefab;
        }
    }

    /// <summary>Ints kept in PlayerPrefs.txt in the working directory, read on first use, written by Save.</summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, int> _values;

        private static Dictionary<string, int> Values => _values ??= File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key) => Values.TryGetValue(key, out var value) ? value : 0;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void Save() => File.WriteAllLines(FileName, Values.Select(p => p.Key + "=" + p.Value));

        public static void DeleteAll() => _values = new Dictionary<string, int>();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public float orthographicSize = 1f;

        public static Camera main => Engine.Objects().Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>World units are pixels, with the origin at the screen's centre.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) =>
            new Vector3(position.x + Screen.width / 2f, position.y + Screen.height / 2f, position.z);
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Keeps the volume, whether music plays and how many one-shot sounds were played.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool isPlaying;
        public int oneShotCount;

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip, float volumeScale) => oneShotCount++;
    }

    public class SerializeField : Attribute
    {
    }

    public class ExecuteInEditMode : Attribute
    {
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>A load takes effect at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.PendingScene = sceneName;

        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
    }
}
