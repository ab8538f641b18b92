/*
 * A dialog whose accept button hides it.
 */
using UnityEngine;

public class UICharacterUnlock : ETCUIObject {

	public void OnButtonAccept () {
		HideSelf();
	}
}
