// Stand-in for Android.Content.ISharedPreferences (Mono.Android): kept, as on a device, in the XML file
// shared_prefs/<name>.xml under the device's data folder (Bravatec.Stubs.Device.DataFolder).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        /// <summary>A null value removes the key, as on Android.</summary>
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    class SharedPreferences : ISharedPreferences
    {
        static readonly object FileLock = new object();
        readonly string path;

        public SharedPreferences(string name)
        {
            path = Path.Combine(Bravatec.Stubs.Device.DataFolder, "shared_prefs", name + ".xml");
        }

        public string GetString(string key, string defValue)
        {
            lock (FileLock)
                return Read().TryGetValue(key, out var value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        Dictionary<string, string> Read()
        {
            // Read from the file on every call, unlike Android, which loads the file once and then
            // answers from memory.
            return File.Exists(path)
                ? XDocument.Load(path).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                : new Dictionary<string, string>();
        }

        class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, string> changes = new Dictionary<string, string>();

            public Editor(SharedPreferences prefs)
            {
                this.prefs = prefs;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes[key] = value;
                return this;
            }

            /// <summary>
            /// Always returns true, and a failed write throws here; Android's commit returns false
            /// when the values could not be written.
            /// </summary>
            public bool Commit()
            {
                lock (FileLock)
                {
                    var map = prefs.Read();
                    foreach (var change in changes)
                        if (change.Value == null) map.Remove(change.Key); else map[change.Key] = change.Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(prefs.path));
                    new XDocument(new XElement("map", map.Select(p => new XElement("string", new XAttribute("name", p.Key), p.Value)))).Save(prefs.path);
                }
                changes.Clear();
                return true;
            }
        }
    }
}
