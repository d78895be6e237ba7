/*
 * Looks up strings from the Strings text resource, a JSON map from language to key to text, parsed
 * on first use. The setting's language is tried first, then "tw", then the key itself is returned.
 * timer formats seconds as hh:mm:ss.
 */
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace TextLocalization
{
	// The game's strings (Resources/Strings), by language; "tw" is the default
	public static class Language
	{
		static Dictionary<string, Dictionary<string, string>> table;

		public static string text(string key)
		{
			if (table == null)
				table = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(Resources.Load<TextAsset>("Strings").text);
			string s;
			Dictionary<string, string> lang;
			if (table.TryGetValue(SystemSettings.SettingData.instance.language, out lang) && lang.TryGetValue(key, out s))
				return s;
			return table["tw"].TryGetValue(key, out s) ? s : key;
		}

		// {key, args...}: the key's string formatted with the (localised) args
		public static string text(string[] keyArgs)
		{
			object[] args = new object[keyArgs.Length - 1];
			for (int i = 1; i < keyArgs.Length; i++)
				args[i - 1] = text(keyArgs[i]);
			return string.Format(text(keyArgs[0]), args);
		}

		public static string timer(int seconds)
		{
			// E.g. 3725 gives 01:02:05; hours do not wrap at 24.
			return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
		}
	}
}
