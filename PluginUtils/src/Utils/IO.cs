/*
 * Wraps Newtonsoft.Json conversion and a few file and directory operations. Serialize and
 * SafeDeserialize take a server flag that chooses enum handling: with it, enums are written as
 * names; without it, as numbers.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Utils
{
    public static class IO
    {
        /// <summary>
        /// Text to and from a server carries enums by name; the licence file keeps JsonConvert's defaults.
        /// </summary>
        static JsonSerializerSettings Settings(bool server)
        {
            // A new settings object is built on every call, so adding the converter never changes
            // the settings of other calls.
            var settings = new JsonSerializerSettings();
            if (server) settings.Converters.Add(new StringEnumConverter());
            return settings;
        }

        public static string Serialize(object value, bool server)
        {
            return JsonConvert.SerializeObject(value, Settings(server));
        }

        /// <summary>
        /// Only JsonException is caught: malformed JSON gives default(T) with successful false, and
        /// other exceptions still propagate. Well-formed JSON that lacks some members still counts
        /// as successful, and those members keep their defaults.
        /// </summary>
        public static T SafeDeserialize<T>(string text, bool server, out bool successful)
        {
            try
            {
                T value = JsonConvert.DeserializeObject<T>(text, Settings(server));
                successful = true;
                return value;
            }
            catch (JsonException)
            {
                successful = false;
                return default;
            }
        }

        public static string ReadFile(string path)
        {
            return File.ReadAllText(path);
        }

        public static void WriteFile(string path, string text)
        {
            File.WriteAllText(path, text);
        }

        public static void CreateDirectoryIfNotExists(string path)
        {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Removes every file and subfolder, subfolders recursively, but keeps the folder itself; a
        /// missing folder makes GetFiles throw.
        /// </summary>
        public static void EmptyDirectory(string path)
        {
            var directory = new DirectoryInfo(path);
            foreach (var file in directory.GetFiles()) file.Delete();
            foreach (var subDirectory in directory.GetDirectories()) subDirectory.Delete(true);
        }

        /// <summary>
        /// Works depth first, creating each subfolder before copying into it; CopyTo does not
        /// overwrite, so a file that already exists in the target throws.
        /// </summary>
        public static void CopyFilesRecursively(DirectoryInfo source, DirectoryInfo target)
        {
            foreach (var directory in source.GetDirectories())
                CopyFilesRecursively(directory, target.CreateSubdirectory(directory.Name));
            foreach (var file in source.GetFiles())
                file.CopyTo(Path.Combine(target.FullName, file.Name));
        }

        public static void RemoveFileIfExists(string path)
        {
            if (File.Exists(path)) File.Delete(path);
        }
    }
}
