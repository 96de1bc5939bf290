// Stand-in for the Unity engine's services (Debug, Application, Screen, Cursor, Resources,
// Random, ScriptableObject, the inspector attributes): Unity cannot run on these machines.
// Logs go to the console and to Application.logMessageReceived; the screen and cursor keep
// what is set; Resources.Load gives a blank placeholder of the asked name (the art is missing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception, LogType.Exception);

        static void Write(object message, LogType type)
        {
            string text = message is Exception e ? e.GetType().Name + ": " + e.Message : message?.ToString() ?? "Null";
            string stackTrace = message is Exception ex ? ex.StackTrace ?? "" : Environment.StackTrace;
            Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            if (message is Exception) Console.WriteLine(stackTrace);
            Application.Raise(text, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        /// <summary>Settable by the host, so that each run keeps its saves where it wants.</summary>
        public static string persistentDataPath = System.IO.Path.Combine(Environment.CurrentDirectory, "save");
        public static string dataPath = Environment.CurrentDirectory;
        /// <summary>Set by Quit; the host ends its frame loop.</summary>
        public static bool quitRequested;

        /// <summary>A listener that fails does not break the code that logged; its exception is printed.</summary>
        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived == null) return;
            foreach (LogCallback listener in logMessageReceived.GetInvocationList())
            {
                try { listener(condition, stackTrace, type); }
                catch (Exception e) { Console.WriteLine("[Exception] " + e.GetType().Name + ": " + e.Message); }
            }
        }

        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);

        public static void Quit() => quitRequested = true;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static FullScreenMode fullScreenMode = FullScreenMode.FullScreenWindow;
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static Texture2D texture;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Cursor.texture = texture;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>The art is missing: each name gives one blank placeholder of that name.</summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            string key = typeof(T).Name + ":" + path;
            if (!loaded.TryGetValue(key, out Object asset)) loaded[key] = asset = new T { name = path };
            return (T)asset;
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>An int from min up to max, max excluded.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive < maxExclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)(generator.Next(0, 1 << 24) / (double)((1 << 24) - 1)) * (maxInclusive - minInclusive);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public class TextAsset : Object
    {
        public string text = "";
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }
}
