// The start: builds the scene, then reads one command a line from standard input and prints what
// the screen shows after each. It stops at the end of the input, on quit, or when the game quits.
using System;
using UnityEngine;

public static class Program {
	public static void Main() {
		Scene scene = new Scene();
		Console.WriteLine(scene.Screen());
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null) {
			if (line.Trim() == "quit") { break; }
			if (line.Trim().Length == 0) { continue; }
			Console.WriteLine("> " + line.Trim());
			Console.WriteLine(scene.Run(line) ? scene.Screen() : "commands: play, left N, right N, wait N, jump, skill, select ID, page 0|1, buy, close, yes, no, quit");
		}
	}
}
