/*
 * Pellet that, when eaten, spawns a new snake of snakeLength cells on a random board cell before
 * the normal eaten handling.
 */
using UnityEngine;

public class PelletExtraSnake : Pellet {

    public int snakeLength = 5;

    public override void BecomeEaten(SnakeController eatenBy) {      
        Board.Instance.CreateNewSnakeOnRandomCell(snakeLength, Snake.Direction.INVALID);
        base.BecomeEaten(eatenBy);
    }
}
