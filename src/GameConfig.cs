/*
 * Holds game-wide settings as static fields and constants in one class: feature switches, ad
 * pacing, achievement and leaderboard IDs, store product IDs, counts, and resource and preference
 * names.
 */
using UnityEngine;

public class GameConfig {
	/// <summary>
	/// These switches are static fields rather than constants, so other code can change them while
	/// the game runs.
	/// </summary>
	public static bool useGA = true;
	
	public static bool USE_FLURRY = true;

	public static bool TEMP_TEST = false;

	public static bool PRINT_DEBUG = true;
	
	public static bool SHOW_ADS = true;
	
	public static int ADS_SHOW_INTERVAL = 1;
	
    public const int MIN_PLAY_COUNT_FOR_ADS = 5;
    
    public const string achievement100m = "CgkIsaDA__0OEAIQAg";
	public const string achievement200m = "CgkIsaDA__0OEAIQDw";
	public const string achievement300m = "CgkIsaDA__0OEAIQEA";
	public const string achievement400m = "CgkIsaDA__0OEAIQEQ";
	public const string achievement500m = "CgkIsaDA__0OEAIQAw";
	public const string achievement600m = "CgkIsaDA__0OEAIQEg";
	public const string achievement700m = "CgkIsaDA__0OEAIQBA";
	public const string achievement1000m = "CgkIsaDA__0OEAIQGw";
	public const string achievementUnlockAll = "CgkIsaDA__0OEAIQBQ";
	public const string achievementMaxLevel = "CgkIsaDA__0OEAIQBg";

	/// <summary>
	/// Eight entries, one per character as CHAR_COUNT counts. Index 0 is null, so that character
	/// has no unlock achievement ID.
	/// </summary>
	public static string[] achievementUnlocks = {
		null,
		"CgkIsaDA__0OEAIQFA",
		"CgkIsaDA__0OEAIQFQ",
		"CgkIsaDA__0OEAIQFg",
		"CgkIsaDA__0OEAIQFw",
		"CgkIsaDA__0OEAIQGA",
		"CgkIsaDA__0OEAIQGQ",
		"CgkIsaDA__0OEAIQGg"
	};			

	
	public const string leaderboardMaxDistance = "CgkIsaDA__0OEAIQAQ";

	/// <summary>
	/// Eight IDs, matching CHAR_COUNT, one per character index.
	/// </summary>
	public static string[] leaderboardMaxHeros = {
		"CgkIsaDA__0OEAIQBw",
		"CgkIsaDA__0OEAIQCA",
		"CgkIsaDA__0OEAIQCQ",
		"CgkIsaDA__0OEAIQCg",
		"CgkIsaDA__0OEAIQCw",
		"CgkIsaDA__0OEAIQDA",
		"CgkIsaDA__0OEAIQDQ",
		"CgkIsaDA__0OEAIQDg"	
	};
	
			
	public const string ADS_UNIT_ID1 = "ca-app-pub-0000000000000000/0000000000";
	public const string FLURRY_KEY = "YOUR_FLURRY_API_KEY";
	
	public const string TAPSPACE = "market://details?id=com.example.game.tapspace";
	
	
	public const string IAB_PUBLIC_KEY = "YOUR_IAB_PUBLIC_KEY";
	
	/// <summary>
	/// Fill {0} with string.Format. For example, index 3 gives "item_char_3". SKU_HERO_PREFIX holds
	/// the same text that comes before {0}.
	/// </summary>
	public const string SKU_HERO_FORMAT = "item_char_{0}";
	public const string SKU_HERO_PREFIX = "item_char_";

	public const string SKU_NO_ADS = "item_no_ads";
	
	public const string IMG = "http://game-site.example";


	public const int CHAR_COUNT = 8;
	
	public const int MAX_LEVEL = 5;
	
	public const string PREF_OPTION = "OPTION";
	public const string PREF_USER = "background_image1";
	
	public const string CHAR_JSON_PATH = "char";
	
	public const string MAP_PATH = "map";
	
	public const string GEM_PATH = "gem";
}
