/*
 * Sure closes the popup and starts the options panel's support e-mail; No only closes it.
 */
using UnityEngine;

public class UIRateUsFeedback : ETCPopUp {

	public void OnButtonSure () {
		HideSelf();
		Singleton<ETCUIController>.instance.Get<UIOptions>().OnButtonSupport();
	}
	
	public void OnButtonNo () {
		HideSelf();
	}
}
