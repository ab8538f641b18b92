/*
 * Statistics panel. Preload adds one grid row for each game value type whose name contains STAT,
 * marking STATS_TIME as a time value. Showing the panel adds a tinted back panel.
 */
using UnityEngine;

public class UIStats : ETCUIObject {

	protected override void OnShow () {
		base.OnShow();

		// Instantiate back panel
		ShowBackPanelCustom(
			GameLayerController.GameLayerMask.UI,
			new Color(2f/255f, 48f/255f, 79f/255f, 0.97f),
			0.3f
		);

		ChangeGamePanelState(UIGamePanel.ButtonState.Back);
	}

	protected override void OnPreload () {
		base.OnPreload();

		var arr = PYUtil.GetEnumArray<GameValueManager.GameValueType>();

		foreach (GameValueManager.GameValueType t in arr) {
			// Matching is by substring, so any enum member with STAT anywhere in its name gets a
			// row.
			if (t.ToString().Contains("STAT")) {
				GameObject o = Singleton<ETCUIController>.instance.InstantiateUIObject("UITools/UIStatsItem", GetObject("grid"), false);
				UIStatsItem i = o.GetComponent<UIStatsItem>();
				i.Preload();
				bool isTimeValue = t == GameValueManager.GameValueType.STATS_TIME;
				i.SetValueType(t, isTimeValue);
			}
		}
	}
}
