// Stand-in for the Unity engine's PlayerPrefs, Camera, Animator, sound (AudioClip, AudioSource,
// Resources): a sound that starts prints one line with its clip's name, so a run shows what
// would be heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Ints kept in a plain text file beside the program, one key and value a line.</summary>
    public static class PlayerPrefs
    {
        private static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        private static Dictionary<string, int> values;

        private static Dictionary<string, int> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Where(l => l.Contains(' ')).ToDictionary(l => l.Substring(0, l.LastIndexOf(' ')), l => int.Parse(l.Substring(l.LastIndexOf(' ') + 1)))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);

        /// <summary>
        /// Writes the whole file on every set, where Unity keeps the change in memory until
        /// PlayerPrefs.Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static void Save() => File.WriteAllLines(file, Values.Select(p => p.Key + " " + p.Value));
    }

    public class Camera : Behaviour
    {
        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main => Engine.objects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        /// <summary>
        /// The trigger stays true here, whereas in Unity a trigger is reset once a transition uses
        /// it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool v) && v;
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public enum AudioRolloffMode { Logarithmic, Linear }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float maxDistance = 500f;
        public float minDistance = 1f;
        public AudioRolloffMode rolloffMode;
        private float playingUntil = -1f;
        private float oneShotUntil = -1f;

        /// <summary>Until the clip's length has passed in real time, or while it loops.</summary>
        public bool isPlaying => (loop && playingUntil >= 0f) || playingUntil > Engine.realTime || oneShotUntil > Engine.realTime;

        public void Play()
        {
            if (clip == null) return;
            playingUntil = Engine.realTime + clip.length;
            Console.WriteLine("[sound] " + clip.name + (loop ? " (loop)" : ""));
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            oneShotUntil = Math.Max(oneShotUntil, Engine.realTime + oneShot.length);
            Console.WriteLine("[sound] " + oneShot.name);
        }

        public void Stop() => playingUntil = oneShotUntil = -1f;

        /// <summary>
        /// Only prints a line, where Unity makes a temporary object with an AudioSource that plays
        /// the clip at the position and is then destroyed.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) =>
            Console.WriteLine("[sound] " + clip.name + " at " + position);
    }

    public static class Resources
    {
        /// <summary>Reads the WAV files under Resources/path beside the program; other types find nothing.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) != typeof(AudioClip) || !Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*.wav").OrderBy(f => f).Select(f => (T)(Object)Wav(f)).ToArray();
        }

        private static AudioClip Wav(string file)
        {
            byte[] data = File.ReadAllBytes(file);
            int byteRate = BitConverter.ToInt32(data, 28);
            int pos = 12;
            while (pos + 8 <= data.Length && System.Text.Encoding.ASCII.GetString(data, pos, 4) != "data") pos += 8 + BitConverter.ToInt32(data, pos + 4);
            int size = pos + 8 <= data.Length ? BitConverter.ToInt32(data, pos + 4) : 0;
            return new AudioClip { name = Path.GetFileNameWithoutExtension(file), length = (float)size / byteRate };
        }
    }
}
