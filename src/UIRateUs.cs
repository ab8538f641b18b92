/*
 * Rate-us popup. Each of the three answers resets the ShowRateInMain callback requirement and
 * closes the popup. Yes also marks the game rated, records the rated version, opens the store page
 * and shows a reward. Never records the version without rating.
 */
using UnityEngine;

public class UIRateUs : ETCPopUp {
	
	public void OnButtonYes () {
		Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_RATED, true);
		FUSingleton<FUUtilityManager>.instance.SaveRateVersion();
		Singleton<CallbackManager>.instance.GetCallbackRequirement("ShowRateInMain").Reset();
		FUSingleton<FUUtilityManager>.instance.RateUsInStore("com.obnorio.ETCLiteAll");

		HideSelf();
		Singleton<ETCUIController>.instance.Show<UIRateUsReward>();
	}

	public void OnButtonNo () {
		Singleton<CallbackManager>.instance.GetCallbackRequirement("ShowRateInMain").Reset();
		HideSelf();
	}

	public void OnButtonNever () {
		FUSingleton<FUUtilityManager>.instance.SaveRateVersion();
		Singleton<CallbackManager>.instance.GetCallbackRequirement("ShowRateInMain").Reset();
		HideSelf();
	}
}
