using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a first run (no saved prefs) and builds the scene as the start does; a
/// test may first swap in its own map table.
/// </summary>
public abstract class GameTest : IDisposable {
	static readonly string mapFile = Path.Combine(AppContext.BaseDirectory, "Resources", "map.txt");
	static readonly string shippedMap = File.ReadAllText(mapFile);
	protected Scene scene;

	protected GameTest() {
		PlayerPrefs.DeleteAll();
		Host.quit = false;
	}

	public void Dispose() {
		File.WriteAllText(mapFile, shippedMap);
		if (scene != null) {
			UnityEngine.Object.Destroy(scene.root);
		}
	}

	/// <summary>
	/// A map table of one row: percentages of half holes, holes and bottom holes, floor heights up
	/// to maxHeight grids, rocks resting upStop seconds and coming down at 6 units a second.
	/// </summary>
	protected static void UseMap(int half, int hole, int bottom, int maxHeight = 1, float upStop = 1, int gemPattern = 0) {
		File.WriteAllText(mapFile, "header\n" + string.Format(System.Globalization.CultureInfo.InvariantCulture,
			"0,6,{0},0.2,1,{1},0,{2},{3},{4},{5},0\n", upStop, half, hole, bottom, gemPattern, maxHeight));
	}

	/// <summary>
	/// The user's saved data (JSON) and the chosen hero, as an earlier run would have left them.
	/// </summary>
	protected static void SaveUser(string userJson, int player = 0) {
		PlayerPrefs.SetString(GameConfig.PREF_USER, userJson);
		PlayerPrefs.SetString(GameConfig.PREF_OPTION, "{\"sound\":1,\"vibration\":0,\"lang\":0,\"last_player\":" + player + "}");
	}

	protected Scene Start() {
		if (scene != null) {
			UnityEngine.Object.Destroy(scene.root);
		}
		scene = new Scene();
		return scene;
	}

	/// <summary>
	/// Plays and waits until the hero stands on the floor.
	/// </summary>
	protected void Play() {
		Start();
		scene.Run("play");
		scene.Run("wait 40");
	}

	protected Vector3 HeroPos { get { return scene.hero.transform.position; } }

	protected string HeroClip { get { return scene.hero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name; } }

	/// <summary>
	/// Runs frames until the condition holds; false when it does not within the limit.
	/// </summary>
	protected bool WaitFor(Func<bool> condition, int frames = 400) {
		for (int i = 0; i < frames; i++) {
			if (condition()) { return true; }
			scene.Frames(1);
		}
		return condition();
	}
}
