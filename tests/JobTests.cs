using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// One test per job of JOBS.md, played through the scene as a player would.
/// </summary>
public class JobTests : SceneTest {
	[Fact]
	public void Job01_MainMenuShowsSavedProgressHelpLinkAndClearing() {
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
		Assert.True(Application.QuitRequested);
		Restart(false);
		Assert.Equal("Easy: level 1 of 2", Label("EasyProgress"));
		Assert.Equal("Medium: level 1 of 2", Label("MediumProgress"));
	}

	[Fact]
	public void Job02_NextLevelLoadsFromItsIdAndCountsDown() {
		PlayerPrefs.SetInt(Tutorial.COMPLETED_SAVE_KEY, 1);
		Run("press MainMenuControl.StartNextEasyLevel");
		Assert.Contains("Menu: out", player.Show());
		Assert.Contains("Board EFAAAAAAHBCDEFGHZZZZZZZZAAAAAAAA", player.Show());
		Assert.Equal(7, Find('#').Count);
		Assert.Equal(new List<Cell> { new Cell(4, 5) }, Find('H'));
		Assert.Equal(3, Find('o').Count);
		List<string> shown = new List<string>();
		for (int i = 0; i < 4; i++) {
			shown.Add(Label("CountdownLabel"));
			Run("wait 1");
		}
		Assert.Equal(new[] { "3", "2", "1", "Go!" }, shown);
		Assert.Null(Label("CountdownLabel"));
		Assert.Equal("Target: 6", Label("TargetLengthLabel"));
		Assert.Equal("66%", Label("CompletionLabel"));
		Run("wait 1");
		Assert.InRange(Seconds(), 0.9f, 1.1f);
	}

	[Fact]
	public void Job03_TutorialFirstTimeRetriesOnDeathAndCompletesByTheExit() {
		Run("press MainMenuControl.StartNextEasyLevel");
		Assert.Null(Label("CountdownLabel"));
		Assert.Equal(new List<Cell> { new Cell(7, 4) }, Find('E'));
		Assert.Equal(new List<Cell> { new Cell(1, 6) }, Find('#'));
		Run("wait 1.2");
		Assert.Equal(new List<Cell> { new Cell(1, 5) }, Find('H'));
		Run("wait 1");
		Assert.Equal("Try again!", Label("CountdownLabel"));
		Assert.Equal(new List<Cell> { new Cell(1, 3) }, Find('H'));
		Assert.Equal(2, Find('o').Count);
		Run("down 1 3", "move 1 4", "move 4 4", "move 7 4", "up", "wait 7");
		Assert.Empty(Find('H'));
		Assert.Equal(1, PlayerPrefs.GetInt(Tutorial.COMPLETED_SAVE_KEY));
		Assert.False(PlayerPrefs.HasKey(ProgressionKeeper.EASY_SAVE_KEY));
		Assert.Equal("Easy: level 1 of 2", Label("EasyProgress"));
		Assert.Contains("Menu: in", player.Show());
	}
}
