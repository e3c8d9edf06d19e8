// Stands in for the Unity engine's PlayerPrefs: kept in a plain text file, a line a key
// ("key<TAB>value"), named by the environment variable PLAYERPREFS_FILE (default PlayerPrefs.txt
// in the working folder), read at first use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;

		private static string path {
			get { return Environment.GetEnvironmentVariable ("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt"; }
		}

		private static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string> ();
					if (File.Exists (path)) {
						foreach (string line in File.ReadAllLines (path)) {
							int tab = line.IndexOf ('\t');
							if (tab > 0)
								values [line.Substring (0, tab)] = line.Substring (tab + 1);
						}
					}
				}
				return values;
			}
		}

		public static int GetInt (string key)
		{
			int value;
			return int.TryParse (GetString (key), out value) ? value : 0;
		}

		public static void SetInt (string key, int value)
		{
			SetString (key, value.ToString ());
		}

		public static string GetString (string key)
		{
			string value;
			return Values.TryGetValue (key, out value) ? value : "";
		}

		public static void SetString (string key, string value)
		{
			Values [key] = value;
		}

		public static bool HasKey (string key)
		{
			return Values.ContainsKey (key);
		}

		public static void DeleteKey (string key)
		{
			Values.Remove (key);
		}

		public static void DeleteAll ()
		{
			Values.Clear ();
		}

		public static void Save ()
		{
			File.WriteAllLines (path, Values.Select (pair => pair.Key + "\t" + pair.Value));
		}

		internal static void Unload ()
		{
			values = null;
		}
	}
}
