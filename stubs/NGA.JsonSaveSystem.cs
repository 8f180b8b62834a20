// Working replacement for the NGA.JsonSaveSystem save library: text files under a folder relative
// to the working directory, and a dictionary of string entries kept as JSON by System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace NGA.JsonSaveSystem
{
    public static class FileIO
    {
        /// <summary>
        /// The file's text, or null when there is none.
        /// </summary>
        public static string ReadFile(string folder, string file)
        {
            string path = Path.Combine(folder, file);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public static void WriteToFile(string folder, string file, string text)
        {
            if (folder.Length > 0)
                Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, file), text);
        }
    }

    public class ExtensibleDictionary
    {
        private Dictionary<string, string> entries = new Dictionary<string, string>();

        public void AddEntry(string key, string value)
        {
            entries.Add(key, value);
        }

        /// <summary>
        /// The entry's value, or null when there is none.
        /// </summary>
        public string GetValue(string key)
        {
            return entries.TryGetValue(key, out string value) ? value : null;
        }

        public void InsertOrUpdateEntry(string key, string value)
        {
            entries[key] = value;
        }

        public string ToJson()
        {
            return JsonSerializer.Serialize(entries);
        }

        public static ExtensibleDictionary FromJson(string json)
        {
            return new ExtensibleDictionary { entries = JsonSerializer.Deserialize<Dictionary<string, string>>(json) };
        }
    }
}
