/*
 * Stand-in for MelonLoader, not MelonLoader itself: only what src/ calls. Preferences are saved to
 * UserData/MelonPreferences.cfg under the working folder and read back when an entry is created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MelonLoader
{
    public abstract class MelonMod
    {
        public MelonLogger.Instance LoggerInstance { get; set; }
        public virtual void OnInitializeMelon() { }
        public virtual void OnUpdate() { }
        public virtual void OnGUI() { }
    }

    public static class MelonLogger
    {
        public class Instance
        {
            private readonly string _name;
            public Instance(string name) { _name = name; }
            /// <summary>
            /// Writes only the bracketed name and the text to the console, where MelonLoader also
            /// adds a timestamp and writes to its log file.
            /// </summary>
            public void Msg(string text) => Console.WriteLine("[" + _name + "] " + text);
            public void Warning(string text) => Console.WriteLine("[" + _name + "] [Warning] " + text);
            public void Error(string text) => Console.WriteLine("[" + _name + "] [Error] " + text);
        }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class MelonInfoAttribute : Attribute
    {
        public readonly Type SystemType;
        public readonly string Name, Version, Author;
        public MelonInfoAttribute(Type type, string name, string version, string author)
        {
            SystemType = type; Name = name; Version = version; Author = author;
        }
    }

    public static class MelonPreferences
    {
        public static readonly List<MelonPreferences_Category> Categories = new List<MelonPreferences_Category>();
        private static Dictionary<string, string> _saved;

        internal static string FilePath => Path.Combine(Directory.GetCurrentDirectory(), "UserData", "MelonPreferences.cfg");

        public static MelonPreferences_Category CreateCategory(string identifier, string display_name = null)
        {
            var cat = Categories.FirstOrDefault(c => c.Identifier == identifier);
            if (cat == null) Categories.Add(cat = new MelonPreferences_Category(identifier, display_name ?? identifier));
            return cat;
        }

        /// <summary>The saved text of each "Category.Entry", read from the file once.</summary>
        internal static Dictionary<string, string> Saved => _saved ??= Load();

        private static Dictionary<string, string> Load()
        {
            var saved = new Dictionary<string, string>();
            string cat = "";
            if (File.Exists(FilePath))
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    if (line.StartsWith("[") && line.EndsWith("]")) cat = line.Substring(1, line.Length - 2);
                    else if (line.Contains(" = "))
                    {
                        int i = line.IndexOf(" = ", StringComparison.Ordinal);
                        saved[cat + "." + line.Substring(0, i)] = line.Substring(i + 3);
                    }
                }
            return saved;
        }

        /// <summary>
        /// Writes plain identifier = value lines under [category] headers, unquoted and unescaped,
        /// where MelonLoader writes the file as TOML.
        /// </summary>
        public static void Save()
        {
            var lines = new List<string>();
            foreach (var cat in Categories)
            {
                lines.Add("[" + cat.Identifier + "]");
                foreach (var e in cat.Entries)
                {
                    string text = Convert.ToString(e.BoxedValue, CultureInfo.InvariantCulture);
                    lines.Add(e.Identifier + " = " + text);
                    Saved[cat.Identifier + "." + e.Identifier] = text;
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, lines);
        }
    }

    public class MelonPreferences_Category
    {
        public string Identifier { get; }
        public string DisplayName { get; }
        public List<MelonPreferences_Entry> Entries { get; } = new List<MelonPreferences_Entry>();

        internal MelonPreferences_Category(string identifier, string displayName)
        {
            Identifier = identifier; DisplayName = displayName;
        }

        public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T default_value, string display_name = null, string description = null)
        {
            if (Entries.FirstOrDefault(e => e.Identifier == identifier) is MelonPreferences_Entry<T> old) return old;
            var entry = new MelonPreferences_Entry<T>
            {
                Identifier = identifier, DisplayName = display_name ?? identifier, Description = description,
                DefaultValue = default_value, Value = default_value
            };
            if (MelonPreferences.Saved.TryGetValue(Identifier + "." + identifier, out var saved))
                try
                {
                    entry.Value = typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), saved)
                        : (T)Convert.ChangeType(saved, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception) { }   // an unreadable saved value leaves the default
            Entries.Add(entry);
            return entry;
        }
    }

    public abstract class MelonPreferences_Entry
    {
        public string Identifier { get; internal set; }
        public string DisplayName { get; internal set; }
        public string Description { get; internal set; }
        public abstract object BoxedValue { get; set; }
        public abstract Type GetReflectedType();
    }

    public class MelonPreferences_Entry<T> : MelonPreferences_Entry
    {
        public T Value { get; set; }
        public T DefaultValue { get; set; }
        public override object BoxedValue { get => Value; set => Value = (T)value; }
        public override Type GetReflectedType() => typeof(T);
    }
}
