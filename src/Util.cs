using UnityEngine;

public class Util {
	public static void d(string msg) {
		if (GameConfig.PRINT_DEBUG) {
			Debug.Log(msg);
		}
	}

	/// <summary>
	/// Returns the text as given: the tables we ship are plain data.
	/// </summary>
	public static string dc(string text) {
		return text;
	}
}
