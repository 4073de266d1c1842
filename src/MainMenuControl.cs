/*
 * Drives the main menu: per-difficulty progress labels, completion markers, level starts, and
 * sliding the menu and help panel in and out. Start saves each progress label's text as a template
 * with {0} and {1} placeholders, then fills the templates from ProgressionKeeper. Loading a level
 * tweens the menu out, and game over tweens it back in after a delay. While the help panel is
 * open, the three level buttons are not interactive.
 */
using UnityEngine;
using System.Collections;

public class MainMenuControl : SingletonMonoBehaviour<MainMenuControl> {

	public dfControl mainMenu;
	
	public dfControl easyLevelButton;
	public dfLabel easyLevelProgressionLabel;
	public dfControl[] easyLevelCompleteControls;
	/// <summary>
	/// Holds the label text captured in Start. Each update substitutes into this template, because
	/// the label's current text has no placeholders left after the first fill.
	/// </summary>
	string easyLevelLabelText;
	
	public dfControl mediumLevelButton;
	public dfLabel mediumLevelProgressionLabel;
	public dfControl[] mediumLevelCompleteControls;
	string mediumLevelLabelText;
	
	public dfControl hardLevelButton;
	public dfLabel hardLevelProgressionLabel;
	public dfControl[] hardLevelCompleteControls;
	string hardLevelLabelText;
	
	// other buttons
	public dfControl infoButton;

	ProgressionKeeper progressionKeeper;
	MenuTweens menuTweens;
	
	void Start () {
		// Both instances are fetched once here. The Update*Progression methods dereference
		// progressionKeeper, so they need Start to have run first.
		progressionKeeper = SingletonMonoBehaviour<ProgressionKeeper>.Instance;
		menuTweens = SingletonMonoBehaviour<MenuTweens>.Instance;

		easyLevelLabelText = easyLevelProgressionLabel.Text;
		mediumLevelLabelText = mediumLevelProgressionLabel.Text;
		hardLevelLabelText = hardLevelProgressionLabel.Text;

		Board.OnLoadLevel += HandleOnLoadLevel;
		TimeKeeper.OnGameOver += HandleOnGameOver;

		UpdateAllProgression();
	}

	protected override void OnDestroy () {
		base.OnDestroy();
		Board.OnLoadLevel -= HandleOnLoadLevel;
		TimeKeeper.OnGameOver -= HandleOnGameOver;
	}
	
	public void ChangeMainMenuVisibility(bool visibility) {
		if (visibility) {
			ShowMainMenu();
		}
		else {
			HideMainMenu();
		}
	}
	
	public void ShowMainMenu() {
		mainMenu.IsVisible = true;
		mainMenu.IsInteractive = true;
	}
	
	public void HideMainMenu() {
		mainMenu.IsVisible = false;
		mainMenu.IsInteractive = false;
	}
	
	public void UpdateAllProgression() {
		UpdateEasyProgression();
		UpdateMediumProgression();
		UpdateHardProgression();
	}
	
	public void UpdateEasyProgression() {
		
		// When all easy levels are complete, the completion controls are shown and the progress
		// label is hidden, and the reverse when they are not. The label text is refreshed in both
		// cases.
		ChangeEasyCompletionVisibility(progressionKeeper.HasCompletedAllEasyLevels);
		easyLevelProgressionLabel.IsVisible = !progressionKeeper.HasCompletedAllEasyLevels;
		
		string str = easyLevelLabelText;
		// A template such as "Level {0} of {1}", with current level 3 and 10 levels, becomes
		// "Level 3 of 10".
		str = str.Replace("{0}", progressionKeeper.CurrentEasyLevel.ToString());
		str = str.Replace("{1}", progressionKeeper.NumberOfEasyLevels.ToString());
		easyLevelProgressionLabel.Text = str;
	}
	
	public void UpdateMediumProgression() {
		
		ChangeMediumCompletionVisibilty(progressionKeeper.HasCompletedAllMediumLevels);
		mediumLevelProgressionLabel.IsVisible = !progressionKeeper.HasCompletedAllMediumLevels;
		
		string str = mediumLevelLabelText;
		str = str.Replace("{0}", progressionKeeper.CurrentMediumLevel.ToString());
		str = str.Replace("{1}", progressionKeeper.NumberOfMediumLevels.ToString());
		mediumLevelProgressionLabel.Text = str;
	}
	
	public void UpdateHardProgression() {
		ChangeHardCompletionVisibility(progressionKeeper.HasCompletedAllHardLevels);
		hardLevelProgressionLabel.IsVisible = !progressionKeeper.HasCompletedAllHardLevels;
		string str = hardLevelLabelText;
		str = str.Replace("{0}", progressionKeeper.CurrentHardLevel.ToString());
		str = str.Replace("{1}", progressionKeeper.NumberOfHardLevels.ToString());
		hardLevelProgressionLabel.Text = str;
	}
	
	private void ChangeEasyCompletionVisibility(bool visibility) {
		for (int i = 0; i < easyLevelCompleteControls.Length; i++) {
			easyLevelCompleteControls[i].IsVisible = visibility;
		}
	}
	
	private void ChangeMediumCompletionVisibilty(bool visibility) {
		for (int i = 0; i < mediumLevelCompleteControls.Length; i++) {
			mediumLevelCompleteControls[i].IsVisible = visibility;
		}
	}
	
	private void ChangeHardCompletionVisibility(bool visibility) {
		for (int i = 0; i < hardLevelCompleteControls.Length; i++) {
			hardLevelCompleteControls[i].IsVisible = visibility;
		}
	}
	
	/// <summary>
	/// Each StartNext method only forwards its fixed difficulty to
	/// ProgressionKeeper.StartNextLevel.
	/// </summary>
	public void StartNextEasyLevel () {
		progressionKeeper.StartNextLevel (DifficultyLevel.Easy);
	}
	
	public void StartNextMediumLevel () {
		progressionKeeper.StartNextLevel (DifficultyLevel.Medium);
	}
	
	public void StartNextHardLevel () {
		progressionKeeper.StartNextLevel (DifficultyLevel.Hard);
	}
	
	/// <summary>
	/// Also disables the info button while the menu is tweened away. TweenInMainMenu enables it
	/// again.
	/// </summary>
	private void TweenOutMainMenu() {
		menuTweens.menuTweenOut.Play();
		menuTweens.voxelLogoTweenOut.Play();
		menuTweens.infoButtonTweenOut.Play();
		infoButton.IsInteractive = false;
	}
	
	private void TweenInMainMenu() {
		menuTweens.menuTweenIn.Play();
		menuTweens.voxelLogoTweenIn.Play();
		menuTweens.infoButtonTweenIn.Play();
		infoButton.IsInteractive = true;
	}
	
	void HandleOnLoadLevel (string id, Level lvl)
	{
		TweenOutMainMenu ();
	}
	
	void HandleOnGameOver ()
	{
		StartCoroutine(TweenInAfterDelay());
	}
	
	/// <summary>
	/// Waits 1.5 seconds after game over before playing the tween-in animations.
	/// </summary>
	IEnumerator TweenInAfterDelay () {
		yield return new WaitForSeconds(1.5f);
		TweenInMainMenu ();
	}

	/// <summary>
	/// The level buttons are made non-interactive so they cannot be pressed while the info panel is
	/// in. HideHelpMenu restores them.
	/// </summary>
	public void ShowHelpMenu () {
		easyLevelButton.IsInteractive = false;
		mediumLevelButton.IsInteractive = false;
		hardLevelButton.IsInteractive = false;
		menuTweens.infoPanelTweenIn.Play ();
		TweenOutMainMenu();
	}

	public void HideHelpMenu () {
		easyLevelButton.IsInteractive = true;
		mediumLevelButton.IsInteractive = true;
		hardLevelButton.IsInteractive = true;
		menuTweens.infoPanelTweenOut.Play ();
		TweenInMainMenu();
	}

	public void OpenLorneno () {
		Application.OpenURL("http://www.studio.example/community/");
	}
}
