/*
 * Shows a captured image and hands it to the platform share sheet. ShareImage sets the texture,
 * flashes, saves the file to the given path and starts the appear animation. About 1.4 seconds
 * later (0.1 + 0.3 + 1.0) it subscribes to the share-finished event and opens the share dialog
 * with the localized caption. When sharing ends, the handler unsubscribes, shrinks the image and
 * hides the panel.
 */
using System.Collections;
using UnityEngine;

public class UIScreenShotResult : ETCUIObject {

	protected override void OnShow() {
		base.OnShow();
		ChangeGamePanelState(UIGamePanel.ButtonState.Back);
	}

	public void ShareImage(Texture2D tex, string screenshotPath, string caption) {
		SetTexture(tex);
		Singleton<PYFlash>.instance.Flash(Color.white, 0.1f, 0.5f, 1.0f);
		Singleton<PYScreenShotController>.instance.SaveScreenshotToDisk(tex, screenshotPath);

		StartCoroutine(AppearHelper(screenshotPath , caption));
	}

	private void OnImageSharedFinished(bool didFinish) {
		// Unsubscribing first stops this handler from running again on a later share.
		FUSingleton<FUUtilityManager>.instance.OnImageSharedFinished -= OnImageSharedFinished;
		StartCoroutine("ShrinkHelper");
	}

	private float Appear() {
		AnimateBounce("screenshot", 3, 1f, 1.3f, 1f, 0.6f);
		return 0.3f;
	}

	private float Shrink() {
		AnimateBounce("screenshot", 1, 1f, 1.3f, 0.01f, 0.6f);
		return 0.3f;
	}

	IEnumerator AppearHelper(string screenshotPath, string caption) {
		yield return new WaitForSeconds(0.1f);
		GetObject("screenshot").SetActive(true);
		yield return new  WaitForSeconds(Appear() + 1.0f);
		FUSingleton<FUUtilityManager>.instance.OnImageSharedFinished += OnImageSharedFinished;
		FUSingleton<FUUtilityManager>.instance.ShareImageByActivities(screenshotPath, Singleton<GameValueManager>.instance.DescriptionString(Localization.Get(caption)));
	}

	IEnumerator ShrinkHelper() {
		yield return new WaitForSeconds(0.1f);
		yield return new WaitForSeconds(Shrink());
		GetObject("screenshot").SetActive(false);
		HideSelf();
	}

	private void SetTexture(Texture2D tex) {
		UITexture tt = GetObject("TextureScreenShot").GetComponent<UITexture>();
		tt.mainTexture = tex;
	}
}
