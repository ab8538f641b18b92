/*
 * Keeps the lottery button enabled only while the coins still needed for a lottery are zero or
 * fewer. It re-reads that count at start and again on each coin change reported by the currency
 * manager.
 */
using UnityEngine;

public class UILotteryButton : MonoBehaviour {

	// Never a count of coins, so the first assignment always sets the button.
	private int _amount = -1;

	private int amount {
		get { return _amount; }
		set {
			if (_amount != value) {
				_amount = value;
				button.SetButtonEnabled(_amount <= 0);
			}
		}
	}

	private ETCButton button;

	private void Start () {
		button = GetComponent<ETCButton>();
		amount = Singleton<ETCGameController>.instance.GetCoinsToGoForLottery();
		Singleton<CurrencyManager>.instance.OnCurrencyChanged += delegate (CurrencyManager.CurrencyType type, double value) {
			switch (type) {
				case CurrencyManager.CurrencyType.COIN:
					amount = Singleton<ETCGameController>.instance.GetCoinsToGoForLottery();
					break;
			}
		};
	}
}
