/*
 * A reward dialog: setting reward shows it on LabelCoin, and OK adds that many coins and hides the
 * dialog.
 */
using UnityEngine;

public class UIFacebookInviteReward : ETCUIObject {

	public float _reward;
	public float reward {
		get {
			return _reward;
		}
		set {
			_reward = value;
			
			SetValue("LabelCoin", _reward);
		}
	}
	
	public void OnButtonOk () {
		Singleton<CurrencyManager>.instance.GainCurrency(CurrencyManager.CurrencyType.COIN, reward);
		
		HideSelf();
	}
}
