using System;
using UnityEngine;

namespace SystemSettings
{
	// The player's settings, kept in PlayerPrefs
	public class SettingData
	{
		static SettingData _instance;
		public static SettingData instance { get { return _instance ?? (_instance = new SettingData()); } }

		public event Action onLanguageUpdate;

		// "en", "jp", else the default (Traditional Chinese)
		public string language
		{
			get { return PlayerPrefs.HasKey("language") ? PlayerPrefs.GetString("language") : "tw"; }
		}

		// Game speed 1..5 (see MjSave.SetGameSpeed)
		public int sensitivity
		{
			get { return PlayerPrefs.HasKey("sensitivity") ? PlayerPrefs.GetInt("sensitivity") : 3; }
		}
	}
}
