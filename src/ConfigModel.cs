/*
 * Reads every MelonPreferences category and its entries into the model the menu edits. Each entry
 * keeps a pending value beside its stored one; typed text is parsed by the entry's type and flagged
 * when it does not parse, so it is never stored. Save puts every pending value into its entry and
 * writes the preferences; Discard drops every pending value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MelonLoader;

namespace MimesisModMenu
{
    internal static class ConfigModel
    {
        internal sealed class Item
        {
            internal readonly MelonPreferences_Entry Entry;
            internal object Pending;
            /// <summary>The text being typed into the entry's field; null shows Pending.</summary>
            internal string Text;
            internal bool Invalid;

            internal Item(MelonPreferences_Entry entry) { Entry = entry; Pending = entry.BoxedValue; }

            internal Type Type => Entry.GetReflectedType();
            internal bool Edited => !Equals(Pending, Entry.BoxedValue);
            /// <summary>Other types are shown read only.</summary>
            internal bool Editable => Type == typeof(bool) || Type == typeof(int) || Type == typeof(float)
                || Type == typeof(double) || Type == typeof(string) || Type.IsEnum;
        }

        internal sealed class Category
        {
            internal readonly MelonPreferences_Category Source;
            internal readonly List<Item> Items;

            internal Category(MelonPreferences_Category source, List<Item> items) { Source = source; Items = items; }

            internal int EditedCount => Items.Count(i => i.Edited);
        }

        internal static readonly List<Category> Categories = new List<Category>();
        internal static int EntryCount => Categories.Sum(c => c.Items.Count);
        internal static int EditedCount => Categories.Sum(c => c.EditedCount);

        /// <summary>Reads the categories as they stand now; entries with unsaved edits keep them.</summary>
        internal static void Refresh()
        {
            var edited = Categories.SelectMany(c => c.Items).Where(i => i.Edited).ToDictionary(i => i.Entry);
            Categories.Clear();
            foreach (var cat in MelonPreferences.Categories)
                Categories.Add(new Category(cat, cat.Entries.Select(e => edited.TryGetValue(e, out var i) ? i : new Item(e)).ToList()));
        }

        internal static string Format(Item item) => item.Text ?? Convert.ToString(item.Pending, CultureInfo.InvariantCulture);

        internal static void Set(Item item, object value)
        {
            item.Pending = value;
            item.Text = null;
            item.Invalid = false;
        }

        /// <summary>Keeps the typed text; Pending changes only when the text parses by the entry's type.</summary>
        internal static void SetText(Item item, string text)
        {
            var inv = CultureInfo.InvariantCulture;
            object value = null;
            if (item.Type == typeof(string)) value = text;
            else if (item.Type == typeof(int) && int.TryParse(text, NumberStyles.Integer, inv, out var i)) value = i;
            else if (item.Type == typeof(float) && float.TryParse(text, NumberStyles.Float, inv, out var f)) value = f;
            else if (item.Type == typeof(double) && double.TryParse(text, NumberStyles.Float, inv, out var d)) value = d;
            if (value != null) item.Pending = value;
            item.Text = text;
            item.Invalid = value == null;
        }

        /// <summary>Steps a number by one (0.1 for float and double) or an enum to its next value, in dir's direction.</summary>
        internal static void Step(Item item, int dir)
        {
            if (item.Pending is int i) Set(item, i + dir);
            else if (item.Pending is float f) Set(item, (float)Math.Round(f + dir * 0.1, 4));
            else if (item.Pending is double d) Set(item, Math.Round(d + dir * 0.1, 4));
            else if (item.Type.IsEnum)
            {
                var values = Enum.GetValues(item.Type);
                int k = Array.IndexOf(values, item.Pending) + dir;
                Set(item, values.GetValue((k % values.Length + values.Length) % values.Length));
            }
        }

        internal static void Reset(Item item) =>
            Set(item, item.Entry.GetType().GetProperty("DefaultValue")?.GetValue(item.Entry) ?? item.Pending);

        /// <summary>Stores every pending value and writes the preferences; returns how many changed.</summary>
        internal static int Save()
        {
            int n = 0;
            foreach (var item in Categories.SelectMany(c => c.Items).Where(i => i.Edited))
            {
                item.Entry.BoxedValue = item.Pending;
                n++;
            }
            Discard();
            MelonPreferences.Save();
            return n;
        }

        internal static void Discard()
        {
            foreach (var item in Categories.SelectMany(c => c.Items)) Set(item, item.Entry.BoxedValue);
        }
    }
}
