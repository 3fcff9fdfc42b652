// Stand-in for the Unity engine's Resources, TextAsset and JsonUtility. Text assets are the files
// under Resources/ beside the program; other assets (prefabs) are registered by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host: an asset that Load finds under its name.</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;

        public static T Load<T>(string path) where T : Object
        {
            if (assets.TryGetValue(path, out Object asset)) return asset as T;
            if (typeof(T) != typeof(TextAsset)) return null;
            string file = Directory.Exists(Path.Combine(AppContext.BaseDirectory, "Resources"))
                ? Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"))
                    .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == path)
                : null;
            return file == null ? null : new TextAsset(File.ReadAllText(file)) as T;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }
}
