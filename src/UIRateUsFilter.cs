/*
 * First rating question: yes leads to the rate-us popup, while no records the version and offers
 * feedback instead.
 */
using UnityEngine;

public class UIRateUsFilter : ETCPopUp {
	
	public void OnButtonYes () {
		HideSelf();
		Singleton<ETCUIController>.instance.Show<UIRateUs>();
	}
	
	public void OnButtonNo () {
		FUSingleton<FUUtilityManager>.instance.SaveRateVersion();
		HideSelf();
		Singleton<ETCUIController>.instance.Show<UIRateUsFeedback>();
	}
}
