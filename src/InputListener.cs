/// <summary>
/// Something SnakeInputManager can hand the pointer to: begun on grab, fed each frame while
/// HandleInput returns true, then finished.
/// </summary>
public interface InputListener {
	bool BeginHandlingInput();
	bool FinishHandlingInput();
	bool HandleInput();
}
