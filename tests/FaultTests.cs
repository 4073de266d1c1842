/*
 * Plays four scenes in small steps and checks what happens at the edges: a snake leaving by an
 * exit, a generated level's snake layout, the next level after the time runs out, and when
 * clean-sweep ash starts. Each test drives the scene shared through SceneTest with Run commands or
 * Engine.RunFrame. It counts static events with lambdas and reads board cells by the letter Find
 * looks for.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using D = Snake.Direction;

/// <summary>
/// The four mended faults; each test fails on the code before the mend.
/// </summary>
public class FaultTests : SceneTest {
	/// <summary>
	/// Builds an 8 by 8 board with a three-cell snake along row 4 and one exit at (6,4), next to
	/// the snake's cell at (5,4). Only the exit's direction differs between calls, so one board
	/// serves both the exit that takes the snake and the one that does not.
	/// </summary>
	PremadeBoard ExitBoard(D exitDirection) {
		PremadeBoard premade = ScriptableObject.CreateInstance<PremadeBoard>();
		premade.boardSize = new Vector2(8, 8);
		premade.snakeCells = new[] { new Cell(3, 4), new Cell(4, 4), new Cell(5, 4) };
		premade.wallCells = new Cell[0];
		premade.exitCells = new[] { new Cell(6, 4) };
		premade.exitDirections = new[] { exitDirection };
		return premade;
	}

	[Fact]
	public void SnakeOnAnExitLosesASegmentAStepThenHasExitted() {
		int exitted = 0;
		SnakeController.OnExitted += s => exitted++;
		LengthKeeper.Instance.targetLength = 99;
		board.LoadPremadeLevel(ExitBoard(D.RIGHT));
		scene.timeKeeper.StartTutorialGame();
		SnakeController snake = Snake;
		List<string> seen = new List<string>();
		// Steps single frames rather than whole seconds and keeps each distinct state once, in the
		// order first seen. The assertion then checks the order of the states, not how many frames
		// each one lasted.
		for (int i = 0; i < 120; i++) {
			string state = snake.snakeLength + " " + snake.snakeRenderer.SpritePool.Length + " " + exitted;
			if (!seen.Contains(state)) seen.Add(state);
			Engine.RunFrame(Player.FrameTime);
		}
		// The length and the sprite count fall together from 3 to 0, one segment at a time.
		// OnExitted fires once, and only when both reach 0.
		Assert.Equal(new[] { "3 3 0", "2 2 0", "1 1 0", "0 0 1" }, seen);
		// With the exit facing UP, the snake is expected to stand on the exit cell (6,4) after 0.6
		// s with all three segments, so an exit in another direction does not take it.
		board.LoadPremadeLevel(ExitBoard(D.UP));
		scene.timeKeeper.StartTutorialGame();
		Run("wait 0.6");
		Assert.Equal(new Cell(6, 4), Snake.Head());
		Assert.Equal(3, Snake.snakeLength);
	}

	[Fact]
	public void GeneratedSnakeLongerThanFourHasNoStrayCell() {
		string id = "HBAAAAAA" + "AAAAAAAA" + "AAAAAAAA" + "AAAAAAAA";
		board.LoadLevel(id, Scene.MakeLevel(id, 10, -1));
		// Seven segments, but Find sees only the head and four 'o' cells, all in column 7. The
		// last assertion checks that no snake cell was left at (0,0).
		Assert.Equal(7, Snake.snakeLength);
		Assert.Equal(new List<Cell> { new Cell(7, 1) }, Find('H'));
		Assert.Equal(new List<Cell> { new Cell(7, 5), new Cell(7, 4), new Cell(7, 3), new Cell(7, 2) }, Find('o'));
		Assert.False(board.IsCellOccupiedBySnakes(new Cell(0, 0)));
	}

	[Fact]
	public void AfterTheTimeRunsOutTheNextLevelKeepsItsSnake() {
		int died = 0;
		TimeKeeper.OnPlayerDied += () => died++;
		StartLevel("Easy");
		scene.timeKeeper.gameLength = 2;
		// With gameLength 2, two seconds is enough for the loss label. The extra three seconds let
		// the level end, clearing the head and raising OnPlayerDied exactly once.
		Run("wait 2");
		Assert.Equal("Oh no! :c", Label("CountdownLabel"));
		Run("wait 3");
		Assert.Equal(1, died);
		Assert.Empty(Find('H'));
		Run("press MainMenuControl.StartNextEasyLevel");
		// Eight half-second checks cover the four-second countdown that PlayTests shows ("3", "2",
		// "1", "Go!"). The head must stay at (4,5) through it, then step to (4,6) in the next 0.6
		// s.
		for (int i = 0; i < 8; i++) {
			Assert.Equal(new List<Cell> { new Cell(4, 5) }, Find('H'));
			Run("wait 0.5");
		}
		Run("wait 0.6");
		Assert.Equal(new List<Cell> { new Cell(4, 6) }, Find('H'));
	}

	[Fact]
	public void CleanSweepsWaitTheirIntervalAfterTheLastStarted() {
		StartLevel("Hard");
		FireStarter fire = scene.fireStarter;
		foreach (Cell cell in new[] { new Cell(7, 3), new Cell(7, 1) }) {
			fire.StartFireAt(cell);
			fire.GetFireAt(cell).Extinguish();
		}
		// Sets stepsUntilNextFireStarts as high as an int can go, so the only ash in play comes
		// from the two fires put out above.
		fire.stepsUntilNextFireStarts = int.MaxValue;
		int step = 0;
		List<int> sweeps = new List<int>();
		TimeKeeper.OnFullStep += () => step++;
		FireStarter.OnCleanSweepAshStarted += f => sweeps.Add(step);
		Run("wait 13");
		// After 13 s only the ash at (7,3) is left, so the first sweep has already taken (7,1).
		Assert.Equal(new List<Cell> { new Cell(7, 3) }, Find('*'));
		Run("wait 12");
		Assert.Equal(2, sweeps.Count);
		Assert.Equal(13, sweeps[0]);
		// The sweep takes 16 steps to reach column 0; the step that sweeps it is the first of the
		// 12 rolled from the ID's 'C'.
		Assert.Equal(16 + 12, sweeps[1] - sweeps[0]);
		Run("wait 2");
		scene.timeKeeper.GameOver();
		Run("wait 2.5");
		StartLevel("Hard");
		scene.fireStarter.stepsUntilNextFireStarts = int.MaxValue;
		Run("wait 7");
		// A third sweep is expected within seven seconds of a fresh Hard level, even though the
		// previous level ended mid-interval.
		Assert.Equal(3, sweeps.Count);
	}
}
