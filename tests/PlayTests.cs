/*
 * Plays each feature of the game through the shared scene from SceneTest, the way a player would.
 * Run takes text commands: press a menu method, wait a number of seconds, or put the pointer down,
 * move it and lift it at board cells. Find lists the cells showing a given letter, Label reads a
 * text label (null when hidden) and player.Show describes the scene. Progress lives in
 * PlayerPrefs, and Restart reloads the scene so it reads the saved values again.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each thing the game offers, played through the scene as a player would.
/// </summary>
public class PlayTests : SceneTest {
	[Fact]
	public void MainMenuShowsSavedProgressHelpLinkAndClearing() {
		// With no saved value the menu counts from level 1. Saving 3 for Easy, which has 2 levels,
		// reads as all done, while 2 for Medium reads as level 2 of 2.
		Assert.Equal("Easy: level 1 of 2", Label("EasyProgress"));
		Assert.Null(Label("EasyComplete"));
		PlayerPrefs.SetInt(ProgressionKeeper.EASY_SAVE_KEY, 3);
		PlayerPrefs.SetInt(ProgressionKeeper.MEDIUM_SAVE_KEY, 2);
		PlayerPrefs.Save();
		Restart(false);
		Assert.Null(Label("EasyProgress"));
		Assert.Equal("Easy: all done!", Label("EasyComplete"));
		Assert.Equal("Medium: level 2 of 2", Label("MediumProgress"));
		Assert.Null(Label("MediumComplete"));
		Run("press MainMenuControl.ShowHelpMenu");
		Assert.Contains("Menu: out, help panel: in", player.Show());
		Run("press MainMenuControl.HideHelpMenu");
		Assert.Contains("Menu: in, help panel: out", player.Show());
		Run("press MainMenuControl.OpenLorneno");
		Assert.Contains("OpenURL: http://www.studio.example/community/", console.ToString());
		Assert.False(Application.QuitRequested);
		Run("press ProgressionKeeper.ClearProgression");
		// ClearProgression ends in Application.Quit, which in the stub sets QuitRequested. After a
		// restart both lines are back at level 1.
		Assert.True(Application.QuitRequested);
		Restart(false);
		Assert.Equal("Easy: level 1 of 2", Label("EasyProgress"));
		Assert.Equal("Medium: level 1 of 2", Label("MediumProgress"));
	}

	[Fact]
	public void NextLevelLoadsFromItsIdAndCountsDown() {
		// Marks the tutorial as done, so the Easy button loads a counted-down level. The tutorial
		// test shows the same press without this key, giving a board with no countdown.
		PlayerPrefs.SetInt(Tutorial.COMPLETED_SAVE_KEY, 1);
		Run("press MainMenuControl.StartNextEasyLevel");
		Assert.Contains("Menu: out", player.Show());
		Assert.Contains("Board EFAAAAAAHBCDEFGHZZZZZZZZAAAAAAAA", player.Show());
		Assert.Equal(7, Find('#').Count);
		Assert.Equal(new List<Cell> { new Cell(4, 5) }, Find('H'));
		Assert.Equal(3, Find('o').Count);
		List<string> shown = new List<string>();
		// Reads the label, then waits a second, four times in a row. This catches each countdown
		// value once, and the label is gone after "Go!".
		for (int i = 0; i < 4; i++) {
			shown.Add(Label("CountdownLabel"));
			Run("wait 1");
		}
		Assert.Equal(new[] { "3", "2", "1", "Go!" }, shown);
		Assert.Null(Label("CountdownLabel"));
		Assert.Equal("Target: 6", Label("TargetLengthLabel"));
		// Three 'o' cells plus the head make 4 of the target's 6, and 4 / 6 = 0.666… shows as
		// "66%". The eating test's 5 of 6 likewise shows as "83%".
		Assert.Equal("66%", Label("CompletionLabel"));
		Run("wait 1");
		// The timer counts only after the countdown, so one more second reads as about one second.
		Assert.InRange(Seconds(), 0.9f, 1.1f);
	}

	[Fact]
	public void TutorialFirstTimeRetriesOnDeathAndCompletesByTheExit() {
		Run("press MainMenuControl.StartNextEasyLevel");
		Assert.Null(Label("CountdownLabel"));
		Assert.Equal(new List<Cell> { new Cell(7, 4) }, Find('E'));
		Assert.Equal(new List<Cell> { new Cell(1, 6) }, Find('#'));
		// Starts from (1,3), so in 1.2 s the head climbs to (1,5), just below the only wall at
		// (1,6). The next second brings the retry label and puts the snake back at (1,3) with two
		// body cells.
		Run("wait 1.2");
		Assert.Equal(new List<Cell> { new Cell(1, 5) }, Find('H'));
		Run("wait 1");
		Assert.Equal("Try again!", Label("CountdownLabel"));
		Assert.Equal(new List<Cell> { new Cell(1, 3) }, Find('H'));
		Assert.Equal(2, Find('o').Count);
		// The path runs from the head at (1,3) up one cell and right along row 4 to the exit at
		// (7,4). Finishing marks the tutorial done but saves no Easy progress.
		Run("down 1 3", "move 1 4", "move 4 4", "move 7 4", "up", "wait 7");
		Assert.Empty(Find('H'));
		Assert.Equal(1, PlayerPrefs.GetInt(Tutorial.COMPLETED_SAVE_KEY));
		Assert.False(PlayerPrefs.HasKey(ProgressionKeeper.EASY_SAVE_KEY));
		Assert.Equal("Easy: level 1 of 2", Label("EasyProgress"));
		Assert.Contains("Menu: in", player.Show());
		Restart(false);
		Run("press MainMenuControl.StartNextEasyLevel");
		Assert.Equal("3", Label("CountdownLabel"));
	}

	[Fact]
	public void SteeringFollowsTheDrawnPathWithWarningAndGuideLines() {
		StartLevel("Easy");
		Assert.Contains(new Cell(4, 0), Find('+'));
		Run("down 4 5", "move 6 5");
		Assert.Contains("Guide lines: row 5, column 6", player.Show());
		Run("move 6 3");
		Assert.Contains("Guide lines: row 3, column 6", player.Show());
		Run("up");
		Assert.DoesNotContain("Guide lines", player.Show());
		// Releasing fills in every cell between the pointer's points, leaving out the head cell
		// (4,5).
		Assert.Equal(new List<Cell> { new Cell(5, 5), new Cell(6, 5), new Cell(6, 4), new Cell(6, 3) }, Find('+'));
		Assert.DoesNotContain("Path ending!", player.Show());
		Run("wait 1");
		// Two cells in a second, the same rate StepsUpInASecond expects without a boost. The
		// warning appears once the head is on the path.
		Assert.Equal(new List<Cell> { new Cell(6, 5) }, Find('H'));
		Assert.Contains("Path ending! (warning at 5,5)", player.Show());
		Run("wait 1");
		Assert.Equal(new List<Cell> { new Cell(6, 3) }, Find('H'));
	}

	[Fact]
	public void EatingGrowsTheSnakeAndReachingTheTargetWinsAndSaves() {
		StartLevel("Easy");
		Place<PelletMultiplier>(4, 6);
		Place<PelletMultiplier>(4, 8);
		Assert.Equal(2, Find('m').Count);
		// Half a second is one step, onto the first pellet at (4,6). The body grows to four 'o'
		// cells, or 5 of 6 = 83%. The next second reaches (4,8) and the target.
		Run("wait 0.5");
		Assert.Single(Find('m'));
		Assert.Equal(4, Find('o').Count);
		Assert.Equal("83%", Label("CompletionLabel"));
		Assert.Null(Label("CountdownLabel"));
		Run("wait 1");
		Assert.Equal("100%", Label("CompletionLabel"));
		Assert.Equal("Success!", Label("CountdownLabel"));
		Assert.Equal("Easy: level 2 of 2", Label("EasyProgress"));
		Assert.Equal(2, PlayerPrefs.GetInt(ProgressionKeeper.EASY_SAVE_KEY));
		Assert.Contains("Menu: out", player.Show());
		Run("wait 1.5");
		Assert.Contains("Menu: in", player.Show());
		Restart(false);
		Assert.Equal("Easy: level 2 of 2", Label("EasyProgress"));
	}

	[Fact]
	public void PelletKinds() {
		StartLevel("Medium");
		Assert.Equal(new List<Cell> { new Cell(5, 7) }, Find('H'));
		Place<PelletSpeedBoost>(6, 7);
		Place<PelletExtraSnake>(8, 7);
		Place<PelletColoured>(9, 7);
		Place<PelletTimed>(0, 0);
		// Four cells right, from (5,7) to (9,7), in 1.3 s. Afterwards there is a second head, and
		// the three pellets on the path are gone.
		Run("wait 1.3");
		Assert.Contains(new Cell(9, 7), Find('H'));
		Assert.Equal(2, Find('H').Count);
		Assert.Empty(Find('s'));
		Assert.Empty(Find('x'));
		Assert.Empty(Find('c'));
		Assert.Equal("43%", Label("CompletionLabel"));
		// The timed pellet at (0,0) is still there 4.2 s after placing and gone a second later.
		Run("wait 2.9");
		Assert.Single(Find('t'));
		Run("wait 1");
		Assert.Empty(Find('t'));
	}

	[Fact]
	public void RunningIntoAWallLosesAndTheNextLevelStartsCleanly() {
		StartLevel("Easy");
		Place<PelletMultiplier>(0, 9);
		// The path ends at (6,3). After 2.5 s the head sits there, and it runs into whatever lies
		// beyond by the next half second.
		Run("down 4 5", "move 6 5", "move 6 3", "up", "wait 2.5");
		Assert.Equal(new List<Cell> { new Cell(6, 3) }, Find('H'));
		Assert.Null(Label("CountdownLabel"));
		Run("wait 0.5");
		Assert.Equal("Oh no! :c", Label("CountdownLabel"));
		Assert.Contains("Menu: out", player.Show());
		Run("wait 2");
		Assert.Contains("Menu: in", player.Show());
		Assert.Empty(Find('H'));
		Assert.Empty(Find('o'));
		Assert.Empty(Find('m'));
		Assert.Equal("Easy: level 1 of 2", Label("EasyProgress"));
		// Waits the four-second countdown plus one step. The new level has its own three-cell
		// snake and none of the old pellets.
		Run("press MainMenuControl.StartNextEasyLevel", "wait 4.7");
		Assert.Equal(new List<Cell> { new Cell(4, 6) }, Find('H'));
		Assert.Equal(3, Find('o').Count);
		Assert.Null(Label("CountdownLabel"));
	}

	[Fact]
	public void SpikeArrowLinesCrossAtTheIdsIntervalAndKillTheHead() {
		StartLevel("Medium");
		Run("wait 14.9");
		Assert.Empty(Find('A'));
		Run("wait 4");
		List<Cell> arrows = Find('A');
		// After 18.9 s exactly 14 arrows appear, all on row 0, and 2.5 s later all of them are on
		// row 1.
		Assert.Equal(14, arrows.Count);
		Assert.True(arrows.TrueForAll(c => c.y == 0));
		Run("wait 2.5");
		Assert.True(Find('A').TrueForAll(c => c.y == 1));
		Assert.Null(Label("CountdownLabel"));
		Run("wait 15.5");
		Assert.Equal("Oh no! :c", Label("CountdownLabel"));
	}

	[Fact]
	public void FireStartsAtTheIdsIntervalSpreadsBurnsToAshAndKills() {
		StartLevel("Hard");
		Run("wait 2.8");
		Assert.Empty(Find('F'));
		Run("wait 0.3");
		Assert.Single(Find('F'));
		Assert.Empty(Find('*'));
		Run("wait 3");
		Assert.True(Find('F').Count > 1);
		Run("wait 3");
		Assert.NotEmpty(Find('*'));
		Assert.Null(Label("CountdownLabel"));
		// Polls every half second, for at most 18 s, until the loss label appears.
		for (int i = 0; i < 36 && Label("CountdownLabel") == null; i++) {
			Run("wait 0.5");
		}
		Assert.Equal("Oh no! :c", Label("CountdownLabel"));
	}

	[Fact]
	public void ExitingSnakeLeavesSegmentBySegmentScoringItsMultiplier() {
		Run("press MainMenuControl.StartNextEasyLevel");
		Place<PelletMultiplier>(4, 4);
		Run("down 1 3", "move 1 4", "move 7 4", "up");
		List<string> seen = new List<string>();
		for (int i = 0; i < 180; i++) {
			string state = Text("ScoreKeeper") + " " + Find('o').Count;
			// Adds a state only when it differs from the previous one, so the list is the sequence
			// of changes. Eating the pellet at (4,4) takes the body from 2 to 3, and then each
			// segment leaving adds 10.
			if (seen.Count == 0 || seen[seen.Count - 1] != state) seen.Add(state);
			Run("wait 0.03");
		}
		Assert.Equal(new[] { "Score: 0 2", "Score: 0 3", "Score: 10 2", "Score: 20 1", "Score: 30 0", "Score: 40 0" }, seen);
	}

	/// <summary>
	/// Cells the head moves up its column (of 10) in a second.
	/// </summary>
	int StepsUpInASecond() {
		int y = Find('H')[0].y;
		Run("wait 1");
		// Adds 10 before the modulo so the wrap over the top counts: y going from 9 to 1 gives (1
		// - 9 + 10) % 10 = 2. This assumes the head moves up and takes fewer than ten steps a
		// second.
		return (Find('H')[0].y - y + 10) % 10;
	}

	[Fact]
	public void HoldingTheBodyBoostsWhileTheBoostTimeLasts() {
		Restart(true);
		StartLevel("Easy");
		Cell body = Find('o')[0];
		Run("down " + body.x + " " + body.y, "wait 0.5");
		// Holding the body without having eaten a boost leaves the speed at 2.
		Assert.Equal(2, StepsUpInASecond());
		Run("up");
		Place<PelletSpeedBoost>(4, Find('H')[0].y + 1);
		Run("wait 1");
		Assert.Equal(2, StepsUpInASecond());
		Run("down 4 " + Find('o')[0].y, "wait 0.5");
		// After the boost pellet, holding the body doubles the speed to 4. Four seconds later it
		// is back to 2, so the boost has run out.
		Assert.Equal(4, StepsUpInASecond());
		Run("wait 4");
		Assert.Equal(2, StepsUpInASecond());
	}

	[Fact]
	public void DrawingANewSnakeByHand() {
		StartLevel("Medium");
		string draw = "press SnakeInputManager.ForceManualBeginHandlingInput SnakeMaker";
		// The SnakeMaker press is repeated before each drawing. Neither two-cell drawing, nor one
		// that starts off the board at x = -1, is expected to add a head.
		Run(draw, "down 1 10", "move 2 10", "up");
		Assert.Single(Find('H'));
		Run(draw, "down -1 10", "move 0 10", "move 1 10", "up");
		Assert.Single(Find('H'));
		Run(draw, "down 7 11", "move 7 12", "move 9 12", "up");
		// The four-cell drawing becomes a snake with its head at the last point (9,12). Its cells,
		// with (8,12) filled in, are saved tail first.
		Assert.Equal(new List<Cell> { new Cell(9, 12), new Cell(5, 7) }, Find('H'));
		Assert.Equal(new[] { new Cell(7, 11), new Cell(7, 12), new Cell(8, 12), new Cell(9, 12) },
			System.Array.ConvertAll(scene.snakeMaker.savePremadeSnakeSlot.cellsOfSnake, v => new Cell(v)));
		PremadeSnake premade = ScriptableObject.CreateInstance<PremadeSnake>();
		premade.cellsOfSnake = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0) };
		scene.snakeMaker.loadPremadeSnakes = new PremadeSnake[] { premade };
		Run(draw, "down 5 5", "up");
		// With a premade loaded, a single click adds it as a third head-bearing snake, and its
		// cell (2,0) shows as a head whatever cell was clicked.
		Assert.Contains(new Cell(2, 0), Find('H'));
		Assert.Equal(3, Find('H').Count);
	}

	[Fact]
	public void CheckAllLevelsLogsEachLevel() {
		scene.progression.easyLevels[0].targetLength = 91;
		scene.progression.easyLevels[1].targetLength = 1000;
		Run("press CheckAllLevelsAreValid.CheckAllLevels");
		string log = console.ToString();
		// A target equal to the open cells gives a warning instead of the OK line, and a larger
		// target gives an error. The four untouched levels each log OK.
		Assert.Contains("Warning: Level Easy1 has the exact same open cells as the target length!", log);
		Assert.Contains("Error: Level Easy2 has less open cells than the target length!", log);
		foreach (string level in new[] { "Medium1", "Medium2", "Hard1", "Hard2" }) {
			Assert.Contains("Level " + level + " is OK!", log);
		}
		Assert.DoesNotContain("Easy1 is OK", log);
	}

	[Fact]
	public void MenuTweensAreScaledToTheScreenHeight() {
		Assert.Contains("Menu tween out ends at -900,", player.Show());
		Assert.Equal(1200, scene.menuTweens.infoPanelTweenOut.EndValue.y);
		Assert.Equal(30, scene.menuTweens.infoButtonTweenIn.EndValue.y);
	}

	[Fact]
	public void HeadHunterTakesAnEmptyCell() {
		StartLevel("Easy");
		for (int x = 0; x < 10; x++) {
			for (int y = 0; y < 10; y++) {
				// Walls fill every empty cell except (3,7), so the hunter has one cell to choose.
				if ((x != 3 || y != 7) && !board.IsCellOccupiedByAnything(new Cell(x, y))) {
					Wall wall = new GameObject("Wall").AddComponent<Wall>();
					wall.cell = new Cell(x, y);
					board.AddWall(wall);
				}
			}
		}
		scene.headHunter = new GameObject("HeadHunter").AddComponent<HeadHunter>();
		// One short frame is enough for the hunter to take its place.
		Run("wait 0.03");
		Assert.Contains("HeadHunter at 3,7", player.Show());
	}
}
