/*
 * Tracks the combined length of all snakes on the board against a target length and writes both to
 * UI labels. The target comes from the loaded Level when that level sets a positive one; otherwise
 * it is derived from the board's free cells and characters of the level ID. Labels refresh on
 * snake spawn, snake growth and game start. When the percentage display is on, reaching 100
 * percent raises OnSnakeComplete.
 */
using UnityEngine;
using System.Collections.Generic;

public class LengthKeeper : SingletonMonoBehaviour<LengthKeeper> {
    /// <summary>
    /// Sum of snakeLength over board.snakes, recomputed from zero by CheckLength on every label
    /// refresh.
    /// </summary>
    public int currentTotalLength;
    /// <summary>
    /// Set at game start to the board's cell count minus one; for example, a 20 by 20 board gives
    /// 399.
    /// </summary>
    protected int maxPossibleLength;
    public int targetLength;

    protected Board board;

    public bool showLengthAsPercOfTarget = false;

    public dfRadialSprite completionRadial;
    public dfLabel completionLabel;
    public dfLabel targetLengthLabel;
    /// <summary>
    /// The labels' starting texts, kept as templates with a {0} placeholder so that each refresh
    /// substitutes into the template rather than into text that was already replaced.
    /// </summary>
    private string completionLabelText;
    private string targetLengthText;

    private void Start() {
        completionLabelText = completionLabel.Text;
        targetLengthText = targetLengthLabel.Text;
        SnakeController.OnGrew += HandleOnGrew;
        SnakeController.OnSpawned += HandleOnSpawned;

        TimeKeeper.OnStartGame += HandleOnStartGame;
        Board.OnLoadLevel += HandleOnLoadLevel;
        board = Board.Instance;
        UpdateLabel();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        SnakeController.OnGrew -= HandleOnGrew;
        SnakeController.OnSpawned -= HandleOnSpawned;
        TimeKeeper.OnStartGame -= HandleOnStartGame;
        Board.OnLoadLevel -= HandleOnLoadLevel;
    }

    /// <summary>
    /// Only a positive targetLength on the Level is used; the Level default of -1, or zero, falls
    /// back to a target derived from the board.
    /// </summary>
    private void HandleOnLoadLevel(string levelID, Level level) {
        if (level.targetLength > 0)
            targetLength = level.targetLength;
        else
            DecideOnTargetLength();
    }
    
    public static event System.Action OnSnakeComplete;

    private void HandleOnSpawned(SnakeController snake) {
        UpdateLabel();
    }

    private void HandleOnGrew(SnakeController snake) {
        UpdateLabel();
    }

    private void CheckLength() {
        currentTotalLength = 0;
        List<SnakeController> snakes = board.snakes;
        foreach (SnakeController snake in snakes) {
            currentTotalLength += snake.snakeLength;
        }
    }

    private void HandleOnStartGame() {
        maxPossibleLength = board.width * board.height - 1;
        UpdateLabel();
    }

    private void DecideOnTargetLength() {
        int totalWallCells = board.walls.nonDefaultCount;
        int totalCells = board.width * board.height;
        int totalPossibleLength = (totalCells - totalWallCells);

        // Index values come from the first eight characters of the loaded level ID, using
        // WallGenerator's ToIndexInt; WallGenerator itself reads its wall data from the characters
        // after those eight.
        WallGenerator wallGenerator = GameObject.Find("WallGenerator").GetComponent<WallGenerator>();
        // Substring(0, 8) throws if the level ID is shorter than eight characters.
        string subStr = board.loadedLevelID.Substring(0, 8);
        char[] chars = subStr.ToCharArray();
        int numberOfLineConfigs = wallGenerator.ToIndexInt(chars[0]);
        int lengthDistribution = wallGenerator.ToIndexInt(chars[1]);
        int lineDirDistribution = wallGenerator.ToIndexInt(chars[3]);

        // Example: 100 free cells and index values 2, 1 and 3 give 60 - 2 - 4 - 6 = 48, capped to
        // 30 below, and kept one above the snake's starting length, which chars[0] also gives.
        targetLength = Mathf.RoundToInt(totalPossibleLength * 0.6f) - numberOfLineConfigs - 4 * lengthDistribution - 2 * lineDirDistribution;
        targetLength = Mathf.Max(Mathf.Min(targetLength, 30), numberOfLineConfigs + 1);
        Debug.Log("target len = " + targetLength + " tote poss " + totalPossibleLength + " totalCells=" + totalCells);
    }

    private void UpdateLabel() {
        // Check the actual length now
        CheckLength();
        // Update our labels
        if (showLengthAsPercOfTarget) {
            // Example: a total length of 12 against a target of 48 gives 25 percent and a radial
            // fill of 0.25.
            float percentAchieved = ((float)currentTotalLength / (float)targetLength) * 100;
            completionLabel.Text = completionLabelText.Replace("{0}", Mathf.Floor(percentAchieved).ToString());
            completionRadial.FillAmount = (float)currentTotalLength / (float)targetLength;
            // The event fires on every refresh that finds the floored percentage at or above 100,
            // not only the first time.
            if (Mathf.Floor(percentAchieved) >= 100 && OnSnakeComplete != null)
                OnSnakeComplete();
        }
        else {
            // With the percentage display off, the completion label is blanked and the radial fill
            // is left as it was.
            completionLabel.Text = string.Empty;
        }
        targetLengthLabel.Text = targetLengthText.Replace("{0}", targetLength.ToString());
    }
}
