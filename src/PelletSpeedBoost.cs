/*
 * Timed pellet that calls SpeedUp on the eater's SnakeSpeedController before the normal eaten
 * handling.
 */
using UnityEngine;

public class PelletSpeedBoost : PelletTimed {

    public override void BecomeEaten(SnakeController eatenBy) {      
        eatenBy.GetComponent<SnakeSpeedController>().SpeedUp();
        base.BecomeEaten(eatenBy);
    }
}
