using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then reads one command a line from standard input.
/// Arguments: a number seeds the random numbers; "manual-boost" gives snakes the hold-to-boost
/// controller.
/// </summary>
public static class Program {
	public static void Main(string[] args) {
		bool manualBoost = false;
		foreach (string arg in args) {
			int seed;
			if (int.TryParse(arg, out seed)) {
				UnityEngine.Random.InitState(seed);
			}
			manualBoost |= arg == "manual-boost";
		}
		PlayerPrefs.FilePath = "snake.prefs";
		Scene scene = Scene.Build(manualBoost);
		Player player = new Player(scene, Console.Out);
		player.Frames(Player.FrameTime);
		string line;
		while ((line = Console.ReadLine()) != null && player.Run(line)) {
		}
	}
}
