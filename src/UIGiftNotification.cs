/*
 * A pop-up asking whether to turn on gift notifications. Both buttons mark the prompt as answered
 * so it is not offered again, and Yes also turns the setting on and registers iOS local
 * notifications. The label shows the time left until the next gift.
 */
using UnityEngine;

public class UIGiftNotification : ETCPopUp
{
	public void OnButtonClose()
	{
		Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_NOTIFICATION_PROMPTED, true);
		HideSelf();
	}

	public void OnButtonYes()
	{
		Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_NOTIFICATION_PROMPTED, true);
		Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_NOTIFICATION_ENABLED, true);
		NativeToolkit.RegisteriOSLocalNotification();
		HideSelf();
	}
	
	private void Update()
	{
		SetTime("LabelTimer", Singleton<ETCGiftManager>.instance.GetNextGiftSeconds());
	}
}
