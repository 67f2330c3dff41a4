// Stand-in for Unity's Animator, AudioSource, Sprite, Resources, PlayerPrefs and Remote Settings;
// not Unity. Nothing is drawn or heard: each keeps the state the game sets and reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the triggers set and not reset, last set last, and the integer parameters.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly List<string> triggers = new List<string>();
        private readonly Dictionary<string, int> integers = new Dictionary<string, int>();

        public IReadOnlyList<string> Triggers
        {
            get { return this.triggers; }
        }

        public void SetTrigger(string name)
        {
            this.triggers.Remove(name);
            this.triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            this.triggers.Remove(name);
        }

        public int GetInteger(string name)
        {
            int value;
            return this.integers.TryGetValue(name, out value) ? value : 0;
        }

        public void SetInteger(string name, int value)
        {
            this.integers[name] = value;
        }
    }

    /// <summary>
    /// Plays from Play until Pause; it plays on waking when playOnAwake is set.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            this.isPlaying = this.enabled && this.gameObject.activeInHierarchy;
        }

        public void Pause()
        {
            this.isPlaying = false;
        }

        private void Awake()
        {
            if (this.playOnAwake)
            {
                this.Play();
            }
        }
    }

    public class Sprite : Object
    {
    }

    public static class Resources
    {
        /// <summary>
        /// One asset per image file in Resources/path beside the program, named after the file.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (!Directory.Exists(folder))
            {
                return new T[0];
            }
            return Directory.GetFiles(folder, "*.png").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.txt beside the program, read on first use and written by Save.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly string FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = KeyValues.Parse(File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0]);
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return KeyValues.GetInt(Values, key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue)
        {
            return KeyValues.GetString(Values, key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void DeleteAll()
        {
            values = new Dictionary<string, string>();
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>
    /// The settings the host loads; Updated is raised at the start of the next frame.
    /// </summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        private static Dictionary<string, string> values = new Dictionary<string, string>();
        private static bool pending;

        /// <summary>
        /// Takes key=value lines as the service's answer.
        /// </summary>
        public static void Load(IEnumerable<string> lines)
        {
            values = KeyValues.Parse(lines);
            pending = true;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return KeyValues.GetInt(values, key, defaultValue);
        }

        public static string GetString(string key, string defaultValue)
        {
            return KeyValues.GetString(values, key, defaultValue);
        }

        internal static void Deliver()
        {
            if (pending)
            {
                pending = false;
                Updated?.Invoke();
            }
        }
    }

    internal static class KeyValues
    {
        public static Dictionary<string, string> Parse(IEnumerable<string> lines)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            return values;
        }

        public static int GetInt(Dictionary<string, string> values, string key, int defaultValue)
        {
            string text;
            int value;
            return values.TryGetValue(key, out text)
                && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static string GetString(Dictionary<string, string> values, string key, string defaultValue)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
