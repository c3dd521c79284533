// Stand-in for the Unity engine's runtime services: time, log, screen, device input, scenes, yield
// instructions, immediate GUI and the full-screen movie player, as the game's scripts call them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Game time: the frames run so far times the fixed step.</summary>
        public static float time { get { return (float)(Engine.frame * Engine.step); } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>An int from min (inclusive) to max (exclusive).</summary>
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    /// <summary>The device's gyroscope; the host sets its attitude.</summary>
    public class Gyroscope
    {
        public bool enabled;
        public Quaternion attitude = Quaternion.identity;
    }

    public static class Input
    {
        public static readonly Gyroscope gyro = new Gyroscope();
    }

    public static class SystemInfo
    {
        /// <summary>Whether the device has a gyroscope; set by the host.</summary>
        public static bool supportsGyroscope = true;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal float readyAt;
        public bool isDone { get; internal set; }
    }

    public enum FullScreenMovieControlMode { Hidden }

    public enum FullScreenMovieScalingMode { AspectFill }

    /// <summary>The device's movie player: it logs the movie it plays.</summary>
    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("PlayFullScreenMovie " + path);
            return true;
        }
    }

    /// <summary>
    /// Immediate-mode GUI: labels drawn in the last frame are kept for the host to show; a button
    /// returns true in the frame after the host clicked the button with that text.
    /// </summary>
    public static class GUI
    {
        public static string clicked;
        static readonly List<string> drawing = new List<string>();
        public static IReadOnlyList<string> shown = new List<string>();

        internal static void EndFrame()
        {
            shown = drawing.ToArray();
            drawing.Clear();
            clicked = null;
        }

        public static void BeginGroup(Rect position, string text)
        {
        }

        public static void EndGroup()
        {
        }

        public static void Label(Rect position, string text)
        {
            drawing.Add("label " + text);
        }

        public static bool Button(Rect position, string text)
        {
            drawing.Add("button " + text);
            return text == clicked;
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        public static void Label(string text)
        {
            GUI.Label(new Rect(), text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.Button(new Rect(), text);
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The named scene replaces the active one at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }

        /// <summary>Loads in the background; the operation is done once that scene is loaded.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.pendingAsync = new AsyncOperation { sceneName = sceneName, readyAt = Time.time + Engine.asyncLoadTime };
            return Engine.pendingAsync;
        }
    }
}

// src names this namespace only in `using` directives.
namespace UnityEngine.Networking
{
}
