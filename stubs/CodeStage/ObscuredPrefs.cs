// Stand-in for the Code Stage Anti-Cheat Toolkit's ObscuredPrefs: plain integers kept in a JSON
// file under Application.persistentDataPath (no obfuscation).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "ObscuredPrefs.json"); }
        }

        static Dictionary<string, int> Load()
        {
            if (!File.Exists(FilePath))
            {
                return new Dictionary<string, int>();
            }
            return JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath));
        }

        public static bool HasKey(string key)
        {
            return Load().ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Load().TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// The file is rewritten on every SetInt call, whereas ObscuredPrefs stores its values
        /// through Unity's PlayerPrefs.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }
}
