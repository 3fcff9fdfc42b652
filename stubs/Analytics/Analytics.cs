// Stand-ins for the analytics SDKs: Flurry (namespace Analytics) and Fabric's Answers. They print
// what they are given; nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Analytics
{
    public enum LogLevel { All }

    public interface IAnalytics
    {
        void SetLogLevel(LogLevel level);
        void StartSession(string iosApiKey, string androidApiKey);
    }

    public class MonoSingleton<T> where T : new()
    {
        static T instance;
        public static T Instance => instance == null ? instance = new T() : instance;
    }

    public sealed class Flurry : IAnalytics
    {
        public void SetLogLevel(LogLevel level) => Console.WriteLine("[Flurry] log level " + level);
        /// <summary>
        /// Both keys are ignored and no session starts; the real Flurry SDK opens one under the
        /// running platform's key.
        /// </summary>
        public void StartSession(string iosApiKey, string androidApiKey) => Console.WriteLine("[Flurry] session started");
    }

    public static class FlurryAndroid
    {
        public static void SetLogEnabled(bool enabled) => Console.WriteLine("[Flurry] Android log " + (enabled ? "on" : "off"));
    }
}

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes) =>
            Console.WriteLine("[Answers] " + eventName + " " +
                string.Join(", ", (customAttributes ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + p.Value)));
    }
}
