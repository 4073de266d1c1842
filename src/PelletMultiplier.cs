/*
 * When eaten, multiplies the eater's scoreMultiplier by multiplierFactor and then adds
 * multiplierAddition; for example, 1.5 with the defaults of 10 and 0 becomes 15.
 */
using UnityEngine;

public class PelletMultiplier : Pellet {

    public float multiplierAddition = 0;
    public float multiplierFactor = 10;

    public override void BecomeEaten(SnakeController eatenBy) {      
        eatenBy.scoreMultiplier *= multiplierFactor;
        eatenBy.scoreMultiplier += multiplierAddition;

        base.BecomeEaten(eatenBy);
    }
}
