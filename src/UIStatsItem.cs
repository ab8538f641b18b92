/*
 * One stats row: the title is the enum name, and the value label is bound to that type.
 */
using UnityEngine;

public class UIStatsItem : ETCUIObject {

	public void SetValueType (GameValueManager.GameValueType type, bool isTimeValue = false) {
		SetText("LabelTitle", type.ToString());
		SetLabelValueType("LabelValue", type, isTimeValue);
	}
}
