using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WPFHelpers.CustomEventArgs;

namespace WPFHelpers.Json
{
    /// <summary>
    /// Watches one top-level property of a JSON file (the studio watches "Language" in
    /// appsettings.json) and raises JsonPropertyChanged, on the watcher's thread, each time the file
    /// is written with another value of it. The value is read as text (a string as it is, any other
    /// token as its JSON). A file that is missing, being written or not valid JSON, or that lacks
    /// the property, changes nothing: the last value read stays.
    /// </summary>
    public class JsonPropertyMonitor
    {
        private readonly string path;
        private readonly string propertyName;
        private readonly object sync = new object();
        private readonly FileSystemWatcher watcher;
        private string currentValue;

        public event EventHandler<ValueChangedEventArgs<string>> JsonPropertyChanged;

        public JsonPropertyMonitor(string path, string propertyName)
        {
            this.path = Path.GetFullPath(path);
            this.propertyName = propertyName;

            string value;
            if (TryReadValue(out value))
                currentValue = value;

            string directory = Path.GetDirectoryName(this.path);
            if (Directory.Exists(directory))
            {
                watcher = new FileSystemWatcher(directory, Path.GetFileName(this.path));
                watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size;
                watcher.Changed += OnFileChanged;
                watcher.Created += OnFileChanged;
                watcher.Renamed += OnFileChanged;
                watcher.EnableRaisingEvents = true;
            }
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            ValueChangedEventArgs<string> args = null;
            lock (sync)
            {
                string value;
                if (TryReadValue(out value) && value != currentValue)
                {
                    args = new ValueChangedEventArgs<string>(currentValue, value);
                    currentValue = value;
                }
            }
            if (args != null)
                JsonPropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Reads the property; a file still held by its writer is tried again a few times.
        /// </summary>
        private bool TryReadValue(out string value)
        {
            value = null;
            for (int attempt = 0; attempt < 5; attempt++)
            {
                try
                {
                    if (!File.Exists(path))
                        return false;
                    string text;
                    using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (var reader = new StreamReader(stream))
                    {
                        text = reader.ReadToEnd();
                    }
                    JObject json = JObject.Parse(text);
                    JToken token = json.GetValue(propertyName, StringComparison.OrdinalIgnoreCase);
                    if (token == null)
                        return false;
                    value = token.Type == JTokenType.String || token.Type == JTokenType.Null
                        ? ((JValue)token).Value?.ToString()
                        : token.ToString(Formatting.None);
                    return true;
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
                catch (UnauthorizedAccessException)
                {
                    Thread.Sleep(100);
                }
                catch (JsonException)
                {
                    return false;
                }
            }
            return false;
        }
    }
}
