/*
 * Static helpers that merge the left mouse button and touch input into held, down, up and position
 * queries; for touch, only the first touch is read.
 */
using UnityEngine;

public class InputController : SingletonMonoBehaviour<InputController> {

  public static bool GetInput {
    get { 
      return Input.GetMouseButton(0) || Input.touches.Length > 0;
    }
  }
  
  public static bool GetInputDown {
    get { 
      bool mouseDown = Input.GetMouseButtonDown(0);
      // The length is checked first because Input.touches is empty when nothing touches the
      // screen, and indexing [0] would throw.
      bool touchesDown = Input.touches.Length > 0 ? Input.touches[0].phase == TouchPhase.Began : false;
      return mouseDown || touchesDown;
    }
  }
  
  public static bool GetInputUp {
    get { 
      bool mouseUp = Input.GetMouseButtonUp(0);
      bool touchesUp = Input.touches.Length > 0 ? Input.touches[0].phase == TouchPhase.Ended : false;
      return mouseUp || touchesUp; 
    }
  }
  
  public static Vector2 GetInputPosition {
    get {
      // When a touch exists, its position wins over the mouse position.
      if (Input.touches.Length > 0) {
        return Input.touches[0].position;
      }
      return Input.mousePosition;
    }
  }

}
