/*
 * Builds, in code, the objects a scene file would hold, then keeps references the console Player
 * reads. Build makes an empty Scene and Make fills it: first the camera, then prefabs parented
 * under a root that is deactivated first, then each live component at the root or under the GUI
 * object. Small factories make curve, colour and level assets and name and parent each object;
 * Label and Text also record what they make in the labels and texts lists. Order inside Make
 * matters, since components added earlier are set up earlier.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene the engine would load: one live object per scene component, prefabs kept under an
/// inactive root, and the scene data (levels, curves, colours, label templates). Objects are made
/// in the order their Start subscriptions must run: walls before the snake before the target
/// length.
/// </summary>
public class Scene {
	/// <summary>
	/// Held so Player can point the mouse through board and camera and read the state it prints in
	/// Show.
	/// </summary>
	public Board board;
	public Camera camera;
	public MainMenuControl mainMenu;
	public MenuTweens menuTweens;
	public TimeKeeper timeKeeper;
	public ProgressionKeeper progression;
	public Tutorial tutorial;
	public FireStarter fireStarter;
	public SnakeMaker snakeMaker;
	public HeadHunter headHunter;
	public GameObject prefabs;
	public GameObject warning;
	public GameObject rowMarker;
	public GameObject columnMarker;
	/// <summary>
	/// Filled in creation order by Label and Text; Show prints them in that same order.
	/// </summary>
	public List<dfLabel> labels = new List<dfLabel>();
	public List<TextMesh> texts = new List<TextMesh>();

	/// <summary>
	/// manualBoost gives the snake prefab SnakeSpeedControllerManual in place of
	/// SnakeSpeedController, so holding a snake's body boosts it.
	/// </summary>
	public static Scene Build(bool manualBoost = false) {
		Scene scene = new Scene();
		scene.Make(manualBoost);
		return scene;
	}

	static GameObject Obj(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		// A null parent leaves the object at the scene root.
		if (parent != null) {
			go.transform.parent = parent.transform;
		}
		return go;
	}

	/// <summary>
	/// Reads its arguments as time, value pairs: Curve(0, 1, 1, 0.5f) gives keys (0, 1) and (1,
	/// 0.5). An odd count drops the last number, since Length / 2 truncates.
	/// </summary>
	static AnimationCurveData Curve(params float[] timeValuePairs) {
		Keyframe[] keys = new Keyframe[timeValuePairs.Length / 2];
		for (int i = 0; i < keys.Length; i++) {
			keys[i] = new Keyframe(timeValuePairs[2 * i], timeValuePairs[2 * i + 1]);
		}
		AnimationCurveData data = ScriptableObject.CreateInstance<AnimationCurveData>();
		data.animationCurve = new AnimationCurve(keys);
		return data;
	}

	static SnakeColour Colour(Color body, Color head, Color pellet) {
		SnakeColour colour = ScriptableObject.CreateInstance<SnakeColour>();
		colour.bodyColour = body;
		colour.headColour = head;
		colour.pelletColour = pellet;
		return colour;
	}

	/// <summary>
	/// Levels are square: size sets both width and height.
	/// </summary>
	public static Level MakeLevel(string id, int size, int targetLength) {
		Level level = ScriptableObject.CreateInstance<Level>();
		level.ID = id;
		level.levelWidth = size;
		level.levelHeight = size;
		level.targetLength = targetLength;
		return level;
	}

	/// <summary>
	/// Each sprite object gets its SpriteRenderer added before T.
	/// </summary>
	static T Sprite<T>(string name, GameObject parent) where T : Component {
		GameObject go = Obj(name, parent);
		go.AddComponent<SpriteRenderer>();
		return go.AddComponent<T>();
	}

	dfLabel Label(string name, string text, GameObject parent) {
		dfLabel label = Obj(name, parent).AddComponent<dfLabel>();
		label.Text = text;
		labels.Add(label);
		return label;
	}

	TextMesh Text(string name) {
		TextMesh text = Obj(name, null).AddComponent<TextMesh>();
		texts.Add(text);
		return text;
	}

	/// <summary>
	/// Expects tiles in tileNames order: index 0 Vertical, 1 Horizontal, 2 TopLeft, 3 TopRight, 4
	/// BottomLeft, 5 BottomRight.
	/// </summary>
	void SetTiles(SnakeRender render, GameObject[] tiles) {
		render.snakeVertical = tiles[0];
		render.snakeHorizontal = tiles[1];
		render.snakeTopLeft = tiles[2];
		render.snakeTopRight = tiles[3];
		render.snakeBottomLeft = tiles[4];
		render.snakeBottomRight = tiles[5];
	}

	void Make(bool manualBoost) {
		// A fixed screen size keeps the screen points Player computes the same on every run.
		Screen.width = 1280;
		Screen.height = 1080;
		GameObject cameraObject = Obj("Main Camera", null);
		// Orthographic size 10 shows 20 world units from top to bottom, centred on (8, 8).
		cameraObject.transform.position = new Vector3(8, 8, -10);
		camera = cameraObject.AddComponent<Camera>();
		camera.orthographicSize = 10;
		Camera.main = camera;

		// Prefabs: under an inactive root they are not live until instantiated.
		prefabs = Obj("Prefabs", null);
		// Deactivated before any child is added, so no prefab is live at any point.
		prefabs.SetActive(false);
		string[] tileNames = { "Vertical", "Horizontal", "TopLeft", "TopRight", "BottomLeft", "BottomRight" };
		GameObject[] tiles = new GameObject[tileNames.Length];
		for (int i = 0; i < tiles.Length; i++) {
			tiles[i] = Obj("Tile" + tileNames[i], prefabs);
			tiles[i].AddComponent<SpriteRenderer>();
		}
		SnakeColour snakeColour = Colour(new Color(0.2f, 0.8f, 0.2f), new Color(0.1f, 0.5f, 0.1f), new Color(0.9f, 0.9f, 0.1f));
		SnakeColour tongueColour = Colour(new Color(1f, 0.5f, 0.5f), new Color(1f, 0.3f, 0.3f), Color.white);

		GameObject snake = Obj("Snake", prefabs);
		SetTiles(snake.AddComponent<SnakeRender>(), tiles);
		SnakeController controller = snake.AddComponent<SnakeController>();
		controller.snakeColour = snakeColour;
		controller.tongueColour = tongueColour;
		controller.minSnakeLength = 2;
		// Manual mode adds SnakeSpeedControllerManual with factor 2 instead of
		// SnakeSpeedController; the prefab gets one or the other, never both.
		if (manualBoost) {
			snake.AddComponent<SnakeSpeedControllerManual>().factor = 2;
		}
		else {
			snake.AddComponent<SnakeSpeedController>();
		}
		GameObject line = Obj("Line", snake);
		SnakeLineDrawer drawer = line.AddComponent<SnakeLineDrawer>();
		// The Line object renders with the same six tiles as the snake body.
		SetTiles(line.GetComponent<SnakeRender>(), tiles);
		// Stickiness falls from 1 at velocity 0 to 0.5 at velocity 1.
		drawer.cellStickinessByTouchVelocity = Curve(0, 1, 1, 0.5f);

		Wall wall = Sprite<Wall>("Wall", prefabs);
		SpikeArrow arrow = Sprite<SpikeArrow>("SpikeArrow", prefabs);
		FireCell fire = Obj("FireCell", prefabs).AddComponent<FireCell>();
		fire.bgSprite = Obj("Background", fire.gameObject).AddComponent<SpriteRenderer>();
		fire.disableOnBecomeAsh = Obj("Flames", fire.gameObject);

		// Order here matches CellChar's letters: c, x, m, s, then t for the timed pellet.
		Pellet[] pellets = {
			Sprite<PelletColoured>("PelletColoured", prefabs),
			Sprite<PelletExtraSnake>("PelletExtraSnake", prefabs),
			Sprite<PelletMultiplier>("PelletMultiplier", prefabs),
			Sprite<PelletSpeedBoost>("PelletSpeedBoost", prefabs),
			Sprite<PelletTimed>("PelletTimed", prefabs),
		};
		foreach (Pellet pellet in pellets) {
			pellet.eatenAnimeTime = 0.3f;
			pellet.perishedAnimeTime = 0.3f;
			PelletTimed timed = pellet as PelletTimed;
			if (timed != null) {
				// Only the timed pellet gets a Timer child with its own SpriteRenderer.
				timed.timerSprite = Obj("Timer", pellet.gameObject).AddComponent<SpriteRenderer>();
			}
		}

		// The live scene.
		board = Obj("Board", null).AddComponent<Board>();
		board.snakePrefab = snake;
		// With three snakes on the board CanCreateMoreSnakesManually turns false.
		board.maxSnakes = 3;

		// TimeKeeper and ScoreKeeper sit on TextMesh objects, so their text lands in the texts
		// list and shows in Show.
		timeKeeper = Text("TimeKeeper").gameObject.AddComponent<TimeKeeper>();
		Text("ScoreKeeper").gameObject.AddComponent<ScoreKeeper>();

		progression = Obj("ProgressionKeeper", null).AddComponent<ProgressionKeeper>();
		// Two levels per difficulty: easy boards are 10 by 10 with target lengths 6 and 7, medium
		// 14 by 14 and hard 16 by 16, both with target -1.
		progression.easyLevels = new Level[] {
			MakeLevel("EFAAAAAAHBCDEFGHZZZZZZZZAAAAAAAA", 10, 6),
			MakeLevel("EGAAAAAAKHBCDEGHZZZZZZZZAAAAAAAA", 10, 7),
		};
		progression.mediumLevels = new Level[] {
			MakeLevel("FHAAAAAAHCDEFGHIMMMMMMMMAAAAAAAA", 14, -1),
			MakeLevel("FIAAAAAAICDEFGHJMNMNMNMNAAAAAAAA", 14, -1),
		};
		progression.hardLevels = new Level[] {
			MakeLevel("GIAAAAAAJDEFGHIKFFFFFFFFDCDCDCDC", 16, -1),
			MakeLevel("GLAAAAAAKDEFGHJLFGFGFGFGCDCDCDCD", 16, -1),
		};

		GameObject gui = Obj("GUI", null);
		gui.AddComponent<dfGUIManager>().FixedHeight = 720;
		menuTweens = gui.AddComponent<MenuTweens>();
		// Tween sets only the end value's y; Show prints menuTweenOut's y, here -600.
		menuTweens.menuTweenOut = Tween("MenuTweenOut", gui, -600);
		menuTweens.menuTweenIn = Tween("MenuTweenIn", gui, 0);
		menuTweens.voxelLogoTweenOut = Tween("LogoTweenOut", gui, 400);
		menuTweens.voxelLogoTweenIn = Tween("LogoTweenIn", gui, 100);
		menuTweens.infoPanelTweenOut = Tween("InfoPanelTweenOut", gui, 800);
		menuTweens.infoPanelTweenIn = Tween("InfoPanelTweenIn", gui, 0);
		menuTweens.infoButtonTweenOut = Tween("InfoButtonTweenOut", gui, -100);
		menuTweens.infoButtonTweenIn = Tween("InfoButtonTweenIn", gui, 20);
		// Gets the same dfGUIManager created above on this object.
		gui.AddComponent<ModifyTweensForSize>().guiManager = gui.GetComponent<dfGUIManager>();

		mainMenu = gui.AddComponent<MainMenuControl>();
		mainMenu.mainMenu = Obj("MainMenu", gui).AddComponent<dfControl>();
		mainMenu.easyLevelButton = Obj("EasyButton", gui).AddComponent<dfControl>();
		// The label texts are templates holding {0} and {1} placeholders.
		mainMenu.easyLevelProgressionLabel = Label("EasyProgress", "Easy: level {0} of {1}", gui);
		mainMenu.easyLevelCompleteControls = new dfControl[] { Label("EasyComplete", "Easy: all done!", gui) };
		mainMenu.mediumLevelButton = Obj("MediumButton", gui).AddComponent<dfControl>();
		mainMenu.mediumLevelProgressionLabel = Label("MediumProgress", "Medium: level {0} of {1}", gui);
		mainMenu.mediumLevelCompleteControls = new dfControl[] { Label("MediumComplete", "Medium: all done!", gui) };
		mainMenu.hardLevelButton = Obj("HardButton", gui).AddComponent<dfControl>();
		mainMenu.hardLevelProgressionLabel = Label("HardProgress", "Hard: level {0} of {1}", gui);
		mainMenu.hardLevelCompleteControls = new dfControl[] { Label("HardComplete", "Hard: all done!", gui) };
		mainMenu.infoButton = Obj("InfoButton", gui).AddComponent<dfControl>();

		CountdownControl countdown = Obj("Countdown", gui).AddComponent<CountdownControl>();
		countdown.countdownLabel = Label("CountdownLabel", "", gui);
		// Hidden from the start, so Show prints it as "(hidden)" until the countdown shows it.
		countdown.countdownLabel.IsVisible = false;
		countdown.countdownTweens = new dfTweenFloat[] { Obj("CountdownTween", gui).AddComponent<dfTweenFloat>() };

		WallGenerator walls = Obj("WallGenerator", null).AddComponent<WallGenerator>();
		walls.prefab = wall.gameObject;
		// Wall pieces rise from 0 at time 0 to 25 at time 25; line lengths from 1 to 8 over the
		// same range.
		walls.totalWallPieceDistribution = Curve(0, 0, 25, 25);
		walls.lineLengthDistribution = Curve(0, 1, 25, 8);
		SnakeGenerator snakes = Obj("SnakeGenerator", null).AddComponent<SnakeGenerator>();
		snakes.prefab = wall.gameObject;

		LengthKeeper length = Obj("LengthKeeper", gui).AddComponent<LengthKeeper>();
		length.showLengthAsPercOfTarget = true;
		length.completionRadial = Obj("CompletionRadial", gui).AddComponent<dfRadialSprite>();
		length.completionLabel = Label("CompletionLabel", "{0}%", gui);
		length.targetLengthLabel = Label("TargetLengthLabel", "Target: {0}", gui);

		LineEnemySpawner arrows = Obj("LineEnemySpawner", null).AddComponent<LineEnemySpawner>();
		arrows.prefab = arrow.gameObject;
		// Steps between arrows rise from 6 at time 0 to 60 at time 25.
		arrows.stepsBetweenDistribution = Curve(0, 6, 25, 60);
		fireStarter = Obj("FireStarter", null).AddComponent<FireStarter>();
		fireStarter.fireCellPrefab = fire.gameObject;
		FireGenerator fires = Obj("FireGenerator", null).AddComponent<FireGenerator>();
		fires.stepsUntilNextCleanSweep = Curve(0, 10, 25, 40);
		// Clean sweeps go from 10 to 40 steps; fire starts from 4 steps at time 1 to 30 at time
		// 25.
		fires.stepsUntilNextFireStarts = Curve(1, 4, 25, 30);

		foreach (Pellet pellet in pellets) {
			// One maker per pellet prefab, named after its type, e.g. "PelletMakerPelletTimed";
			// each keeps at most one pellet out, with spawn chance going from 0.2 at time 0 to 1
			// at time 4.
			PelletMaker maker = Obj("PelletMaker" + pellet.GetType().Name, null).AddComponent<PelletMaker>();
			maker.prefab = pellet.gameObject;
			maker.maxSpawned = 1;
			maker.chanceOfSpawnPerStep = Curve(0, 0.2f, 4, 1);
		}

		Obj("SnakeInputManager", null).AddComponent<SnakeInputManager>();
		Obj("InputController", null).AddComponent<InputController>();

		tutorial = Obj("Tutorial", null).AddComponent<Tutorial>();
		PremadeBoard premade = ScriptableObject.CreateInstance<PremadeBoard>();
		// An 8 by 8 tutorial board: a three-cell snake at (1, 1) to (1, 3), one wall at (1, 6) and
		// an exit at (7, 4) facing RIGHT. exitCells and exitDirections are parallel arrays, so
		// they must stay the same length.
		premade.boardSize = new Vector2(8, 8);
		premade.snakeCells = new Cell[] { new Cell(1, 1), new Cell(1, 2), new Cell(1, 3) };
		premade.wallCells = new Cell[] { new Cell(1, 6) };
		premade.exitCells = new Cell[] { new Cell(7, 4) };
		premade.exitDirections = new Snake.Direction[] { Snake.Direction.RIGHT };
		tutorial.premadeBoard = premade;
		Obj("BoardExitsControl", null).AddComponent<BoardExitsControl>();

		// Show reads this object's position to decide whether to print the path warning.
		warning = Obj("FinishedPathWarning", null);
		warning.AddComponent<FinishedPathWarning>();
		GameObject marker = Obj("TouchMarker", null);
		rowMarker = Obj("Row", marker);
		rowMarker.AddComponent<SpriteRenderer>();
		columnMarker = Obj("Column", marker);
		columnMarker.AddComponent<SpriteRenderer>();
		// TouchMarker is added only after its Row and Column children exist; Show prints them only
		// while Row is active.
		marker.AddComponent<TouchMarker>();

		GameObject maker2 = Obj("SnakeMaker", null);
		// The snake maker draws with the same six tiles.
		SetTiles(maker2.AddComponent<SnakeRender>(), tiles);
		snakeMaker = maker2.AddComponent<SnakeMaker>();
		snakeMaker.minimumSnakeLength = 3;
		snakeMaker.snakeColourDuringDrawing = tongueColour;
		// A fresh, empty PremadeSnake serves as the slot a drawn snake is saved into.
		snakeMaker.savePremadeSnakeSlot = ScriptableObject.CreateInstance<PremadeSnake>();

		Obj("CheckAllLevelsAreValid", null).AddComponent<CheckAllLevelsAreValid>().tolerance = 2;
		headHunter = Obj("HeadHunter", null).AddComponent<HeadHunter>();
	}

	dfTweenVector3 Tween(string name, GameObject gui, float endY) {
		dfTweenVector3 tween = Obj(name, gui).AddComponent<dfTweenVector3>();
		// Only y is set; x and z stay 0.
		tween.EndValue = new Vector3(0, endY, 0);
		return tween;
	}
}
