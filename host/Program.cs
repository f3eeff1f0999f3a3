// The start: loads the start scene and runs the frame loop on commands read one a line from
// standard input, printing what the GUI shows when it changes, each scene loaded and the engine's log.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	const float Frame = 0.02f;
	static string shown = "";

	public static void Main()
	{
		PlayerPrefs.path = Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.txt");
		Engine.log = s => Console.WriteLine("log: " + string.Join("\n     ", s.Split('\n').Take(3)).TrimEnd());
		// The display offers a few common modes.
		Screen.resolutions = new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 }, new Resolution { width = 1280, height = 960 } };
		Scenes.RegisterAll(name => Console.WriteLine("scene: " + name));
		Application.LoadLevel("StartMenu");
		Step(1);
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
		{
			var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0 || a[0].StartsWith("#")) continue;
			try { if (!Run(a[0], a.Skip(1).ToArray(), line.Trim().Substring(a[0].Length).Trim())) break; }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("? " + line); }
		}
		if (!Engine.quit) Application.Quit();
	}

	static bool Run(string cmd, string[] a, string rest)
	{
		switch (cmd)
		{
			case "press": GUI.Press(rest); Step(2); break;
			case "hold":
				string name = string.Join(" ", a.Take(a.Length - 1));
				Set(name, true);
				Step(Frames(F(a[a.Length - 1])));
				Set(name, false);
				Step(1);
				break;
			case "key": Set(rest, true); Step(1); Set(rest, false); Step(1); break;
			case "mouse": Input.SetMousePosition(new Vector3(F(a[0]), F(a[1]), 0)); Step(1); break;
			case "click":
				Input.SetMousePosition(new Vector3(F(a[0]), F(a[1]), 0));
				Input.SetMouseButton(0, true); Step(1);
				Input.SetMouseButton(0, false); Step(1);
				break;
			case "touch":
				var p = new Vector2(F(a[0]), F(a[1]));
				Input.SetTouches(new Touch(0, p, TouchPhase.Began)); Step(1);
				Input.SetTouches(new Touch(0, p, TouchPhase.Ended)); Step(1);
				Input.SetTouches(); Step(1);
				break;
			case "slider": GUI.SetValue(int.Parse(a[0]), F(a[1])); Step(2); break;
			case "wait": Step(Frames(F(a[0]))); break;
			case "screen": foreach (var r in GUI.drawn) Console.WriteLine("  " + r); break;
			case "quit": Application.Quit(); return false;
			default: Console.WriteLine("? " + cmd + " (press <text>, hold <key|Button|Axis=v> <s>, key <name>, mouse|click|touch <x> <y>, slider <n> <v>, wait <s>, screen, quit)"); break;
		}
		return !Engine.quit;
	}

	// "Horizontal=1" is an axis; a lowercase name ("w", "escape", "left shift") or a KeyCode name is a
	// key; any other name ("Fire1", "Jump", "Cancel") is a button.
	static void Set(string name, bool down)
	{
		int eq = name.IndexOf('=');
		if (eq > 0) Input.SetAxis(name.Substring(0, eq), down ? F(name.Substring(eq + 1)) : 0);
		else if (char.IsLower(name[0])) Input.SetKey(name, down);
		else if (Enum.TryParse(name, out KeyCode k)) Input.SetKey(k, down);
		else Input.SetButton(name, down);
	}

	// A label as its text, a button as [text], a toggle or toolbar item as [x text] when on, a slider as <value>.
	static string Show(GUIRecord r) => r.kind.Contains("Slider") ? "<" + r.value.ToString("0.##", CultureInfo.InvariantCulture) + ">"
		: r.kind.Contains("Button") ? "[" + r.text + "]" : r.kind == "Toggle" || r.kind == "Toolbar" ? (r.value > 0 ? "[x " : "[ ") + r.text + "]" : r.text;

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
	static int Frames(float seconds) => Math.Max(1, (int)Math.Round(seconds / Frame));

	// Steps frame by frame, printing the GUI's texts whenever they change.
	static void Step(int frames)
	{
		for (int i = 0; i < frames && !Engine.quit; i++)
		{
			try { Engine.Step(); }
			catch (Exception e) { Console.WriteLine("error: " + e); }
			string now = string.Join(" | ", GUI.drawn.Where(r => r.text != "" || r.kind.Contains("Slider")).Select(Show));
			if (now != shown) Console.WriteLine("gui: " + (now == "" ? "(nothing)" : now));
			shown = now;
		}
	}
}
