using System.Collections.Generic;
using UnityEngine;

public class Lang {

	/// <summary>
	/// Key to texts, English at 0 and Korean at 1, as Option's LANG value picks them.
	/// </summary>
	private Dictionary<string, string[]> texts = new Dictionary<string, string[]>();

	private static Lang _Instance = null;
	public static Lang Instance {
		get {
			if (_Instance == null)
			{
				_Instance = new Lang();
			}
			return _Instance;
		}
	}

	public void Load() {
		TextAsset asset = Resources.Load("lang") as TextAsset;
		string[,] data = CsvParser.SplitCsvGrid(Util.dc(asset.text));
		for (int r = 1; r < data.GetUpperBound(1) - 1; r++) {
			texts[data[0, r]] = new string[] {data[1, r], data[2, r]};
		}
	}

	public string Get(string key) {
		return texts[key][Option.Instance.Get(OptionData.LANG)];
	}

	/// <summary>
	/// The sprite name for the language: the name itself in English, with "_ko" added in Korean.
	/// </summary>
	public string GetResource(string name) {
		if (Option.Instance.Get(OptionData.LANG) == 1) {
			return name + "_ko";
		}
		return name;
	}
}
