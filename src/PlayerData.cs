/*
 * Holds one character's stats as parsed from its JSON node: speed, size, cash, animation ids and
 * per-level arrays of MAX_LEVEL entries. Parse also writes the gem animation id into
 * PlayerManager.gemIDs, so the id must be below CHAR_COUNT. The level arrays use two index bases.
 * Levelup gems are read zero-based and give 0 when out of range. Cooltime and skill value are read
 * one-based and give -1 when out of range. GetSkillSprite maps a skill constant to a sprite name
 * and returns null for unknown ids.
 */
using SimpleJSON;

public class PlayerData {
	public const int SKILL_STOP = 1;
	public const int SKILL_SHIELD = 2;
	public const int SKILL_HINT = 3;
	public const int SKILL_SPEED = 4;
	public const int SKILL_TELEPORT = 5;
	public const int SKILL_REBIRTH = 6;
	public const int SKILL_GEM = 7;
	public const int SKILL_FLY = 8;

	private int id;
	private int skillId;
	private bool isEnabled;
	private int[] levelupGems = new int[GameConfig.MAX_LEVEL];
	private int[] coolTimes = new int[GameConfig.MAX_LEVEL];
	private int[] skillValues = new int[GameConfig.MAX_LEVEL];

	public int animId;
	public int gemId;
	public int cash;
	public int speed;
	public float width;
	public float height;


	public static string GetSkillSprite(int skillID) {
		string spriteName = null;
		switch (skillID) {
		case SKILL_STOP:
			spriteName = "ui_skill_stop";
			break;
		case SKILL_SHIELD:
			spriteName = "ui_skill_shield";
			break;
		case SKILL_HINT:
			spriteName = "ui_skill_see";
			break;
		case SKILL_SPEED:
			spriteName = "ui_skill_speed";
			break;
		case SKILL_TELEPORT:
			spriteName = "ui_skill_acrobatic";
			break;
		case SKILL_REBIRTH:
			spriteName = "ui_skill_revival";
			break;
		case SKILL_FLY:
			spriteName = "ui_skill_supergirl";
			break;
		case SKILL_GEM:
			spriteName = "ui_skill_lucky";
			break;
		}
		return spriteName;
	}

	public void Parse(JSONNode node) {
		id = node["id"].AsInt;
		for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
		{
			// The arrays are read by position, so the JSON arrays need at least MAX_LEVEL entries.
			levelupGems[i] = node["levelup_gem"][i].AsInt;
			coolTimes[i] = node["cooltime"][i].AsInt;
			skillValues[i] = node["skill_value"][i].AsInt;
		}
		speed = node["speed"].AsInt;
		skillId = node["skill_id"].AsInt;
		animId = node["anim_id"].AsInt;
		gemId = node["gem_anim_id"].AsInt;
		width = node["width"].AsFloat;
		height = node["height"].AsFloat;
		cash = node["cash"].AsInt;
		PlayerManager.Instance.gemIDs[id] = gemId;
	}

	public int GetID()
	{
		return id;
	}

	public string GetName()
	{
		return Lang.Instance.Get("player" + id);
	}

	public int GetLevelupGems(int level)
	{
		// All three arrays have MAX_LEVEL entries, so checking coolTimes.Length also bounds
		// levelupGems.
		if (level >= 0 && level < coolTimes.Length) {
			return levelupGems[level];
		}
		return 0;
	}

	public int GetCooltime(int level) {
		// Level 1 reads index 0. Level 0 and levels above MAX_LEVEL return -1.
		if (level >= 1 && level <= coolTimes.Length) {
			return coolTimes[level-1];
		}
		return -1;
	}

	public int GetSkillID() {
		return skillId;
	}

	public int GetSkillValue(int level) {
		if (level >= 1 && level <= coolTimes.Length) {
			return skillValues[level-1];
		}
		return -1;
	}

	public string GetSkillDetail(int level) {
		return string.Format(Lang.Instance.Get("skill" + skillId));
	}

	public bool IsEnabled()
	{
		return isEnabled;
	}

	public int GetCash() {
		return cash;
	}
}
