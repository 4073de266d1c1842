/*
 * Holds the paired in and out Vector3 tweens for the menu, logo, info panel and info button, read
 * through the singleton by MainMenuControl.
 */
using UnityEngine;

public class MenuTweens : SingletonMonoBehaviour<MenuTweens> {
	public dfTweenVector3 menuTweenOut;
	public dfTweenVector3 menuTweenIn;

	public dfTweenVector3 voxelLogoTweenOut;
	public dfTweenVector3 voxelLogoTweenIn;

	public dfTweenVector3 infoPanelTweenOut;
	public dfTweenVector3 infoPanelTweenIn;

	public dfTweenVector3 infoButtonTweenOut;
	public dfTweenVector3 infoButtonTweenIn;
}
