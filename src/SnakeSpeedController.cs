/*
 * Sets a snake's speed from the loaded level's normal speed. SpeedUp sets currentSpeed to
 * moveSpeed / factor and adds time, which counts down on TimeKeeper's game clock.
 */
using UnityEngine;

public class SnakeSpeedController : MonoBehaviour {

	public float moveSpeed = 0.5f;
	public float boostFactor = 2f;
	public float boostTime = 5f;

	protected float speedUpTimeRemaining;

	protected SnakeController snake;

	void Start () {
		snake = gameObject.GetComponent<SnakeController>();
		Level lvl = SingletonMonoBehaviour<Board>.Instance.GetLoadedLevel;
		moveSpeed = lvl.normalSpeed;
		boostFactor = lvl.boostFactor;
		boostTime = lvl.boostTime;
	}

	
	public virtual void Update () {
		speedUpTimeRemaining -= SingletonMonoBehaviour<TimeKeeper>.Instance.deltaTime;
		// Speed is not restored while the snake is exiting the board.
		if (speedUpTimeRemaining <= 0 && !snake.exittingBoard) {
			snake.currentSpeed = moveSpeed;
			speedUpTimeRemaining = 0;
		}
	}

	public virtual void SpeedUp(float factor, float time) {
		speedUpTimeRemaining += time;
		// Repeated boosts add their time. With factor 2 and moveSpeed 0.5, currentSpeed becomes
		// 0.25.
		snake.currentSpeed = moveSpeed / factor;
	}

	public void SpeedUp() {
		SpeedUp(boostFactor, boostTime);
	}

}
