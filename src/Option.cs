/*
 * Keeps the settings as one JSON object stored as a string under a single PlayerPrefs key. Load
 * must run before Get or Set, since both index into root. Get and Set turn an OptionData value
 * into a key by its position in keys, so the enum order must match that array. Save writes nothing
 * until Load has created root.
 */
using UnityEngine;
using SimpleJSON;

public class Option {

	JSONNode root;

	private static Option _Instance = null;
	private static string[] keys = {"sound", "vibration", "lang", "last_player"};

	public static Option Instance {
		get {
			if (_Instance == null)
			{
				_Instance = new Option();
			}
			return _Instance;
		}
	}

	public void Save() {
		if (root != null) {
			Util.d("Option SAVE: " + root.ToString());
			PlayerPrefs.SetString(GameConfig.PREF_OPTION, root.ToString());
		}
	}

	public int Get(OptionData opt) {
		string key = keys[(int)opt];
		return root[key].AsInt;
	}

	public void Set(OptionData opt, int val) {
		string key = keys[(int)opt];
		root[key].AsInt = val;
	}

	public void Load() {
		string optionData = PlayerPrefs.GetString(GameConfig.PREF_OPTION);
		Util.d("Option LOAD: " + optionData);
		// On a first run with nothing stored, the defaults are sound 1, vibration 0, language 1
		// for Korean systems and 0 otherwise, and last player 0.
		if (optionData.Length == 0) {
			optionData = "{}";
			root = JSON.Parse(optionData);
			Set(OptionData.SOUND, 1);
			Set(OptionData.VIBRATION, 0);
			if (Application.systemLanguage == SystemLanguage.Korean) {
				Set(OptionData.LANG, 1);
			} else {
				Set(OptionData.LANG, 0);
			}
			Set(OptionData.LAST_PLAYER, 0);
		} else {
			root = JSON.Parse(optionData);
		}
	}
}
