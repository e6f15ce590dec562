/*
 * Loads two CSV tables from Resources into arrays. Gem rows are read first, because each map row
 * picks its GemData by index from the finished gem array. Any parse or lookup error in either
 * table calls ExitOnError. A gem failure returns before the map table is read. Callers then fetch
 * a map entry through the lazily created singleton with GetData, which maps ids past the end to
 * the last entry.
 */
using System;
using System.Globalization;
using UnityEngine;

public class MapData {
	public int phase;
	public float downVelY;
	public float upStopDuration;
	public float upShakeDuration;
	public float downStopDuration;

	public int holeHalfPercent;
	public int holeLeftPercent;
	public int holeOutPercent;
	public int holeBottomPercent;

	public int gemPattern;
	public int maxHeight;

	public int offsetY;
	public GemData gemData;
}

public class GemData {
	public const int GEM_TURNS = 5;
	public int id;
	public int type;
	public int[] turns = new int[GEM_TURNS];
}

public class MapManager {

	private MapData[] mapData;
	private GemData[] gemData;

	public void Load() {
		Util.d("MapManager.Load");

		TextAsset gemAsset = Resources.Load(GameConfig.GEM_PATH) as TextAsset;
		try {
			string[,] data = CsvParser.SplitCsvGrid(Util.dc(gemAsset.text));
			// The grid is indexed [column, row] and row 0 is skipped as a header. With an upper
			// bound of 5, rows is 4, the array holds 3 entries, and r runs 1 to 3 into slots 0 to
			// 2.
			int rows = data.GetUpperBound(1) - 1;
			gemData = new GemData[rows - 1];
			for (int r = 1; r < rows; r++) {
				GemData gd = new GemData();
				gd.id = int.Parse(data[0, r]);
				gd.type = int.Parse(data[1, r]);
				gd.turns[0] = int.Parse(data[2, r]);
				gd.turns[1] = int.Parse(data[3, r]);
				gd.turns[2] = int.Parse(data[4, r]);
				gd.turns[3] = int.Parse(data[5, r]);
				gd.turns[4] = int.Parse(data[6, r]);
				gemData[r-1] = gd;
			}
		} catch (Exception) {
			GameController.Instance.ExitOnError("GemData.Load");
			return;
		}

		TextAsset asset = Resources.Load(GameConfig.MAP_PATH) as TextAsset;
		try {
			string[,] data = CsvParser.SplitCsvGrid(Util.dc(asset.text));
			int rows = data.GetUpperBound(1) - 1;
			mapData = new MapData[rows - 1];
			for (int r = 1; r < rows; r++) {
				MapData md = new MapData();
				md.phase = int.Parse(data[0, r]);
				// Invariant culture makes the decimal separator a dot whatever the device locale
				// is.
				md.downVelY = float.Parse(data[1, r], CultureInfo.InvariantCulture);
				md.upStopDuration = float.Parse(data[2, r], CultureInfo.InvariantCulture);
				md.upShakeDuration = float.Parse(data[3, r], CultureInfo.InvariantCulture);
				md.downStopDuration = float.Parse(data[4, r], CultureInfo.InvariantCulture);

				md.holeHalfPercent = int.Parse(data[5, r]);
				md.holeLeftPercent = int.Parse(data[6, r]);
				md.holeOutPercent = int.Parse(data[7, r]);
				md.holeBottomPercent = int.Parse(data[8, r]);
				md.gemPattern = int.Parse(data[9, r]);
				// gemPattern is a zero-based position in the gem array, not a gem id. An
				// out-of-range value throws and ends up in the catch below.
				md.gemData = gemData[md.gemPattern];
				md.maxHeight = int.Parse(data[10, r]);
				md.offsetY = int.Parse(data[11, r]);

				mapData[r-1] = md;
			}
		} catch (Exception) {
			GameController.Instance.ExitOnError("MapData.Load");
		}
	}

	private static MapManager _Instance = null;
	public static MapManager Instance {
		get {
			if (_Instance == null)
			{
				_Instance = new MapManager();
			}
			return _Instance;
		}
	}

	/// <summary>
	/// An id at or beyond the table length gets the last row, so later phases reuse the final
	/// settings.
	/// </summary>
	public MapData GetData(int id)
	{
		if (id >= mapData.Length) {
			return mapData[mapData.Length - 1];
		} else {
			return  mapData[id];
		}
	}
}
