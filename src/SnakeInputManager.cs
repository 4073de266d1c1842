/*
 * Gives pointer input to one InputListener at a time. Input is off until TimeKeeper starts the
 * pre-tutorial countdown, and off again after game over. While a listener is active, Update calls
 * its HandleInput every frame until it returns false, then finishes it. A new press, accepted only
 * after a release, chooses a listener in priority order: snake head on the touched cell, then a
 * registered body controller for the snake under the pointer, then a path on that cell, then the
 * nearest snake head.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Input manager for the Snakes
/// </summary>
public class SnakeInputManager : MonoBehaviour {
	private InputListener activeInput;
	private Board board;

	public float snakeDistanceThreshold = 0.5f;

	/// <summary>
	/// Starts true, so no input is handled before the countdown event.
	/// </summary>
	protected bool disableInput = true;

	/// <summary>
	/// Requires the pointer to be lifted before a new listener is chosen, so one held press never
	/// grabs a second listener.
	/// </summary>
	private bool activeInputReleased = true;

	/// <summary>
	/// Holds at most one entry per snake, because RegisterBodyController replaces an existing pair.
	/// </summary>
	private List<KeyValuePair<SnakeController, InputListener>> bodyControllers = new List<KeyValuePair<SnakeController, InputListener>>(); 

	public static event Action OnSnakeInputTakesControl;
	void Awake() {
		TimeKeeper.OnStartCountdownPreTutorial += HandleOnStartGame;
		TimeKeeper.OnGameOver += HandleOnGameOver;
	}

	void OnDestroy() {
		TimeKeeper.OnStartCountdownPreTutorial -= HandleOnStartGame;
		TimeKeeper.OnGameOver -= HandleOnGameOver;
	}

	void HandleOnStartGame () {
		disableInput = false;
		if (OnSnakeInputTakesControl != null) {
			OnSnakeInputTakesControl();
		}
	}

	void HandleOnGameOver() {
		disableInput = true;
		if (activeInput != null) {
			activeInput.FinishHandlingInput();
			activeInput = null;
		}
	}

	void Start() {
		board = SingletonMonoBehaviour<Board>.Instance;
	}

	void HandleOnMenuSystemTakesControl() {
		disableInput = true;
	}

	/// <summary>
	/// Replaces the listener of an already registered snake, or appends a new pair.
	/// </summary>
	public void RegisterBodyController(SnakeController snake, InputListener input) {
		int index = -1;

		for (int i = 0; i < bodyControllers.Count; i++) {
			if (bodyControllers[i].Key == snake) {
				index = i;
				break;
			}
		}

		if (index >= 0) {
			KeyValuePair<SnakeController, InputListener> kvp = new KeyValuePair<SnakeController, InputListener>(snake, input);
			bodyControllers[index] = kvp;
		} else {
			KeyValuePair<SnakeController, InputListener> kvp = new KeyValuePair<SnakeController, InputListener>(snake, input);
			bodyControllers.Add(kvp);
		}
	}

	void Update() {
		if (disableInput) {
			// Finishing here lets a listener that was active when input was disabled resume its
			// own behaviour, such as auto-drawing.
			if (activeInput != null) {
				activeInput.FinishHandlingInput();
				activeInput = null;
			}
			return;
		}
		if (activeInput != null) {
			if (!activeInput.HandleInput()) {
				activeInput.FinishHandlingInput();
				activeInput = null;
			}
		} else {
			if (!InputController.GetInput && !activeInputReleased) {
				activeInputReleased = true;
			}

			if (InputController.GetInput && activeInputReleased) {
				activeInputReleased = false;
				// try to find nearest snake head or path to drawing on
				Cell cell = board.ConvertScreenPositionToCell(InputController.GetInputPosition);
				// A snake head under the pointer wins over any other match.
				SnakeController snake = board.GetSnakeHeadOnCell(cell);
				bool setActive = false;
				if (snake != null) {
					activeInput = snake;
					setActive = true;
				}

				if (!setActive) {
					SnakeController snakeBody = board.GetSnakeOnCell(cell);
					if (snakeBody != null) {
						for (int i = 0; i < bodyControllers.Count; i++) {
							if (bodyControllers[i].Key == snakeBody) {
								activeInput = bodyControllers[i].Value;
								setActive = true;
								break;
							}
						}
					}
				}

				if (!setActive) {
					SnakeLineDrawer path = board.GetSnakePathOnCell(cell);
					if (path != null) {
						activeInput = path;
						setActive = true;
					}
				}

				if (!setActive) {
					SnakeController nearestSnakeHead = board.GetNearestSnakeHeadAroundInput();
					if (nearestSnakeHead != null) {
						activeInput = nearestSnakeHead;
						setActive = true;
					}
				}

				// If nothing matched, no listener is started and the pointer must be released
				// before another try.
				if (activeInput != null) {
					activeInput.BeginHandlingInput();
				}
			}
		}
	}

	/// <summary>
	/// Clears activeInput even if listener is not the active one.
	/// </summary>
	public void ForceManualFinishHandlingInput(InputListener listener) {
		listener.FinishHandlingInput();
		activeInput = null;
	}

	/// <summary>
	/// Finishes any current listener first, so only one is handling input.
	/// </summary>
	public void ForceManualBeginHandlingInput(InputListener listener) {
		if (activeInput != null) {
			ForceManualFinishHandlingInput(activeInput);
		}
		activeInput = listener;
		listener.BeginHandlingInput();
	}
}
