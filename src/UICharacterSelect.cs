/*
 * A character selection screen that builds one UICharacterSelectItem per character in a scroll
 * view and updates the select button and name for the centered item. Horizontal drags move the
 * Camera2DFollow object sideways, and on release the CharacterSelect planet list index moves by
 * one if the drag was long enough. Planet controller events keep the page dots in step. Locked
 * characters unlock through a select callback, an earlier non-consumable purchase, or a new store
 * purchase whose result comes back through the FUStoreManager events. An optional ad offer shows
 * an Ads group that pays the offer's bonus when the ad has been watched.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICharacterSelect : ETCUIObject {
	List<UICharacterSelectItem> list = new List<UICharacterSelectItem>();
	
	ETCOffer _offer;
	/// <summary>
	/// Setting the offer updates the Ads group at once; OnButtonAds clears it after an ad.
	/// </summary>
	public ETCOffer offer {
		get {
			return _offer;
		}
		set {
			_offer = value;
			
			UpdateOffer();
		}
	}
	
	PYScrollView scrollView;

	void UpdateOffer () {
		// Ads are shown only when there is an offer and the ad manager reports it is ready.
		bool hasOffer = offer != null && FUAdManager.Instance.IsReadyForAdRotation();

		GetObject("Ads").SetActive(hasOffer);

		if (hasOffer) {
			SetValue("LabelAdsCoin", offer.bonus.value);
		}
		else {

		}

		// The grid is repositioned because showing or hiding Ads changes its children.
		GetObject("GridAds").GetComponent<UIGrid>().Reposition();
	}
	
	protected override void OnPreload () {
		// The base preload runs first so GetObject and the other name lookups work below.
		base.OnPreload ();

		scrollView = GetComponentInChildren<PYScrollView>();

		foreach (var data in Singleton<ETCCharacterManager>.instance.characterList) {
			GameObject obj = Singleton<ETCUIController>.instance.InstantiateUIObject("UITools/UICharacterSelectItem");

			UICharacterSelectItem item = obj.GetComponent<UICharacterSelectItem>();
			item.Preload();
			item.SetCharacter(data, ETCConstants.ShapeType.Square);
			item.SetCenter(false);

			// Unlocking any character refreshes the centered item's button and name.
			data.OnUnlock += delegate(UnlockableItem d) {
				UpdateCenteredObject();
			};
			
			scrollView.AddItem(obj);
			list.Add(item);
		}
		
		scrollView.OnCenteredObjectChanged += delegate(GameObject obj) {
			UpdateCenteredObject();
		};

		UICharacterSelectIndicators indicators = GetObject("Indicators").GetComponent<UICharacterSelectIndicators>();
		ETCPlanetList planetList = Singleton<ETCPlanetController>.instance.planetLists[ETCPlanetController.PlanetState.CharacterSelect];

		// The dots start from the planet list's current count and index, and the two handlers
		// below keep them in step for the CharacterSelect state only.
		indicators.count = planetList.list.Count;
		indicators.index = planetList.index;
		
		Singleton<ETCPlanetController>.instance.OnPlanetSelectionChanged += delegate(ETCPlanetController.PlanetState state, ETCPlanetList list) {
			if (state == ETCPlanetController.PlanetState.CharacterSelect) {
				indicators.index = list.index;
			}
		};

		Singleton<ETCPlanetController>.instance.OnPlanetCountChanged += delegate(ETCPlanetController.PlanetState state, ETCPlanetList list) {
			if (state == ETCPlanetController.PlanetState.CharacterSelect) {
				indicators.count = list.list.Count;
			}
		};

		Camera2DFollow camFollow = FindObjectOfType<Camera2DFollow>();
		Camera cam = Singleton<GameLayerController>.instance.GetLayer(GameLayerController.GameLayerMask.UI).cam;
		
		Singleton<PYTapController>.instance.OnTouch += delegate (Vector3 deltaPosition, Vector3 position) {
			if (gameObject.activeInHierarchy) {
				// Converts both the screen point position minus deltaPosition and position to
				// world space and moves the camera object along x by their difference, summing it
				// in deltaPositionX.
				Vector3 delta2 = position - deltaPosition;
				
				Vector3 delta = cam.ScreenToWorldPoint(delta2) - cam.ScreenToWorldPoint(position);
				
				camFollow.transform.position += new Vector3(delta.x, 0f, 0f);

				deltaPositionX += delta.x;
			}
		};

		Singleton<PYTapController>.instance.OnTouchStart += delegate {
			if (gameObject.activeInHierarchy) {
				camFollow.enabled = false;
			}
		};

		Singleton<PYTapController>.instance.OnTouchEnd += delegate {
			if (gameObject.activeInHierarchy) {
				camFollow.enabled = true;

				if (Mathf.Abs(deltaPositionX) > 0.3f) {
					// A drag over 0.3 world units moves the index by its sign: 0.5 adds 1, -0.4
					// subtracts 1, and 0.2 changes nothing.
					Singleton<ETCPlanetController>.instance.planetLists[ETCPlanetController.PlanetState.CharacterSelect].index += (int) Mathf.Sign(deltaPositionX);
				}

				deltaPositionX = 0f;
			}
		};
		
		FUStoreManager.Instance.OnPurchaseFinished += this.OnPurchaseFinished;
		FUStoreManager.Instance.OnPurchaseCancelled += this.OnPurchaseCancelled;
		FUStoreManager.Instance.OnUnexpectedErrorOccurred += this.OnUnexpectedErrorOccurred;
	}
	
	/// <summary>
	/// Horizontal world distance dragged in the current touch; reset to 0 at each touch end.
	/// </summary>
	public float deltaPositionX;

	/// <summary>
	/// Decides the select button: a locked character with a select_icon shows that icon, the
	/// current character shows the play sprite, another unlocked one shows "SELECT", and other
	/// locked ones show the store price if one exists. LabelSelect is hidden in the first two
	/// cases.
	/// </summary>
	void UpdateButtonSelect (ETCCharacterData character) {
		GetObject("SpritePlay").SetActive(false);
		GetObject("SpriteSelect").SetActive(false);
		
		bool updateLabelSelect = !string.IsNullOrEmpty(character.select_icon) && !character.isUnlocked;
		
		if (updateLabelSelect) {
			GetObject("SpriteSelect").SetActive(true);

			UISprite sprite = GetObject("SpriteSelect").GetComponent<UISprite>();

			sprite.spriteName = character.select_icon;
			sprite.MakePixelPerfect();
		}
		
		if (character.isUnlocked) {
			if (character.index == Singleton<GameValueManager>.instance.GetInt(GameValueManager.GameValueType.CHARACTER_INDEX)) {
				updateLabelSelect = true;
				GetObject("SpritePlay").SetActive(true);
			}
			else {
				SetText("LabelSelect", "SELECT");
			}
		}
		else {
			// A locked character with a select_icon also reaches here, but its label stays hidden.
			var iapData = (IAPData)Singleton<IAPManager>.instance.GetItem(character.name);
			
			if (iapData != null) {
				SetPrice(iapData.price);
			}
		}

		GetObject("LabelSelect").SetActive(!updateLabelSelect);
	}
	
	void UpdateCenteredObject () {
		if (scrollView.centeredObject != null) {
			UICharacterSelectItem item = scrollView.centeredObject.GetComponent<UICharacterSelectItem>();

			foreach (var child in scrollView.items) {
				// All items are shrunk first so only the centered one ends up enlarged.
				child.BroadcastMessage("SetCenter", false, SendMessageOptions.DontRequireReceiver);
			}

			item.SetCenter(true);
			
			UpdateButtonSelect(item.character);
			
			SetText("LabelName", item.character.title);
			
			// The name uses one colour for unlocked characters and another for locked ones.
			GetLabel("LabelName").label.color = item.character.isUnlocked? new Color (212f / 255f, 1f, 168f / 255f) : new Color (85f / 255f, 164f / 255f, 188f / 255f);
		}
	}

	void SetPrice (float price) {
		// A price of zero or less leaves the label's text as it was.
		bool hasPrice = price > 0;

		if (hasPrice) {
			// Written unlocalized with two decimals, so 0.99 shows as "$0.99".
			SetText("LabelSelect", "$" + price.ToString("F2"), false);
		}
	}

	protected override void OnShow ()
	{		
		base.OnShow ();
		ChangeGamePanelState(UIGamePanel.ButtonState.Home, UIGamePanel.CoinCounterState.Main);

		UpdateOffer();
		UpdateCenteredObject();

		// The lottery button is enabled only when no coins are left to go.
		SetButtonEnabled("ButtonLottery", Singleton<ETCGameController>.instance.GetCoinsToGoForLottery() <= 0);
	}

	public void OnButtonCharacter () {
		Singleton<GameAudioController>.instance.GetSoundEffect("sfx_panel", false, 1f).Play();

		GetObject("Slider").GetComponent<TweenPosition>().PlayForward();
	}
	public void OnButtonScreenshot () {
		Singleton<ETCGameController>.instance.SetState(ETCGameController.GameState.ScreenShot);
	}

	public void OnButtonToggleDown () {
		Singleton<GameAudioController>.instance.GetSoundEffect("sfx_panel", false, 1f).Play();

		GetObject("Slider").GetComponent<TweenPosition>().PlayReverse();
	}

	UICharacterSelectItem purchasingItem;

	/// <summary>
	/// Checks in order: the current character returns home without updating the button; another
	/// unlocked one is selected; a locked one runs its select_callback if it has one, or else goes
	/// through the store.
	/// </summary>
	public void OnButtonSelect () {
		UICharacterSelectItem centered = scrollView.centeredObject.GetComponent<UICharacterSelectItem>();
		ETCCharacterData character = centered.character;
		
		if (character.index == Singleton<GameValueManager>.instance.GetInt(GameValueManager.GameValueType.CHARACTER_INDEX)) {
			Singleton<ETCGameController>.instance.Home();
			return;
		}
		else if (character.isUnlocked) {
			Singleton<GameValueManager>.instance.SelectCharacter(character.index);
			
			AnimateBounce(centered.gameObject);
		}
		else if (!string.IsNullOrEmpty(character.select_callback)) {
			Singleton<CallbackManager>.instance.Invoke(character.select_callback);
		}
		else {
			var iapData = (IAPData)Singleton<IAPManager>.instance.GetItem(character.name);
			
			if (iapData != null) {
				// A non-consumable already bought is unlocked locally without a new purchase.
				if (FUStoreManager.Instance.IsNonConsumableItemPurchased(iapData.productID)) {
					character.Unlock();
					
					AnimateBounce(centered.gameObject);
				}
				else {
					// Remembered so OnPurchaseFinished knows which item the result is for.
					purchasingItem = centered;
					FUStoreManager.Instance.PurchaseItemWithProductID(iapData.productID);
				}
				
				Debug.Log("purchasing iap_id:" + iapData.productID + "     c_name:" + character.name);
			}
		}
		
		UpdateButtonSelect(character);
	}
	
	void OnPurchaseFinished (FUStoreProduct product)
	{
		// Runs only while a purchase from this screen is pending; a product ID that differs from
		// the pending item's returns early and leaves the item pending.
		if (purchasingItem != null) {
			ETCCharacterData character = purchasingItem.character;
			Debug.Log("OnPurchaseFinished " + product.ProductId);

			var iapData = (IAPData)Singleton<IAPManager>.instance.GetItem(character.name);

			if (iapData == null || product.ProductId != iapData.productID) {
				return;
			}

			character.Unlock();
			
			AnimateBounce(purchasingItem.gameObject);
			
			UpdateButtonSelect(character);

			purchasingItem = null;
		}
	}
	
	void OnPurchaseCancelled (FUStoreProduct product)
	{
		Debug.Log("OnPurchaseCancelled " + product);
	}

	void OnUnexpectedErrorOccurred (int errorCode)
	{
		Debug.Log("OnUnexpectedErrorOccurred " + errorCode);
	}
	
	public void OnButtonAds () {
		Singleton<ETCGameController>.instance.ShowAd(delegate (bool watched) {
			AnalyticsManager.Instance.LogAdOffer(AnalyticsManager.AdLocation.CharacterScreen);
			// The bonus is paid only when the ad was watched, but the offer is cleared either way,
			// and its setter hides the Ads group.
			if (offer != null && watched) {
				offer.bonus.Activate();
			}

			offer = null;
		});
	}
	
	public void OnButtonLottery () {
		Singleton<ETCUIController>.instance.Show<UILottery>();
	}
}
