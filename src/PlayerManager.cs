/*
 * Lazy singleton that parses the character JSON into a fixed array of PlayerData, one per slot up
 * to CHAR_COUNT. A parse error or a null result calls ExitOnError. If the chars array is shorter
 * than CHAR_COUNT, the remaining slots stay null and lookups return null.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class PlayerManager {

	private PlayerData[] data = new PlayerData[GameConfig.CHAR_COUNT];
	public int[] gemIDs = new int[GameConfig.CHAR_COUNT];

	private static PlayerManager _Instance = null;
	/// <summary>
	/// Indexed by level: levels 0 and 1 add nothing and level 5 adds 20, so the level must be 0 to
	/// 5.
	/// </summary>
	private static int[] addedSpeed = {0, 0, 5, 10, 15, 20};

	public static PlayerManager Instance {
		get {
			if (_Instance == null)
			{
				_Instance = new PlayerManager();
			}
			return _Instance;
		}
	}

	public int GetGemIdByID(int id) {
		return gemIDs[id];
	}

	public int GetPlayerSpeed(int playerID, int level) {
		// For a base speed of 30 at level 3, the result is 30 + 10 = 40.
		return data[playerID].speed + addedSpeed[level];
	}

	public void Load() {
		Util.d("PlayerManager.Load");
		TextAsset asset = Resources.Load(GameConfig.CHAR_JSON_PATH) as TextAsset;
		JSONNode root = null;
		try {
			root = JSON.Parse(Util.dc(asset.text));
		} catch (Exception) {
			GameController.Instance.ExitOnError("PlayerData.Load");
			return;
		}
		if (root == null) {
			GameController.Instance.ExitOnError("PlayerData.Load");
			return;
		}

		JSONNode charsNode = root["chars"];
		for (int i = 0; i < GameConfig.CHAR_COUNT; i++) {
			if (i >= charsNode.Count) {
				break;
			}
			data[i] = new PlayerData();
			data[i].Parse(charsNode[i]);
		}
	}

	public PlayerData GetDataByID(int id) {
		return data[id];
	}
}
