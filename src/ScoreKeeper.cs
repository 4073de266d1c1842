/*
 * Keeps a running score that grows by the snake's scoreMultiplier each time SnakeController
 * reports a segment exited, and shows it on a TextMesh. At game start, the current score moves
 * into lastScore and resets to zero.
 */
using UnityEngine;

public class ScoreKeeper : SingletonMonoBehaviour<ScoreKeeper> {

    public float highScore;
    public float currentScore;
    public float lastScore;

    private TextMesh label;

    private void Start() {
        label = GetComponent<TextMesh>();
        UpdateLabel();
        
        TimeKeeper.OnStartGame += HandleOnStartGame;

        SnakeController.OnSegmentExited += OnSegmentExited;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        TimeKeeper.OnStartGame -= HandleOnStartGame;
        SnakeController.OnSegmentExited -= OnSegmentExited;
    }

    private void HandleOnStartGame() {
        ResetScore();
    }

    public void ResetScore() {
        // The previous round's score is kept before zeroing; for example, ending at 40 leaves
        // lastScore at 40.
        lastScore = currentScore;
        currentScore = 0;
        UpdateLabel();
    }

    private void UpdateLabel() {
        label.text = @"Score: " + currentScore;
    }

    private void OnSegmentExited(SnakeController snake) {
        currentScore += snake.scoreMultiplier;
        UpdateLabel();
    }
}
