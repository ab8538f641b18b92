/*
 * Screen for framing a photo of the game view. The capture button grabs the region under the
 * display's viewfinder from the default layer camera. It then plays a shutter sound, goes back and
 * shares the image.
 */
using UnityEngine;

public class UIScreenShot : ETCUIObject {

	public UIScreenShotDisplay display;

	protected override void OnPreload () {
		base.OnPreload();
		display = GetComponentInChildren<UIScreenShotDisplay>();
	}

	protected override void OnShow () {
		base.OnShow();
		ChangeGamePanelState(UIGamePanel.ButtonState.Close);
	}

	public void OnButtonScreenShot () {
		// Doubling undoes the display's halving of ETCConstants.ScreenShotSize, so at scale 1 the
		// capture is exactly that size.
		Vector2 size = display.viewfinder.localSize * 2;
		Vector3 pos = display.transform.localPosition;
		Camera cam = Singleton<GameLayerController>.instance.GetLayer(GameLayerController.GameLayerMask.Default).cam;

		Singleton<PYScreenShotController>.instance.TakeScreenShot(
			cam,
			pos,
			size,
			delegate (Texture2D tex) {
				Singleton<GameAudioController>.instance.GetSoundEffect("sfx_camera").Play();
				Singleton<ETCGameController>.instance.Back();

				// Share screenshot
				AnalyticsManager.Instance.LogShareScreenshot(AnalyticsManager.ScreenshotLocation.CharacterScreen);
				Singleton<ETCGameController>.instance.ShareLastScreenshot("SHARING_CHAR_PLANET");
			}
		);
	}
}
