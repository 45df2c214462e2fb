/*
 * Does MelonLoader's and the game's part for the mod: finds the mod through its MelonInfo
 * attribute, creates it and initialises it, then runs frames driven by commands on standard input,
 * one a line (key, click, type, wait, scene, pref, show). Ends at the end of input or when the game
 * quits, and saves the preferences on the way out.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using MelonLoader;
using UnityEngine;
using UnityEngine.SceneManagement;

var assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "ModMenu.dll"));
var info = assembly.GetCustomAttribute<MelonInfoAttribute>();
var mod = (MelonMod)Activator.CreateInstance(info.SystemType);
mod.LoggerInstance = new MelonLogger.Instance(info.Name);
mod.OnInitializeMelon();

var inv = CultureInfo.InvariantCulture;
string line;
while (!Application.isQuitting && (line = Console.ReadLine()) != null)
{
    var words = line.Trim().Split(' ', 2);
    string arg = words.Length > 1 ? words[1] : "";
    try
    {
        switch (words[0])
        {
            case "key":
                Input.pressed = Enum.Parse<KeyCode>(arg, true);
                Frame(new Event { type = EventType.KeyDown, keyCode = Input.pressed });
                break;
            case "click":
                var xy = arg.Split(' ').Select(s => float.Parse(s, inv)).ToArray();
                Frame(new Event { type = EventType.MouseDown, mousePosition = new Vector2(xy[0], xy[1]) });
                break;
            case "type":
                Frame(arg.Select(c => new Event { type = EventType.KeyDown, character = c }).ToArray());
                break;
            case "wait":
                for (int n = (int)Math.Round(double.Parse(arg, inv) * 30); n > 0 && !Application.isQuitting; n--) Frame();
                break;
            case "scene":
                SceneManager.LoadScene(arg);
                Frame();
                break;
            case "pref":
                var p = arg.Split(' ', 3);
                var cat = MelonPreferences.CreateCategory(p[0], p[0]);
                if (bool.TryParse(p[2], out bool b)) cat.CreateEntry(p[1], b);
                else if (int.TryParse(p[2], NumberStyles.Integer, inv, out int i)) cat.CreateEntry(p[1], i);
                else if (float.TryParse(p[2], NumberStyles.Float, inv, out float f)) cat.CreateEntry(p[1], f);
                else cat.CreateEntry(p[1], p[2]);
                Frame();
                break;
            case "show":
                GUI.Drawn.ForEach(Console.WriteLine);
                break;
            default:
                Console.WriteLine("? unknown command: " + line);
                break;
        }
    }
    catch (Exception ex) { Console.WriteLine("? " + ex.Message); }
}
MelonPreferences.Save();

// One frame at 30 per second of game time: Update, a GUI pass for each input event, then a repaint.
void Frame(params Event[] events)
{
    Time.frameCount++;
    Time.realtimeSinceStartup += 1f / 30f;
    mod.OnUpdate();
    foreach (var e in events) GUI.Pass(e, mod.OnGUI);
    GUI.Pass(new Event { type = EventType.Repaint }, mod.OnGUI);
    Input.pressed = KeyCode.None;
}
