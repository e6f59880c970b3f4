// Stand-in for the Unity engine: PlayerPrefs, saved settings kept in memory and in a text file
// (env PLAYERPREFS_PATH, else playerprefs.txt in the working folder): read at first use, written on Save() and at exit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string path;
		static bool hooked;

		static Dictionary<string, object> Values {
			get {
				if (values == null)
					Reload();
				return values;
			}
		}

		// stand-in only: forget what is in memory and read the file again (for tests)
		public static void Reload() {
			path = Path.GetFullPath(Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is string p && p != "" ? p : "playerprefs.txt");
			values = new Dictionary<string, object>();
			if (!hooked) {
				hooked = true;
				AppDomain.CurrentDomain.ProcessExit += (sender, e) => Save();
			}
			if (!File.Exists(path))
				return;
			// Each line holds type, key and value, separated by tabs with backslash escapes; a
			// line without exactly three parts is skipped, an unknown type reads as a string, and
			// a malformed number throws.
			foreach (string line in File.ReadAllLines(path)) {
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Unescape(parts[1]), text = Unescape(parts[2]);
				if (parts[0] == "int")
					values[key] = int.Parse(text, CultureInfo.InvariantCulture);
				else if (parts[0] == "float")
					values[key] = float.Parse(text, CultureInfo.InvariantCulture);
				else
					values[key] = text;
			}
		}

		public static void Save() {
			if (values == null)
				return;
			var text = new StringBuilder();
			foreach (var pair in values) {
				string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(path, text.ToString());
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s) {
			var result = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) {
					char n = s[++i];
					c = n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n;
				}
				result.Append(c);
			}
			return result.ToString();
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue) {
			object v;
			return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value; }

		public static float GetFloat(string key, float defaultValue) {
			object v;
			return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
		}

		public static void SetFloat(string key, float value) { Values[key] = value; }

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue) {
			object v;
			return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
		}

		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
	}
}
