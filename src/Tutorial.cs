/*
 * Runs the tutorial on the scene's one Tutorial object. ShowTutorial sets the running flag, raises
 * OnTutorialStarted, loads the premade board and starts tutorial timing. While the flag is set, a
 * snake exit completes the timing, saves the completed flag and raises OnTutorialEnded. A death
 * instead cancels the timing, raises OnTutorialResetPath and reloads the board with fresh timing.
 */
using UnityEngine;

/// <summary>
/// Shown in place of the first countdown: a premade board with an exit. Leaving through the exit
/// completes it for good; dying puts the board back to try again.
/// </summary>
public class Tutorial : SingletonMonoBehaviour<Tutorial> {
	public const string COMPLETED_SAVE_KEY = "TutorialCompleted";

	public PremadeBoard premadeBoard;

	public static event System.Action OnTutorialStarted;
	public static event System.Action OnTutorialEnded;
	public static event System.Action OnTutorialResetPath;

	private bool tutorialRunning;

	public bool TutorialRunning { get { return tutorialRunning; } }

	public static bool HasCompletedTutorial {
		// A key that was never saved reads as 0, so a fresh install counts as not completed.
		get { return PlayerPrefs.GetInt(COMPLETED_SAVE_KEY, 0) == 1; }
	}

	public static void FindInstanceAndShowTutorial() {
		Instance.ShowTutorial();
	}

	void Start() {
		SnakeController.OnExitted += HandleOnExitted;
		SnakeController.OnDied += HandleOnDied;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		SnakeController.OnExitted -= HandleOnExitted;
		SnakeController.OnDied -= HandleOnDied;
	}

	public void ShowTutorial() {
		tutorialRunning = true;
		if (OnTutorialStarted != null) {
			OnTutorialStarted();
		}
		Board.Instance.LoadPremadeLevel(premadeBoard);
		TimeKeeper.Instance.StartTutorialGame();
	}

	void HandleOnExitted(SnakeController snake) {
		// The handlers stay subscribed for the object's whole life, so exits and deaths in
		// ordinary games must be ignored here.
		if (!tutorialRunning) {
			return;
		}
		TimeKeeper.Instance.CompleteTutorialGame();
		PlayerPrefs.SetInt(COMPLETED_SAVE_KEY, 1);
		PlayerPrefs.Save();
		tutorialRunning = false;
		if (OnTutorialEnded != null) {
			OnTutorialEnded();
		}
	}

	void HandleOnDied(SnakeController snake) {
		if (!tutorialRunning) {
			return;
		}
		TimeKeeper.Instance.CancelTutorialGame();
		if (OnTutorialResetPath != null) {
			OnTutorialResetPath();
		}
		Board.Instance.LoadPremadeLevel(premadeBoard);
		TimeKeeper.Instance.StartTutorialGame();
	}
}
