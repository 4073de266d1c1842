/*
 * Input-driven variant. SpeedUp only banks boost time, and that time is spent while input is held
 * after BeginHandlingInput. Releasing input or using up the time restores moveSpeed.
 */
using UnityEngine;

public class SnakeSpeedControllerManual : SnakeSpeedController, InputListener {

	public float factor = -1;
	protected bool applyingSpeedup = false;

	/// <summary>
	/// Registers this controller with the scene's SnakeInputManager for the snake on the same
	/// object. No level values are read here.
	/// </summary>
	void Start () {
		snake = gameObject.GetComponent<SnakeController>();
		SnakeInputManager snakes = FindObjectOfType(typeof(SnakeInputManager)) as SnakeInputManager;
		snakes.RegisterBodyController(snake, this);
	}
	
	public override void Update () {
		if (speedUpTimeRemaining > 0 && applyingSpeedup) {
			speedUpTimeRemaining -= SingletonMonoBehaviour<TimeKeeper>.Instance.deltaTime;
			snake.currentSpeed = moveSpeed / factor;
		}
		// Applies once the banked time runs out during a boost. Any leftover negative time stays
		// and reduces the next banked amount.
		if (speedUpTimeRemaining <= 0 && applyingSpeedup) {
			CancelSpeedBoost();
		}
	}

	public override void SpeedUp(float factor, float time) {
		speedUpTimeRemaining += time;
	}

	public bool BeginHandlingInput () {
		applyingSpeedup = true;
		return true;
	}
	
	public bool FinishHandlingInput () {
		CancelSpeedBoost();
		return false;
	}
	
	public bool HandleInput () {
		if (!InputController.GetInput) {
			CancelSpeedBoost();
			return false;
		}
		return applyingSpeedup;
	}

	private void CancelSpeedBoost() {
		snake.currentSpeed = moveSpeed;
		applyingSpeedup = false;
	}

}
