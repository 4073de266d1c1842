/*
 * Keeps a 1-based next-level number for each difficulty, loads and saves these numbers with
 * PlayerPrefs, and uses them to pick levels from the matching inspector array. StartNextLevel
 * records the chosen difficulty, loads the level on the Board and starts the TimeKeeper countdown.
 * A PlayerWon event outside the tutorial advances the number for the recorded difficulty,
 * refreshes the main menu and saves; GameOver clears the recorded difficulty. A difficulty counts
 * as complete once its number is past its array length.
 */
using UnityEngine;

public class ProgressionKeeper : SingletonMonoBehaviour<ProgressionKeeper> {
    public const string EASY_SAVE_KEY = "ProgressionEasy";
    public const string MEDIUM_SAVE_KEY = "ProgressionMedium";
    public const string HARD_SAVE_KEY = "ProgressionHard";
    public const int STARTING_LENGTH = 20;

    private DifficultyLevel currentDifficultyLevel;

    /// <summary>
    /// Each holds the 1-based number of the next level to play; Length + 1 means every level of
    /// that difficulty is done, so with 5 easy levels a value of 6 means complete.
    /// </summary>
    private int currentEasyLevel = 1;
    private int currentMediumLevel = 1;
    private int currentHardLevel = 1;

    public Level[] easyLevels;
    public Level[] mediumLevels;
    public Level[] hardLevels;

    public int CurrentEasyLevel {
        get { return currentEasyLevel; }
    }
    public int CurrentMediumLevel {
        get { return currentMediumLevel; }
    }
    public int CurrentHardLevel {
        get { return currentHardLevel; }
    }

    public DifficultyLevel CurrentDifficultyLevel {
        get { return currentDifficultyLevel; }
    }

    public int NumberOfEasyLevels {
        get { return easyLevels.Length; }
    }
    public int NumberOfMediumLevels {
        get { return mediumLevels.Length; }
    }
    public int NumberOfHardLevels {
        get { return hardLevels.Length; }
    }

    public bool HasCompletedAllEasyLevels {
        get { return CurrentEasyLevel > NumberOfEasyLevels; }
    }
    public bool HasCompletedAllMediumLevels {
        get { return CurrentMediumLevel > NumberOfMediumLevels; }
    }
    public bool HasCompletedAllHardLevels {
        get { return CurrentHardLevel > NumberOfHardLevels; }
    }

    /// <summary>
    /// Subscribing and loading happen in Awake, so the saved numbers are in place before other
    /// objects' Start methods run.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        TimeKeeper.OnGameOver += HandleOnGameOver;
        TimeKeeper.OnPlayerWon += HandleOnPlayerWon;
        LoadProgression();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        TimeKeeper.OnGameOver -= HandleOnGameOver;
        TimeKeeper.OnPlayerWon -= HandleOnPlayerWon;
    }

    public void ClearProgression() {
        // Deletes every PlayerPrefs key, not only the three progression keys, then quits the
        // application; in the editor, Application.Quit has no effect.
        PlayerPrefs.DeleteAll();
        Application.Quit();
    }

    public void LoadProgression() {
        // A missing key defaults to 1, the first level.
        currentEasyLevel = PlayerPrefs.GetInt(EASY_SAVE_KEY, 1);
        currentMediumLevel = PlayerPrefs.GetInt(MEDIUM_SAVE_KEY, 1);
        currentHardLevel = PlayerPrefs.GetInt(HARD_SAVE_KEY, 1);
    }
    
    public void SaveProgression() {
        PlayerPrefs.SetInt(EASY_SAVE_KEY, CurrentEasyLevel);
        PlayerPrefs.SetInt(MEDIUM_SAVE_KEY, CurrentMediumLevel);
        PlayerPrefs.SetInt(HARD_SAVE_KEY, CurrentHardLevel);

        PlayerPrefs.Save();
    }

    public bool StartNextLevel(DifficultyLevel difficulty) {
        // A finished difficulty returns false and changes nothing. None never counts as finished,
        // so it goes on to get a null level below.
        if (HasCompletedAllLevelsOfDifficulty(difficulty))
            return false;

        // Recorded before loading so that HandleOnPlayerWon later knows which counter to advance.
        currentDifficultyLevel = difficulty;
        Level level = GetNextLevelOfDifficulty(difficulty);

        if (level == null) {
            Debug.LogError("Attempting to start a level which is returning as null!\nDifficulty: " + difficulty.ToString());
            return false;
        }

        Board.Instance.LoadLevel(level.ID, level);
        TimeKeeper.Instance.StartGameCountdown();

        return true;
    }
    
    public Level GetNextLevelOfDifficulty(DifficultyLevel difficulty) {
        switch(difficulty) {
            case DifficultyLevel.Easy:
                if (!HasCompletedAllEasyLevels)
                    return easyLevels[CurrentEasyLevel - 1];
                break;
            case DifficultyLevel.Medium:
                if (!HasCompletedAllMediumLevels)
                    return mediumLevels[CurrentMediumLevel - 1];
                break;
            case DifficultyLevel.Hard:
                if (!HasCompletedAllHardLevels)
                    return hardLevels[CurrentHardLevel - 1];
                break;
        }

        return null;
    }

    private void HandleOnGameOver() {
        // With the difficulty cleared, a later win advances no counter until StartNextLevel
        // records a difficulty again.
        currentDifficultyLevel = DifficultyLevel.None;
    }

    private void HandleOnPlayerWon() {
        // Wins during the tutorial neither advance progression nor save.
        if (Tutorial.Instance.TutorialRunning)
            return;
        switch(currentDifficultyLevel) {
            case DifficultyLevel.Easy:
                currentEasyLevel++;
                break;
            case DifficultyLevel.Medium:
                currentMediumLevel++;
                break;
            case DifficultyLevel.Hard:
                currentHardLevel++;
                break;
        }
        MainMenuControl.Instance.UpdateAllProgression();
        SaveProgression();
    }

    public bool HasCompletedAllLevelsOfDifficulty(DifficultyLevel difficulty) {
        switch(difficulty) {
            case DifficultyLevel.Easy:
                return HasCompletedAllEasyLevels;
            case DifficultyLevel.Medium:
                return HasCompletedAllMediumLevels;
            case DifficultyLevel.Hard:
                return HasCompletedAllHardLevels;
            default:
                // None, or any other value, is reported as not complete.
                return false;
        }
    }
}
