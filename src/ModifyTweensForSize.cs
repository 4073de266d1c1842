/*
 * Scales the end value of every Vector3 tween on this object and its children, once, by screen
 * height divided by the GUI manager's fixed height.
 */
using UnityEngine;

public class ModifyTweensForSize : MonoBehaviour {

	public dfGUIManager guiManager;
	private float scaleFactor;
	private float screenSize;

	void Start () {
		screenSize = guiManager.FixedHeight;
		ModifyTweens();
	}

	void Update () {
		scaleFactor = Screen.height / screenSize;
	}

	void ModifyTweens () {
		scaleFactor = Screen.height / screenSize;
		dfTweenVector3[] tweens = gameObject.GetComponentsInChildren<dfTweenVector3>();
		foreach (dfTweenVector3 tween in tweens) {
			// With a fixed height of 768 on a 1536-pixel screen, the factor is 2, so an end value
			// of (0, 100, 0) becomes (0, 200, 0).
			tween.EndValue = new Vector3(tween.EndValue.x * scaleFactor, tween.EndValue.y * scaleFactor, tween.EndValue.z * scaleFactor);
		}
	}

}
