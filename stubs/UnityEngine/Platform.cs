// Stands in for Unity's platform services: application paths, player prefs, resources and web requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11 }

    public static class Application
    {
        static string p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "RunnerGame");
        /// <summary>
        /// Always Android in this stub, unlike Unity, which reports the platform the player is
        /// running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        /// <summary>The setter is stand-in only (tests point it at a temp folder).</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(p);
                return p;
            }
            set => p = value;
        }
    }

    /// <summary>Kept in PlayerPrefs.json under persistentDataPath, written on each change, re-read when the path changes.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> I { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> S { get; set; } = new Dictionary<string, string>();
        }

        static Store s;
        static string at;

        static Store D
        {
            get
            {
                var f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (f != at)
                {
                    at = f;
                    s = File.Exists(f) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(f)) : new Store();
                }
                return s;
            }
        }

        static void Save() => File.WriteAllText(at, JsonSerializer.Serialize(s));
        public static int GetInt(string key, int defaultValue = 0) => D.I.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => D.S.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => D.I.ContainsKey(key) || s.S.ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            D.S.Remove(key);
            s.I[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            D.I.Remove(key);
            s.S[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            D.I.Remove(key);
            s.S.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            D.I.Clear();
            s.S.Clear();
            Save();
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> reg = new Dictionary<string, Object>();

        /// <summary>Stand-in only: what Load gives for a path (a TextAsset is read from Resources/path.json instead).</summary>
        public static void Register(string path, Object asset) => reg[path] = asset;

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(TextAsset)) return reg.GetValueOrDefault(path) as T;
            var f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(f) ? new TextAsset(File.ReadAllText(f)) { name = path } as T : null;
        }
    }

    /// <summary>An HTTP GET in the background through http_proxy when it is set; text is empty on failure.</summary>
    public class WWW
    {
        volatile bool done;
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone => done;

        public WWW(string url) => Task.Run(async () =>
        {
            try
            {
                var proxy = Environment.GetEnvironmentVariable("http_proxy");
                bool use = !string.IsNullOrEmpty(proxy);
                using var c = new HttpClient(new HttpClientHandler { UseProxy = use, Proxy = use ? new WebProxy(proxy) : null }) { Timeout = TimeSpan.FromSeconds(10) };
                text = await c.GetStringAsync(url);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        });
    }
}
