using UnityEngine;
using SimpleJSON;

/// <summary>
/// Kept as JSON in PlayerPrefs: "level{id}" for each hero (0 = locked), "gem{gemId}" for the gems
/// owned, and "max_distance".
/// </summary>
public class User {

	JSONNode root;

	private static User _Instance = null;
	public static User Instance {
		get {
			if (_Instance == null)
			{
				_Instance = new User();
			}
			return _Instance;
		}
	}

	/// <summary>
	/// On a first run only hero 0 is unlocked, at level 1.
	/// </summary>
	public void Load() {
		string userData = PlayerPrefs.GetString(GameConfig.PREF_USER);
		if (userData.Length == 0) {
			root = JSON.Parse("{}");
			root["level0"].AsInt = 1;
		} else {
			root = JSON.Parse(userData);
		}
	}

	public void Save() {
		PlayerPrefs.SetString(GameConfig.PREF_USER, root.ToString());
	}

	public int GetPlayerLevel(int id) {
		return root["level" + id].AsInt;
	}

	public int GetGem(int gemId) {
		return root["gem" + gemId].AsInt;
	}

	public void AddGem(int gemId, int count) {
		root["gem" + gemId].AsInt = GetGem(gemId) + count;
	}

	public int GetMaxDistance() {
		return root["max_distance"].AsInt;
	}

	public void UpdateMaxDistance(int distance) {
		if (distance > GetMaxDistance()) {
			root["max_distance"].AsInt = distance;
		}
	}

	/// <summary>
	/// Below MAX_LEVEL and with enough gems of the hero's own gem for the next level; level 0 reads
	/// the unlock price.
	/// </summary>
	public bool IsUpgradable(int id) {
		int level = GetPlayerLevel(id);
		int gems = GetGem(PlayerManager.Instance.GetGemIdByID(id));
		return level < GameConfig.MAX_LEVEL && gems >= PlayerManager.Instance.GetDataByID(id).GetLevelupGems(level);
	}

	/// <summary>
	/// Pays the gems and raises the level by one, unlocking a locked hero; false when not upgradable.
	/// </summary>
	public bool LevelUp(int id) {
		if (!IsUpgradable(id)) {
			return false;
		}
		int level = GetPlayerLevel(id);
		AddGem(PlayerManager.Instance.GetGemIdByID(id), -PlayerManager.Instance.GetDataByID(id).GetLevelupGems(level));
		root["level" + id].AsInt = level + 1;
		return true;
	}
}
