/*
 * Options panel. Preload builds one scrollable button per known localization language and switches
 * the language whenever the scroll view centers a different button. It also hooks purchase
 * restoration. LateUpdate centers the scroll view on the language that was active at preload,
 * retrying each frame until a matching item exists. The support button composes an HTML e-mail
 * with build, language and device details.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIOptions : ETCUIObject {

	private List<UISprite> languageSprites = new List<UISprite>();

	PYScrollView scrollView;

	/// <summary>
	/// Captured at the end of preload, after the centering handler is hooked, and read only by
	/// LateUpdate.
	/// </summary>
	private string initialLanguage;
	/// <summary>
	/// Set once the initial centering succeeds; if no item name matches, the search repeats every
	/// frame.
	/// </summary>
	private bool isInitialized;

	protected override void OnShow () {
		base.OnShow();
		ShowBackPanelCustom(GameLayerController.GameLayerMask.UI, new Color(112f/255f, 132f/255f, 213f/255f, 0.97f), 0.3f);
		ChangeGamePanelState(UIGamePanel.ButtonState.Back);
		UpdateButtonNotification();
	}

	protected override void OnPreload () {
		base.OnPreload();
		UpdateButtonNotification();
		FUStoreManager.Instance.OnRestorePurchaseFinished += OnRestorePurchaseFinished;


		scrollView = GetObject("ScrollViewLanguage").GetComponent<PYScrollView>();

		// Instantiate all language buttons
		foreach (string languageString in Localization.knownLanguages) {
			GameObject o = Singleton<ETCUIController>.instance.InstantiateUIObject("UITools/UIOptionsLanguage");
			o.name = languageString;
			UISprite s = o.GetComponent<UISprite>();
			s.spriteName = "btn_" + languageString;
			ProcessSprite(s);
			languageSprites.Add(s);
			scrollView.AddItem(o);
		}

		scrollView.OnCenteredObjectChanged += delegate(GameObject obj) {
			// Each button's object name is its language code, set when the buttons were created,
			// so centering a button switches the language directly.
			Localization.language = obj.name;

			// Make inactive language buttons 20% smaller than the active one, and tint them
			foreach (UISprite s in languageSprites) {
				bool isButtonActive = s.gameObject == obj;
				TweenColor.Begin(s.gameObject, 0.3f, isButtonActive ? Color.white : Color.grey);
				// The factor 2 applies to both states, so the active button ends at scale 2 and
				// the others at 1.6.
				TweenScale.Begin(s.gameObject, 0.3f, Vector3.one * (isButtonActive ? 1f : 0.8f) * 2f);
			}
		};

		initialLanguage = Localization.language;
	}

	void LateUpdate () {
		if (!isInitialized) {
			foreach (GameObject o in scrollView.items) {
				if (o.name == initialLanguage) {
					scrollView.CenterOn(o);
					isInitialized = true;
					break;
				}
			}
		}
	}

	private void UpdateButtonNotification () {
		bool notifications = Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_NOTIFICATION_ENABLED);
		// Registration runs on every refresh while notifications are enabled, including each time
		// the panel is shown, not only when the setting changes.
		if (notifications) {
			NativeToolkit.RegisteriOSLocalNotification();
		}
		SetText("LabelNotification", "NOTIFICATION_" + (notifications ? "ON" : "OFF"));
		SetButtonToggled("ButtonNotification", notifications);
	}

	public void OnButtonBack () {
		HideSelf();
	}

	public void OnButtonNotification() {
		Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_NOTIFICATION_ENABLED, !Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_NOTIFICATION_ENABLED));
		UpdateButtonNotification();
	}

	public void OnButtonRestorePurchase () {
		FUStoreManager.Instance.RestorePurchase();
	}

	private void OnRestorePurchaseFinished(bool success) {
		Debug.Log("OnRestorePurchaseFinished " + success);
		// On success, each non-consumable that the store reports as entitled unlocks its
		// character. The product id maps to an IAP item, and that item's object name is then
		// looked up as a character.
		if(success) {
			foreach (FUStoreProduct product in FUStoreManager.Instance.nonconsumableProducts)
			{
				if(FUStoreManager.Instance.entitledProducts[product.ProductId]) {
					Debug.Log("OnRestorePurchaseFinished " + product.ProductId);
					Object value = Singleton<IAPManager>.instance.GetIAPItem(product.ProductId);
					ETCCharacterData character = (ETCCharacterData)Singleton<ETCCharacterManager>.instance.GetItem(value.name);
					character.Unlock();
				}
			}
		}
	}

	public void OnButtonLanguage () {
		
	}

	public void OnButtonFacebook () {
		Application.OpenURL("https://www.facebook.com/ExampleGamePage/");
	}

	public void OnButtonTwitter () {
		Application.OpenURL("https://twitter.com/examplegameapp");
	}

	public void OnButtonSupport () {
		string body = "<html><body><br /><br /><br />";
		body += "We love to hear from you! Please describe any problems you're having, or any feedback you'd like to give.<br />";
		body += "Build Number: " + TrackedBundleVersion.CurrentAndroidBundleVersionCode + "<br />";
		body += "Language: " + Localization.language + "<br />";
		body += "Deivce Model: " + SystemInfo.deviceModel + "<br />";
		body += "Operating System: " + SystemInfo.operatingSystem + "<br />";
		body += "Memory Size: " + SystemInfo.systemMemorySize + "mb<br />";
		body += "</body></html>";
		NativeToolkit.SendEmail("Glob Trotters Support and Feedback", body, string.Empty, "support@gamestudio.example", string.Empty, string.Empty);
	}
}
