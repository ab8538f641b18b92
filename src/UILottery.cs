/*
 * Hosts the claw machine prize draw. The machine prefab is created and preloaded under this screen
 * once, and its toys are shuffled on every show. The Draw button pulls the lever and is hidden
 * while the machine reports that it is running.
 */
using UnityEngine;

public class UILottery : ETCUIObject
{
	private ETCClawMachine clawMachine;
	private UIButton buttonDraw;
	
	protected override void OnPreload()
	{
		base.OnPreload();
		
		clawMachine = Singleton<PYPrefabController>.instance.InstantiatePrefab("ETCClawMachine/ETCClawMachine", gameObject).GetComponent<ETCClawMachine>();
		clawMachine.Preload();
		
		buttonDraw = GetObject("ButtonDraw").GetComponent<UIButton>();
		
		// This subscription is the only thing that shows the Draw button again once a pull has
		// finished.
		clawMachine.OnClawMachineStatusChanged += delegate(bool isRunning) {
			buttonDraw.gameObject.SetActive(!isRunning);
		};
		
		buttonDraw.gameObject.SetActive(true);
		
		SetValue("LabelDrawCoin", Singleton<GameValueManager>.instance.GetValue("LOTTERY_COST"));
	}
	
	protected override void OnShow()
	{
		base.OnShow();
		
		ShowBackPanel();
		ChangeGamePanelState(UIGamePanel.ButtonState.Back, UIGamePanel.CoinCounterState.Main);
		
		clawMachine.RandomiseToys();
	}
	
	public void OnButtonDraw()
	{
		clawMachine.PullLever();
	}
}
