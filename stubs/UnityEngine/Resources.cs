// Stand-in for UnityEngine.Resources: .prefab text files (see Prefab.cs), .wav and .png placeholders under <app>/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        internal static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            var t = typeof(T);
            // A fixed extension is chosen from the requested type, so a clip is only found as .wav
            // and a sprite only as .png, unlike Unity, where the path omits the extension and any
            // supported format is found.
            string key = path + (t == typeof(AudioClip) ? ".wav" : t == typeof(Sprite) ? ".png" : ".prefab"), f = Path.Combine(root, key);
            if (!cache.TryGetValue(key, out var o))
            {
                cache[key] = o = !File.Exists(f) ? null
                    : t == typeof(AudioClip) ? wav(f)
                    : t == typeof(Sprite) ? new Sprite { name = Path.GetFileName(path) }
                    : Prefab.load(f, key);
            }
            return o is GameObject g && t != typeof(GameObject) ? g.GetComponent(t) as T : o as T;
        }

        // A silent placeholder clip; length = data chunk size / byte rate from the WAV header.
        static AudioClip wav(string f)
        {
            var b = File.ReadAllBytes(f);
            int rate = 0, size;
            float len = 0;
            for (int i = 12; i + 8 <= b.Length && (size = BitConverter.ToInt32(b, i + 4)) >= 0; i += 8 + (size + 1 & ~1))
            {
                string id = Encoding.ASCII.GetString(b, i, 4);
                if (id == "fmt ")
                {
                    rate = BitConverter.ToInt32(b, i + 16);
                }
                else if (id == "data" && rate > 0)
                {
                    len = (float)size / rate;
                }
            }
            return new AudioClip { name = Path.GetFileNameWithoutExtension(f), length = len };
        }
    }
}
