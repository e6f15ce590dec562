/// <summary>
/// The order of Option's keys.
/// </summary>
public enum OptionData {
	SOUND,
	VIBRATION,
	LANG,
	LAST_PLAYER
}
