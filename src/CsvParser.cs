public class CsvParser {

	/// <summary>
	/// A grid [column, row] of the text split on '\n' and ','. It has one more column and one more
	/// row than the text; the extra cells stay null.
	/// </summary>
	public static string[,] SplitCsvGrid(string text) {
		string[] lines = text.Split('\n');
		int width = 0;
		foreach (string line in lines) {
			width = System.Math.Max(width, line.Split(',').Length);
		}
		string[,] grid = new string[width + 1, lines.Length + 1];
		for (int y = 0; y < lines.Length; y++) {
			string[] row = lines[y].TrimEnd('\r').Split(',');
			for (int x = 0; x < row.Length; x++) {
				grid[x, y] = row[x];
			}
		}
		return grid;
	}
}
