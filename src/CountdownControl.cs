/*
 * Shows one label for the pre-game countdown and for the win, death and tutorial-retry messages,
 * in response to static events from TimeKeeper and Tutorial. Each event starts a coroutine. The
 * coroutine makes the label visible, sets its text, replays every tween in countdownTweens, waits,
 * and then hides the label again.
 */
using UnityEngine;
using System.Collections;

public class CountdownControl : MonoBehaviour {

	public dfLabel countdownLabel;
	public dfTweenFloat[] countdownTweens;

	private int countdownSteps = 3;

	// Use this for initialization
	void Start () {
		// Handlers are added here and removed in OnDestroy, so the static events keep no handler
		// for a destroyed component.
		TimeKeeper.OnStartCountdown += HandleOnStartCountdown;
		TimeKeeper.OnPlayerWon += HandleOnPlayerWon;
		TimeKeeper.OnPlayerDied += HandleOnPlayerDied;
		Tutorial.OnTutorialResetPath += HandleOnTutorialResetPath;
	}

	void OnDestroy () {
		TimeKeeper.OnStartCountdown -= HandleOnStartCountdown;
		TimeKeeper.OnPlayerWon -= HandleOnPlayerWon;
		TimeKeeper.OnPlayerDied -= HandleOnPlayerDied;
		Tutorial.OnTutorialResetPath -= HandleOnTutorialResetPath;
	}

	void HandleOnStartCountdown ()
	{
		// Copied from TimeKeeper so that the numbers shown match the countdownSteps+1 seconds that
		// TimeKeeper waits before starting the game.
		countdownSteps = SingletonMonoBehaviour<TimeKeeper>.Instance.countdownSteps;
		StartCoroutine (ProcessCountdown());
	}

	IEnumerator ProcessCountdown() {
		countdownLabel.IsVisible = true;
		// The count includes zero. With 3 steps the label shows 3, 2, 1 and then Go!, one second
		// each, for four seconds in all.
		for (int c = countdownSteps; c >= 0; c --) {
			countdownLabel.Text = c == 0 ? "Go!" : c.ToString ();
			PlayCountdownTweens();
			yield return new WaitForSeconds(1f);
		}
		countdownLabel.IsVisible = false;
	}
	
	void HandleOnPlayerWon ()
	{
		StartCoroutine (ProcessPlayerWon ());
	}
	
	IEnumerator ProcessPlayerWon() {
		countdownLabel.IsVisible = true;
		countdownLabel.Text = "Success!";
		PlayCountdownTweens();
		yield return new WaitForSeconds(2f);
		countdownLabel.IsVisible = false;
	}
	
	void HandleOnPlayerDied ()
	{
		StartCoroutine (ProcessPlayerDied ());
	}

	IEnumerator ProcessPlayerDied() {
		countdownLabel.IsVisible = true;
		countdownLabel.Text = "Oh no! :c";
		PlayCountdownTweens();
		yield return new WaitForSeconds(2f);
		countdownLabel.IsVisible = false;
	}

	void PlayCountdownTweens() {
		for (int i = 0; i < countdownTweens.Length; i++) {
			countdownTweens[i].Play();
		}
	}

	void HandleOnTutorialResetPath ()
	{
		StartCoroutine (ProcessResetPath ());
	}

	IEnumerator ProcessResetPath () {
		countdownLabel.IsVisible = true;
		countdownLabel.Text = "Try again!";
		PlayCountdownTweens();
		yield return new WaitForSeconds(1.5f);
		countdownLabel.IsVisible = false;
	}

}
