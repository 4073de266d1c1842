/*
 * Shows a pulsing marker at a snake's head when SnakeController raises OnAboutToFinishPath, then
 * hides it by moving it far away. Start hides it at once. Each new warning stops any pending hide,
 * so the latest warning always gets its full 0.9 seconds.
 */
using UnityEngine;
using System.Collections;

public class FinishedPathWarning : MonoBehaviour {

    private void Start() {
        SnakeController.OnAboutToFinishPath += HandleOnFinishedPath;
        StartCoroutine( DisappearAfterSeconds(0) );
    }

    private void OnDestroy() {
        SnakeController.OnAboutToFinishPath -= HandleOnFinishedPath;
    }

    private void HandleOnFinishedPath(SnakeController snake) {
        AppearAtSnakePos(snake.Head());
    }

    private void AppearAtSnakePos(Cell cell) {
        gameObject.transform.position = Board.Instance.CellPositionToBoardPosition(cell);
        gameObject.setlz(-1f);
        transform.localScale = Vector3.one;
        // Six ping-pong iterations of 0.15 seconds last 0.9 seconds, which matches the delay
        // before the marker hides.
        Go.to(transform, 0.15f, new GoTweenConfig().scale(2.2f).setEaseType(GoEaseType.ExpoInOut).setIterations(6, GoLoopType.PingPong));
        StopAllCoroutines();
        StartCoroutine( DisappearAfterSeconds(0.9f) );
    }

    private IEnumerator DisappearAfterSeconds(float afterTime) {
        if (afterTime > 0) {
            yield return new WaitForSeconds(afterTime);
        }
        // The marker is moved far off the board rather than deactivated, so its GameObject stays
        // active and can still run coroutines for the next warning.
        gameObject.transform.position = new Vector3(int.MaxValue, int.MaxValue, int.MaxValue);
        yield return null;
    }
}
