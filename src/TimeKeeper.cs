/*
 * Acts as the central game clock. It runs the countdown then starts the game, tracks elapsed time
 * against an optional limit, and splits time into steps with quarter, half, three-quarter and
 * full-step events. Time advances only while a game is running, through the deltaTime property
 * that other components use as their clock. A snake completion ends the game as a win; time-up or
 * GameOver ends it as a death. Either way the game stops and the board is reset before a new start
 * is allowed.
 */
using UnityEngine;
using System.Collections;

public class TimeKeeper : SingletonMonoBehaviour<TimeKeeper> {
	
	public float stepDuration = 0.5f;
	public bool applyTimeLimit = true;
	public float gameLength = 120; // seconds

	private float quarterStep, halfStep, threeQuarterStep;
	protected float timeSinceLastStep;
	protected int stepCount;
	public float timeElapsed;

	private TextMesh label;

	private bool _gameRunning;
	public bool readyToStartGame { get { return _readyToStartGame; } }
	public bool gameRunning { get { return _gameRunning; } }

	private float _deltaTime;
	/// <summary>
	/// Returns zero while no game is running, so anything timed with it, such as steps and speed
	/// boosts, pauses between games.
	/// </summary>
	public float deltaTime { 
		get { 
			if (_gameRunning) {
				_deltaTime = Time.deltaTime;
			}
			else {
				_deltaTime = 0;
			}
			return _deltaTime; 
		} 
	}

	public int countdownSteps = 3;

	public static event System.Action OnStartGame;
	public static event System.Action OnGameOver;
	public static event System.Action OnPlayerWon;
	public static event System.Action OnPlayerDied;

	public static event System.Action OnQuarterStep;
	public static event System.Action OnHalfStep;
	public static event System.Action OnThreeQuarterStep;
	public static event System.Action OnFullStep;

	public static event System.Action OnStartCountdownPreTutorial;
	public static event System.Action OnStartCountdown;

	private bool _readyToStartGame = true;

	/// <summary>
	/// Records which step event fired last in the current step: -1 for none, 0 for quarter, 1 for
	/// half, 2 for three-quarter.
	/// </summary>
	private int lastFiredEvent = -1;

	void Start () {
		label = GetComponent<TextMesh>();
		UpdateLabel();
		// With stepDuration 0.5, the thresholds are 0.125, 0.25 and 0.375 seconds. They are
		// computed once here.
		quarterStep = stepDuration / 4f;
		halfStep = stepDuration / 4f * 2;
		threeQuarterStep = stepDuration / 4f * 3;

		LengthKeeper.OnSnakeComplete += HandleOnSnakeComplete;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		LengthKeeper.OnSnakeComplete -= HandleOnSnakeComplete;
	}

	public void StartGameCountdown() {
		StartCoroutine (ProcessStartGameCountdown ());
	}
	
	IEnumerator ProcessStartGameCountdown () {

		if (OnStartCountdownPreTutorial != null) {
			OnStartCountdownPreTutorial();
		}

		// Until the tutorial is completed, the tutorial is shown instead and the coroutine ends
		// without starting a game.
		if (!Tutorial.HasCompletedTutorial) {
			Tutorial.FindInstanceAndShowTutorial();
			yield break;
		}

		if (OnStartCountdown != null) {
			OnStartCountdown();
		}
		
		// Waits one second per countdown number plus one for "Go!": 3 steps wait 4 seconds,
		// matching CountdownControl's display.
		yield return new WaitForSeconds (countdownSteps+1);
		StartGame ();

	}

	public void StartGame () {
		if (OnStartGame != null) {
			OnStartGame ();
		}
		timeElapsed = 0;
		_gameRunning = true;
		_readyToStartGame = false;
		UpdateLabel ();
	}

	public void StartTutorialGame() {
		timeElapsed = 0;
		_gameRunning = true;
		_readyToStartGame = false;
		UpdateLabel ();
	}

	public void CancelTutorialGame() {
		timeElapsed = 0;
		_gameRunning = false;
		_readyToStartGame = true;
		UpdateLabel ();
	}

	public void CompleteTutorialGame() {
		HandleOnSnakeComplete ();
	}
	
	// Update is called once per frame
	void Update () {
		UpdateGameTime();
		UpdateStep();
		UpdateLabel();
	}

	private void UpdateGameTime() {
		if (_gameRunning) {
			timeElapsed += deltaTime;
		}

		if (_gameRunning && applyTimeLimit && timeElapsed >= gameLength) {
			TimeUp ();
		}
	}

	private void UpdateStep () {
		timeSinceLastStep += deltaTime;

		// At most one event fires per frame, so a long frame catches up over the following frames.
		switch (lastFiredEvent) {
		case -1:
			if (timeSinceLastStep >= quarterStep) {
				lastFiredEvent = 0;
				if (OnQuarterStep != null) {
					OnQuarterStep ();
				}
			}
			break;
		case 0:
			if (timeSinceLastStep >= halfStep) {
				lastFiredEvent = 1;
				if (OnHalfStep != null) {
					OnHalfStep ();
				}
			}
			break;
		case 1:
			if (timeSinceLastStep >= threeQuarterStep) {
				lastFiredEvent = 2;
				if (OnThreeQuarterStep != null) {
					OnThreeQuarterStep ();
				}
			}
			break;
		case 2:
			if (timeSinceLastStep >= stepDuration) {
				// Subtracting instead of zeroing keeps the overshoot, so steps do not drift: 0.52
				// seconds after a 0.5 step leaves 0.02.
				timeSinceLastStep -= stepDuration;
				lastFiredEvent = -1;
				stepCount ++;
				if (OnFullStep != null) {
					OnFullStep ();
				}
			}
			break;
		}
		
	}

	private void UpdateLabel () {
		label.text = "Time: " + timeElapsed;
	}

	public void GameOver () {
		TimeUp ();
	}

	void HandleOnSnakeComplete () {
		// The _gameRunning checks let only the first ending fire its events. Later calls only
		// restart the reset coroutine.
		if (OnPlayerWon != null && _gameRunning) {
			OnPlayerWon();
		}

		if (OnGameOver != null && _gameRunning) {
			OnGameOver();
		}

		_gameRunning = false;
		StartCoroutine (ResetAfterTime ());
	}


	private void TimeUp () {
		if (OnPlayerDied != null && _gameRunning) {
			OnPlayerDied();
		}
		
		if (OnGameOver != null && _gameRunning) {
			OnGameOver();
		}

		_gameRunning = false;
		StartCoroutine (ResetAfterTime ());
	}

	/// <summary>
	/// One second after the game ends, the board is reset over one second. One second after that, a
	/// new game may start.
	/// </summary>
	IEnumerator ResetAfterTime () {
		yield return new WaitForSeconds(1f);
		SingletonMonoBehaviour<Board>.Instance.Reset (1f);
		yield return new WaitForSeconds(1f);
		_readyToStartGame = true;
	}

}
