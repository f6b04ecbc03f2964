// Stand-in for the Unity engine's Time, Debug, Handheld, Application and SystemInfo. The clock moves only
// when EngineHost.Step runs a frame.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => scale;
            set
            {
                if (value < 0f)
                    throw new ArgumentException("Time.timeScale can't be negative.");
                scale = value;
            }
        }

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * scale;
            time += deltaTime;
            unscaledTime += seconds;
            realtimeSinceStartup += seconds;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            scale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Output?.Invoke(message?.ToString() ?? "Null");
        /// <summary>
        /// Warnings and errors print just as Log does, with no mark of their level, unlike Unity's
        /// console.
        /// </summary>
        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) => Log(message);
        public static void LogException(Exception exception) => Log(exception);
    }

    public static class Handheld
    {
        public static void Vibrate() => EngineHost.Output?.Invoke("Handheld.Vibrate");
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer, whatever the host runs on, where Unity reports the platform the
        /// player runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    public static class SystemInfo
    {
        static string deviceId;

        /// <summary>A GUID kept in the player's data folder, created on first use.</summary>
        public static string deviceUniqueIdentifier => deviceId ??= Guid.NewGuid().ToString("N");

        internal static void Open(string file)
        {
            if (File.Exists(file) && File.ReadAllText(file).Trim() is { Length: > 0 } stored)
            {
                deviceId = stored;
                return;
            }
            deviceId = Guid.NewGuid().ToString("N");
            File.WriteAllText(file, deviceId);
        }
    }
}
