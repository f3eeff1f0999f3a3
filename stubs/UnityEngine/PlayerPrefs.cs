// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a text file at PlayerPrefs.path. Not the real engine.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, which keeps preferences in platform storage such as the registry, this stub
	/// holds them in a dictionary that is read from a tab-separated text file on first use and
	/// written back by Save; Drop discards the dictionary, so the next access reads the file again.
	/// </summary>
	public sealed class PlayerPrefs
	{
		/// <summary>The file the preferences live in (one "key TAB type TAB value" a line); read on first use, written by Save and on quit.</summary>
		public static string path = "playerprefs.txt";
		static Dictionary<string, object> prefs;

		internal static void Drop() { prefs = null; }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(path))
					foreach (var line in File.ReadAllLines(path))
					{
						var p = line.Split('\t');
						if (p.Length != 3) continue;
						var key = Unescape(p[0]);
						if (p[1] == "i" && int.TryParse(p[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) prefs[key] = i;
						else if (p[1] == "f" && float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) prefs[key] = f;
						else if (p[1] == "s") prefs[key] = Unescape(p[2]);
					}
				return prefs;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var b = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetFloat(string key, float value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue) { return Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		public static void Save()
		{
			var lines = new List<string>();
			foreach (var kv in Prefs)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string val = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : kv.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : Escape((string)kv.Value);
				lines.Add(Escape(kv.Key) + "\t" + type + "\t" + val);
			}
			var dir = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllLines(path, lines);
		}
	}
}
