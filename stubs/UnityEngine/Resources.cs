// Stand-in for Unity's Resources and TextAsset, reading the files under Host.ResourcesFolder: a plain replacement so the game's scripts run outside the engine.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }

        internal TextAsset(string name, string text)
        {
            this.name = name;
            this.text = text;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        static Object Load(string path, System.Type type)
        {
            if (Host.prefabPaths.TryGetValue(path, out GameObject prefab))
            {
                return prefab;
            }
            string key = (type == typeof(Sprite) ? "sprite:" : "") + path;
            if (cache.TryGetValue(key, out Object cached))
            {
                return cached;
            }
            string file = Find(path);
            if (file == null)
            {
                cache[key] = null;
                return null;
            }
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".xml":
                case ".txt":
                    asset = new TextAsset(name, File.ReadAllText(file));
                    break;
                // A .png gives an empty 0 by 0 texture, or a Sprite that has only a name, unlike
                // Unity, which loads the image's pixels.
                case ".png":
                    Texture2D texture = new Texture2D(0, 0) { name = name };
                    asset = type == typeof(Sprite) ? new Sprite(name) : texture;
                    break;
                case ".wav":
                case ".ogg":
                    asset = new AudioClip(name);
                    break;
                case ".mat":
                    asset = new Material(name);
                    break;
                default:
                    asset = new Object { name = name };
                    break;
            }
            cache[key] = asset;
            return asset;
        }

        static string Find(string path)
        {
            if (Host.ResourcesFolder == null)
            {
                return null;
            }
            string full = Path.Combine(Host.ResourcesFolder, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string stem = Path.GetFileName(full);
            foreach (string f in Directory.GetFiles(dir, stem + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta"))
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>
        /// This does nothing and returns void here, unlike Unity, which unloads assets that are no
        /// longer referenced and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }
}
