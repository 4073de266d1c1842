/*
 * Pellet bound to the colour of a randomly chosen snake on the board. Only a snake of that colour
 * can eat it, and it perishes when a snake of that colour dies or starts exiting.
 */
using UnityEngine;

public class PelletColoured : Pellet {

    private SpriteRenderer sprite;
    public SnakeColour colour;

    public void Start() {
        ChooseColour();
        SetColour(colour);
        SnakeController.OnDied += HandleOnSnakeGone;
        SnakeController.OnStartedExitting += HandleOnSnakeGone;
    }

    private void OnDisable() {
        SnakeController.OnDied -= HandleOnSnakeGone;
        SnakeController.OnStartedExitting -= HandleOnSnakeGone;
    }

    private void HandleOnSnakeGone(SnakeController snake) {
        if (snake.snakeColour == colour)
            BecomePerished();
    }

    public void ChooseColour() {
        SnakeController snake = Board.Instance.snakes.RandomItem();
        // With no snake picked, the pellet perishes at once and colour keeps its inspector value
        // for SetColour.
        if (snake == null) {
            BecomePerished();
        }
        else {
            colour = snake.snakeColour;
        }
    }
    
    public void SetColour(SnakeColour colour) {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        sprite.color = colour.pelletColour;
    }

    public override void BecomeEaten(SnakeController eatenBy) {
        // The pellet turns half transparent before the base method's tween scales it up.
        GetComponent<SpriteRenderer>().SetAlpha(0.5f);
        base.BecomeEaten(eatenBy);
    }

    public override bool CanBeEatenBy(SnakeController snake) {
        return (snake.snakeColour == colour);
    }
}
