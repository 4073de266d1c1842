/*
 * Checks the game's rules, one test per group: cell wrapping and directions, the counted grid
 * store, board occupancy, paths, level loading and reset, level generation from an ID, saved
 * progression, the step clock, and how spike arrows, fire and pellets respond. Each test gets a
 * fresh scene from SceneTest and usually starts a level through StartLevel or board.LoadLevel. It
 * moves time with Run script lines or Engine.RunFrame, then reads results back from board queries,
 * labels and the character grid that Find parses. Raise calls a TimeKeeper event directly, so the
 * spawner can be stepped without waiting.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using D = Snake.Direction;

/// <summary>
/// The rules that play rests on, related cases grouped.
/// </summary>
public class RuleTests : SceneTest {
	[Fact]
	public void CellWrappingAndDirections() {
		// (0,9) is on the top row of a 10x10 board. Unwrapped UP gives (0,10), wrapped UP gives
		// (0,0), and wrapped LEFT from x 0 gives x 9. Towards (9,9), the plain form expects RIGHT
		// and the wrapped form expects LEFT.
		Cell c = new Cell(0, 9);
		Assert.Equal(new Cell(0, 10), c.NextInDirection(D.UP));
		Assert.Equal(new Cell(0, 0), c.NextInDirectionWrapped(D.UP, 10, 10));
		Assert.Equal(new Cell(9, 9), c.NextInDirectionWrapped(D.LEFT, 10, 10));
		Assert.Equal(D.RIGHT, c.DirectionToCell(new Cell(9, 9)));
		Assert.Equal(D.LEFT, c.DirectionToCellWrapped(new Cell(9, 9)));
		Assert.Equal(D.UP, Cell.GetDirectionWrappedFrom(c, new Cell(0, 0)));
		Assert.Equal(D.DOWN, c.DirectionToCellWrapped(new Cell(0, 8)));
		// (1,8) is diagonal to (0,9), so no single direction reaches it.
		Assert.Equal(D.INVALID, c.DirectionToCell(new Cell(1, 8)));
		// The receiver is the cell just entered and the argument the cell left. Going UP from
		// (0,9) to (0,0) counts as a wrap; a plain step from (0,8) to (0,9) does not.
		Assert.True(new Cell(0, 0).HasJustWrapped(c, D.UP));
		Assert.False(c.HasJustWrapped(new Cell(0, 8), D.UP));
		Assert.True(new Cell(9, 0).HasJustWrapped(new Cell(0, 0), D.LEFT));
		// On a 10x10 board (10,-1) wraps to (0,9), so it matches; (1,9) differs in x.
		Assert.True(c.CompareWrapped(new Cell(10, -1), 10, 10));
		Assert.False(c.CompareWrapped(new Cell(1, 9), 10, 10));
		Assert.Equal(D.RIGHT, Cell.GetOppositeDirection(D.LEFT));
		Assert.Equal(D.INVALID, Cell.GetOppositeDirection(D.INVALID));
		// A corner needs two perpendicular directions; an opposite pair or INVALID gives false.
		Assert.True(Cell.CellIsCorner(D.UP, D.LEFT));
		Assert.False(Cell.CellIsCorner(D.UP, D.DOWN));
		Assert.False(Cell.CellIsCorner(D.INVALID, D.LEFT));
		// Equality and list lookup ignore directionOverride.
		Cell turned = new Cell(2, 3);
		turned.directionOverride = D.LEFT;
		Assert.Equal(new Cell(2, 3), turned);
		Assert.Contains(new Cell(2, 3), new List<Cell> { turned });
	}

	/// <summary>
	/// nonDefaultCount counts non-null slots, not Set calls. Replacing a with b at (0,0) keeps it
	/// at 1, a second filled slot makes 2, and clearing (0,0) twice lowers it only once.
	/// </summary>
	[Fact]
	public void GridStorageCounting() {
		CountedGridStorage<Wall> grid = new CountedGridStorage<Wall>(3, 2);
		Wall a = new GameObject().AddComponent<Wall>();
		Wall b = new GameObject().AddComponent<Wall>();
		grid.Set(0, 0, a);
		grid.Set(0, 0, b);
		Assert.Equal(1, grid.nonDefaultCount);
		grid.Set(2, 1, a);
		Assert.Equal(2, grid.nonDefaultCount);
		grid.Set(0, 0, null);
		grid.Set(0, 0, null);
		Assert.Equal(1, grid.nonDefaultCount);
		// Out-of-range x 3 (width 3) and y -1 give null instead of throwing.
		Assert.Same(a, grid.GetInBoundsOrNull(2, 1));
		Assert.Null(grid.GetInBoundsOrNull(3, 1));
		Assert.Null(grid.GetInBoundsOrNull(0, -1));
		// ToArray goes row by row with x fastest, so (2,1) on a 3x2 grid lands at index 1*3+2 = 5.
		Assert.Equal(new Wall[] { null, null, null, null, null, a }, grid.ToArray());
	}

	/// <summary>
	/// On the Easy level the head starts at (4,5), with (4,2) and (4,3) among its body cells.
	/// </summary>
	[Fact]
	public void BoardOccupancy() {
		StartLevel("Easy");
		Pellet pellet = Place<PelletTimed>(0, 0);
		scene.fireStarter.StartFireAt(new Cell(9, 9));
		Assert.True(board.IsCellOccupiedByWall(new Cell(3, 4)));
		Assert.False(board.IsCellOccupiedByWall(new Cell(2, 14)));
		Assert.True(board.IsCellOccupiedBySnakes(new Cell(4, 2)));
		Assert.False(board.IsCellOccupiedBySnakes(new Cell(4, 12)));
		Assert.Same(Snake, board.GetSnakeOnCell(new Cell(4, 3)));
		Assert.Same(Snake, board.GetSnakeHeadOnCell(new Cell(4, 5)));
		Assert.Null(board.GetSnakeHeadOnCell(new Cell(4, 4)));
		Assert.Same(pellet, board.GetPelletOnCell(new Cell(0, 0)));
		// A fire is reported through GetEnemyOnCell, with the FireStarter itself as the enemy.
		Assert.Same(scene.fireStarter, board.GetEnemyOnCell(new Cell(9, 9)));
		foreach (Cell taken in new[] { new Cell(3, 4), new Cell(4, 3), new Cell(0, 0), new Cell(9, 9) }) {
			Assert.True(board.IsCellOccupiedByAnything(taken));
		}
		Assert.False(board.IsCellOccupiedByAnything(new Cell(5, 5)));
		// A cell off the board (x -1) counts as empty rather than failing.
		Assert.False(board.IsCellOccupiedByAnything(new Cell(-1, 2)));
		// Neighbours off the board are left out, not wrapped: (0,9) gets 3, while (5,5) gets all
		// 8.
		Assert.Equal(3, board.GetCellsSurrounding(new Cell(0, 9)).Count);
		Assert.Equal(8, board.GetCellsSurrounding(new Cell(5, 5)).Count);
		Run("wait 0.5");
		Assert.Equal(new Cell(4, 6), Snake.Head());
		Input.mousePosition = scene.camera.WorldToScreenPoint(new Vector3(5, 7, 0));
		Assert.Same(Snake, board.GetNearestSnakeHeadAroundInput());
		Input.mousePosition = scene.camera.WorldToScreenPoint(new Vector3(5, 5, 0));
		Assert.Null(board.GetNearestSnakeHeadAroundInput());
		Assert.Equal(new Cell(5, 5), board.ConvertScreenPositionToCell(Input.mousePosition));
	}

	[Fact]
	public void BoardPathsAndWrapping() {
		StartLevel("Easy");
		// The path lists the cells after the start, each with the direction used to enter it. The
		// last argument allows wrapping.
		Cell[] path = board.GetPathFromCellToCell(new Cell(1, 1), new Cell(3, 0), null, false);
		Assert.Equal(new[] { new Cell(2, 1), new Cell(3, 1), new Cell(3, 0) }, path);
		Assert.Equal(new[] { D.RIGHT, D.RIGHT, D.DOWN }, path.Select(c => c.directionOverride));
		// A path from a cell to itself is empty, not null.
		Assert.Empty(board.GetPathFromCellToCell(new Cell(1, 1), new Cell(1, 1), null, true));
		Assert.Null(board.GetPathFromCellToCell(new Cell(8, 1), new Cell(11, 1), null, false));
		// With wrapping, target (11,1) is reached as (1,1) by crossing from x 9 to x 0. Without
		// wrapping there is no path at all.
		Assert.Equal(new[] { new Cell(9, 1), new Cell(0, 1), new Cell(1, 1) }, board.GetPathFromCellToCell(new Cell(8, 1), new Cell(11, 1), null, true));
		Assert.True(board.CheckPathFromCellToCell(new Cell(8, 1), new Cell(11, 1), null, true));
		Assert.False(board.CheckPathFromCellToCell(new Cell(8, 1), new Cell(11, 1), null, false));
		// Expected false for the neighbour (9,1), even though the wrapped path to (11,1) passes
		// through it.
		Assert.False(board.CheckPathFromCellToCell(new Cell(8, 1), new Cell(9, 1), null, true));
		// (-1,10) wraps to (9,0) before it becomes a board position.
		Assert.Equal(new Vector3(9, 0, 0), board.CellPositionToBoardPosition(new Cell(-1, 10)));
		// The drag runs from the head through (4,6), off the left edge at (-1,6) and up to (0,7).
		// The '+' marks include the wrapped (9,6) but not (0,7).
		Run("down 4 5", "move 4 6", "move -1 6", "move 0 7", "wait 0.5");
		List<Cell> drawn = Find('+');
		Assert.Contains(new Cell(9, 6), drawn);
		Assert.DoesNotContain(new Cell(0, 7), drawn);
	}

	[Fact]
	public void BoardLoadingAndReset() {
		List<string> events = new List<string>();
		Board.OnAboutToLoadLevel += () => events.Add("about " + board.snakes.Count);
		Board.OnBoardSizeChanged += (w, h) => events.Add("size " + w + "x" + h + " " + board.snakes.Count);
		Board.OnLoadLevel += (id, level) => events.Add("load " + id);
		Board.OnLoadPremadeLevel += premade => events.Add("premade");
		StartLevel("Medium");
		Place<PelletTimed>(0, 0);
		board.LoadLevel("EGAAAAAAKHBCDEGHZZZZZZZZAAAAAAAA", Scene.MakeLevel("EGAAAAAAKHBCDEGHZZZZZZZZAAAAAAAA", 12, 7));
		Assert.Equal(new[] { "about 0", "size 14x14 0", "load FHAAAAAAHCDEFGHIMMMMMMMMAAAAAAAA", "about 1", "size 12x12 0", "load EGAAAAAAKHBCDEGHZZZZZZZZAAAAAAAA" }, events);
		Run("wait 0.03");
		// Every non-null wall slot is drawn as '#', and the pellet placed before the reload is
		// gone.
		Assert.Equal(board.walls.nonDefaultCount, Find('#').Count);
		Assert.Equal(10, Find('#').Count);
		Assert.Single(Find('H'));
		Assert.Empty(board.pellets);
		board.LoadPremadeLevel(scene.tutorial.premadeBoard);
		Assert.Equal("premade", events[events.Count - 1]);
		Assert.Equal(8, board.width);
		scene.timeKeeper.StartTutorialGame();
		Pellet pellet = Place<PelletTimed>(0, 0);
		SpikeArrow arrow = Arrow(5, 5, D.UP);
		SnakeController snake = Snake;
		// Reset empties the board's lists at once, but destruction follows later. After 0.5 s the
		// pellet and arrow compare equal to null, as destroyed Unity objects do; the snake lasts
		// until a further 0.6 s.
		board.Reset(1);
		Assert.Empty(board.snakes);
		Assert.Empty(board.pellets);
		Assert.Empty(board.enemies);
		Run("wait 0.5");
		Assert.True(snake != null && pellet == null && arrow == null);
		Run("wait 0.6");
		Assert.True(snake == null);
	}

	/// <summary>
	/// Reads the delegate from a non-public static TimeKeeper field by name and invokes it. That
	/// event needs a subscriber, or the field holds null.
	/// </summary>
	static void Raise(string timeKeeperEvent) {
		((System.Action)typeof(TimeKeeper).GetField(timeKeeperEvent, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null))();
	}

	[Fact]
	public void LevelGenerationFromId() {
		string id = "DHABAAAA" + "DCCCCCCC" + "ABCDEFGH" + "BAAZAAAA";
		// The fire counters stand at 11 and 4 after the load, and starting a fire resets the fire
		// countdown to 30.
		board.LoadLevel(id, Scene.MakeLevel(id, 8, -1));
		Run("wait 0.03");
		Assert.Equal(new List<Cell> { new Cell(3, 3), new Cell(2, 2), new Cell(3, 2) }, Find('#'));
		Assert.Equal(new List<Cell> { new Cell(3, 7) }, Find('H'));
		Assert.Equal(new List<Cell> { new Cell(3, 1), new Cell(3, 0) }, Find('o'));
		Assert.Equal("Target: 4", Label("TargetLengthLabel"));
		Assert.Equal(11, scene.fireStarter.stepsUntilNextCleanSweep);
		Assert.Equal(4, scene.fireStarter.stepsUntilNextFireStarts);
		scene.fireStarter.StartFireAt(new Cell(6, 6));
		Assert.Equal(30, scene.fireStarter.stepsUntilNextFireStarts);
		LineEnemySpawner spawner = Object.FindObjectOfType<LineEnemySpawner>();
		// Over 18 full steps, each new enemy is logged with its step and position; Skip(before)
		// assumes new enemies are appended last. Sixteen arrows appear. Eight come at step 6, from
		// (0,-1) to (7,-1) just below the board, and eight at step 18, from (8,0) to (8,7) just
		// right of it.
		spawner.GenerateFromID(id);
		List<string> lines = new List<string>();
		for (int step = 1; step <= 18; step++) {
			int before = board.enemies.Count;
			Raise("OnFullStep");
			foreach (Enemy arrow in board.enemies.Skip(before)) {
				lines.Add(step + ": " + arrow.transform.position.x + "," + arrow.transform.position.y);
			}
		}
		Assert.Equal(16, lines.Count);
		Assert.Equal("6: 0,-1", lines[0]);
		Assert.Equal("6: 7,-1", lines[7]);
		Assert.Equal("18: 8,0", lines[8]);
		Assert.Equal("18: 8,7", lines[15]);
		id = "EFAAAAAAHBCDEFGHZZZZZZZZAAAAAAAA";
		board.LoadLevel(id, Scene.MakeLevel(id, 10, 5));
		Run("wait 0.03");
		Assert.Equal("Target: 5", Label("TargetLengthLabel"));
		Assert.True(scene.fireStarter.stepsUntilNextFireStarts > 1000000);
		// The snake's start (3,1) runs into the wall at (3,2), so it starts one cell on; a 'Z'
		// would take the worked-out target below zero, and it stays one above the snake's length.
		id = "DZABAAAA" + "DCCCCCCC" + "ABCDEFGH" + "BAAZAAAA";
		board.LoadLevel(id, Scene.MakeLevel(id, 8, -1));
		Run("wait 0.03");
		Assert.Equal(new List<Cell> { new Cell(4, 1) }, Find('H'));
		Assert.Equal(new List<Cell> { new Cell(4, 3), new Cell(4, 2) }, Find('o'));
		Assert.Equal("Target: 4", Label("TargetLengthLabel"));
	}

	[Fact]
	public void ProgressionAdvanceAndSave() {
		// Marks the tutorial done so the StartNextLevel calls below don't go to it.
		PlayerPrefs.SetInt(Tutorial.COMPLETED_SAVE_KEY, 1);
		ProgressionKeeper keeper = scene.progression;
		TimeKeeper time = scene.timeKeeper;
		Assert.True(keeper.StartNextLevel(DifficultyLevel.Medium));
		time.StartGame();
		time.CompleteTutorialGame();
		// After a level is completed, CurrentDifficultyLevel drops back to None.
		Assert.Equal(DifficultyLevel.None, keeper.CurrentDifficultyLevel);
		keeper.StartNextLevel(DifficultyLevel.Easy);
		time.StartGame();
		time.GameOver();
		time.StartGame();
		time.CompleteTutorialGame();
		keeper.StartNextLevel(DifficultyLevel.Hard);
		time.StartGame();
		time.CompleteTutorialGame();
		time.CompleteTutorialGame();
		keeper.StartNextLevel(DifficultyLevel.Hard);
		Assert.Equal("GLAAAAAAKDEFGHJLFGFGFGFGCDCDCDCD", board.loadedLevelID);
		time.StartGame();
		time.CompleteTutorialGame();
		// With no Hard level left, StartNextLevel returns false and the loaded level stays as it
		// was.
		Assert.False(keeper.StartNextLevel(DifficultyLevel.Hard));
		Assert.Equal("GLAAAAAAKDEFGHJLFGFGFGFGCDCDCDCD", board.loadedLevelID);
		// Restart rebuilds the scene from the saved prefs, so these counters and the label come
		// from what was saved.
		Restart(false);
		Assert.Equal(1, scene.progression.CurrentEasyLevel);
		Assert.Equal(2, scene.progression.CurrentMediumLevel);
		Assert.Equal(3, scene.progression.CurrentHardLevel);
		Assert.Equal("Hard: all done!", Label("HardComplete"));
	}

	[Fact]
	public void TimeKeeperStepEventsAndTimeLimit() {
		List<string> marks = new List<string>();
		// A full step is 0.5 s, split into four events on consecutive frames. So 16 frames of
		// 0.125 s give one event per frame, in Q, H, T, F order.
		TimeKeeper.OnQuarterStep += () => marks.Add("Q" + Time.frameCount);
		TimeKeeper.OnHalfStep += () => marks.Add("H" + Time.frameCount);
		TimeKeeper.OnThreeQuarterStep += () => marks.Add("T" + Time.frameCount);
		TimeKeeper.OnFullStep += () => marks.Add("F" + Time.frameCount);
		int died = 0;
		TimeKeeper.OnPlayerDied += () => died++;
		NoPellets();
		board.LoadLevel(scene.progression.easyLevels[0].ID, scene.progression.easyLevels[0]);
		player.Frames(1);
		Assert.Empty(marks);
		scene.timeKeeper.StartGame();
		for (int i = 0; i < 16; i++) {
			Engine.RunFrame(0.125f);
		}
		Assert.Equal("Q32 H33 T34 F35 Q36 H37 T38 F39 Q40 H41 T42 F43 Q44 H45 T46 F47", string.Join(" ", marks));
		marks.Clear();
		// A single 2 s frame fires only one event. Each later tiny frame fires just the next one,
		// so the clock catches up at one event per frame.
		Engine.RunFrame(2f);
		for (int i = 0; i < 4; i++) {
			Engine.RunFrame(0.001f);
		}
		Assert.Equal("Q48 H49 T50 F51 Q52", string.Join(" ", marks));
		// With gameLength cut to 5, the next frame ends the game. OnPlayerDied fires once and the
		// shown time falls between 5 and 5.04 s. After that, a frame neither changes the text nor
		// raises step events.
		scene.timeKeeper.gameLength = 5;
		player.Frames(1);
		Assert.Equal(1, died);
		Assert.False(scene.timeKeeper.gameRunning);
		Assert.InRange(Seconds(), 5f, 5.04f);
		string shown = Text("TimeKeeper");
		marks.Clear();
		player.Frames(1);
		Assert.Equal(shown, Text("TimeKeeper"));
		Assert.Empty(marks);
	}

	[Fact]
	public void SpikeArrowResponses() {
		StartLevel("Easy");
		SpikeArrow arrow = Arrow(7, 7, D.UP);
		// An arrow heading UP dies when the snake enters from behind (7,6). It kills a snake
		// entering from ahead (7,8) or from the side (6,7).
		Assert.Equal(Enemy.EnemyResponseOnSnakeEnterCell.ENEMY_DIES, arrow.ResponseIfSnakeEntersCell(new Cell(7, 6), new Cell(7, 7)));
		Assert.Equal(Enemy.EnemyResponseOnSnakeEnterCell.SNAKE_DIES, arrow.ResponseIfSnakeEntersCell(new Cell(7, 8), new Cell(7, 7)));
		Assert.Equal(Enemy.EnemyResponseOnSnakeEnterCell.SNAKE_DIES, arrow.ResponseIfSnakeEntersCell(new Cell(6, 7), new Cell(7, 7)));
		SpikeArrow wallBound = Arrow(2, 4, D.RIGHT);
		SpikeArrow behind = Arrow(4, 6, D.UP);
		// Find reads the screen top row first, so cells come in falling y.
		Assert.Equal(new List<Cell> { new Cell(7, 7), new Cell(4, 6), new Cell(2, 4) }, Find('A'));
		// The head steps from (4,5) into the arrow at (4,6) from behind, so the arrow dies.
		Run("wait 0.5");
		Assert.True(behind == null);
		Assert.Equal(new Cell(4, 6), Snake.Head());
		Arrow(5, 6, D.LEFT);
		Run("down 4 6", "wait 2.6");
		// The arrow at (2,4) heading RIGHT faces the Easy wall at (3,4). The arrow at (5,6)
		// heading LEFT comes at the head from ahead and kills the snake, which stays at (4,6).
		Assert.True(wallBound == null);
		Assert.Equal(new Cell(4, 6), Snake.Head());
		Assert.False(Snake.isAlive);
	}

	[Fact]
	public void FireResponses() {
		StartLevel("Easy");
		FireStarter fire = scene.fireStarter;
		fire.StartFireAt(new Cell(6, 6));
		// A burning cell kills the snake. Once extinguished, it leaves ash that neither responds
		// nor counts as occupied, and a new fire won't start on it.
		Assert.Equal(Enemy.EnemyResponseOnSnakeEnterCell.SNAKE_DIES, fire.ResponseIfSnakeEntersCell(new Cell(6, 5), new Cell(6, 6)));
		fire.GetFireAt(new Cell(6, 6)).Extinguish();
		Assert.True(fire.AshExistAt(new Cell(6, 6)) && !fire.FireExistAt(new Cell(6, 6)));
		Assert.Equal(Enemy.EnemyResponseOnSnakeEnterCell.NO_RESPONSE, fire.ResponseIfSnakeEntersCell(new Cell(6, 5), new Cell(6, 6)));
		Assert.False(board.IsCellOccupiedByAnything(new Cell(6, 6)));
		fire.StartFireAt(new Cell(6, 6));
		Assert.False(fire.FireExistAt(new Cell(6, 6)));
		fire.StartFireAt(new Cell(4, 6));
		fire.GetFireAt(new Cell(4, 6)).Extinguish();
		Assert.Equal(new List<Cell> { new Cell(4, 6) }, Find('*').Where(c => c.x == 4).ToList());
		// The snake walks onto the ash at (4,6), which removes it. A fire lit straight ahead then
		// kills the snake without moving it.
		Run("wait 0.5");
		Assert.Equal(new Cell(4, 6), Snake.Head());
		Assert.False(fire.AshExistAt(new Cell(4, 6)));
		fire.StartFireAt(new Cell(4, 7));
		Run("wait 0.5");
		Assert.False(Snake.isAlive);
		Assert.Equal(new Cell(4, 6), Snake.Head());
	}

	[Fact]
	public void PelletRules() {
		PlayerPrefs.SetInt(Tutorial.COMPLETED_SAVE_KEY, 1);
		NoPellets();
		Run("press MainMenuControl.StartNextMediumLevel");
		Place<PelletTimed>(0, 0);
		PelletColoured foreign = Place<PelletColoured>(6, 7);
		PelletColoured own = Place<PelletColoured>(13, 13);
		Run("wait 4.1");
		// An own-colour pellet is edible, but giving the other pellet a fresh colour makes it
		// inedible.
		Assert.True(own.CanBeEatenBy(Snake));
		foreign.colour = ScriptableObject.CreateInstance<SnakeColour>();
		Assert.False(foreign.CanBeEatenBy(Snake));
		Run("wait 0.5");
		// Stepping onto the inedible pellet leaves the length at 4 and clears its 'c' from row 7.
		Assert.Equal(new Cell(6, 7), Snake.Head());
		Assert.Equal(4, Snake.snakeLength);
		Assert.Empty(Find('c').Where(c => c.y == 7));
		Run("wait 4");
		// The timed pellet is still shown after 4 more seconds and gone one second later. Killing
		// the snake then removes the last coloured pellet within 0.6 s.
		Assert.Single(Find('t'));
		Run("wait 1");
		Assert.Empty(Find('t'));
		Assert.Single(Find('c'));
		Snake.KillSnake();
		Run("wait 0.6");
		Assert.Empty(Find('c'));
	}

	[Fact]
	public void PelletMakersSpawnWhileTheGameRunsOnePerKind() {
		PlayerPrefs.SetInt(Tutorial.COMPLETED_SAVE_KEY, 1);
		// Nothing spawns during the first 3.9 s. After 6 more seconds there are pellets, at most
		// one of each type, and none on a wall.
		Run("press MainMenuControl.StartNextMediumLevel", "wait 3.9");
		Assert.Empty(board.pellets);
		Run("wait 6");
		Assert.NotEmpty(board.pellets);
		Assert.Equal(board.pellets.Count, board.pellets.Select(p => p.GetType()).Distinct().Count());
		Assert.DoesNotContain(board.pellets, p => board.IsCellOccupiedByWall(p.cell));
	}
}
