/*
 * Tip that counts down the coins still needed for a lottery. The count is refreshed on preload and
 * on each coin change, and the label animates from the old value to the new one. On every update
 * the tip is shown while coins remain and hidden once the count reaches zero or below.
 */
using UnityEngine;
using System.Collections;

public class UILotteryTip : ETCUITip {

	private int _amount;
	private int amount {
		get { return _amount; }
		set {
			if (_amount != value) {
				// The old value is kept so the label scrolls from it to the new count.
				_prevAmount = _amount;
				_amount = value;

				SetLabelScrollValue("LabelLotteryCoin", amount, _prevAmount);
			}
		}
	}

	private int _prevAmount;

	protected override void OnPreload () {
		base.OnPreload();

		amount = Singleton<ETCGameController>.instance.GetCoinsToGoForLottery();
		Singleton<CurrencyManager>.instance.OnCurrencyChanged += delegate (CurrencyManager.CurrencyType type, double value) {
			switch (type) {
				case CurrencyManager.CurrencyType.COIN:
					amount = Singleton<ETCGameController>.instance.GetCoinsToGoForLottery();
					break;
			}
		};

		RemoveAnimator("ButtonLotteryTip");
	}

	protected override void OnUpdate() {
		if (amount > 0) {
			ShowTip();
		} else {
			HideTip();
		}
	}

	public void OnButtonLotteryTip () {
		Singleton<ETCUIController>.instance.Show<UILottery>();
	}

	protected override void OnHideTip() {
		StartCoroutine("OnHideTipHelper");
	}

	IEnumerator OnHideTipHelper() {
		base.OnHideTip();
		yield return new WaitForSeconds(0.3f);
		ShowObject(GetObject("ButtonLotteryTip"));
	}

	protected override void OnShowTip () {
		base.OnShowTip();
		GetObject("ButtonLotteryTip").SetActive(false);
	}

	IEnumerator OnShowTipHelper() {
		HideObject(GetObject("ButtonLotteryTip"));
		yield return new WaitForSeconds(0.3f);
		base.OnShowTip();
	}
}
