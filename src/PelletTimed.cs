/*
 * Pellet that perishes once more than timeToLive seconds of TimeKeeper time have passed. Over the
 * same span, a timer sprite tweens its y scale down to zero.
 */
using UnityEngine;

public class PelletTimed : Pellet {
	public float timeToLive = 5;
	private float aliveElapsed = 0;
	public SpriteRenderer timerSprite;

    public void Start() {
        Go.to(timerSprite.transform, timeToLive, new GoTweenConfig().scale(new Vector3(1, 0, 1)).setEaseType(GoEaseType.Linear));
    }

    public override void BecomeEaten(SnakeController eatenBy) {
        base.BecomeEaten(eatenBy);
    }

    public void Update() {
    	aliveElapsed += TimeKeeper.Instance.deltaTime;
    	if (aliveElapsed > timeToLive) {
            BecomePerished();
    	}
    }
}
