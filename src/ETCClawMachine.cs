/*
 * Runs a claw machine prize screen. Pulling the lever spends the LOTTERY_COST coins and picks a
 * lottery character. It then plays an Animator sequence whose timed waits attach the chosen toy to
 * the claw and finally show a reveal panel that unlocks that character. isRunning gates the lever
 * and notifies listeners; Reset snaps the claw parts and the lever back after each play. The tween
 * helpers each start one movement and return its duration, so a coroutine can wait on it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Experimental.Director;

public class ETCClawMachine : ETCUIObject {

	public delegate void delegateOnClawMachineStatusChanged (bool isRunning);
	public delegateOnClawMachineStatusChanged OnClawMachineStatusChanged;

	private Animator animator;

	private float boxSpeed = 1.5f;
	private float handSpeedDown = 3f;
	private float handSpeedUp = 0.7f;
	private float toySpeedDrop = 6;
	private float handAngle = 60;
	private float timeGetToy = 0.5f;
	private float timeHandOpen = 0.2f;

	private bool _isRunning = false;

	private UISprite spriteString;

	private UIButton buttonLever;

	private Vector3 boxPositionStart = new Vector3(120,320,0);
	private Vector3 boxPositionGet = new Vector3(0,320,0);
	private Vector3 boxPositionDrop = new Vector3(-125,320,0);
	private Vector3 handPositionUp = new Vector3(0,-90,0);
	private Vector3 handPositionDown = new Vector3(0,-300,0);

	private Vector3 toyPositionStart = new Vector3(-7,-63,0);
	private Vector3 toyPositionEnd = new Vector3(-132,-220,0);

	private ETCCharacterData[] characterArray;
	public ETCCharacterData character;

	private List<ETCClawMachineToy> toys = new List<ETCClawMachineToy>(); 

	/// <summary>
	/// A change moves the lever (disabling its button while running) and raises
	/// OnClawMachineStatusChanged; assigning the current value does nothing.
	/// </summary>
	public bool isRunning
	{
		get { return _isRunning; }
		set
		{
			if(_isRunning != value)
			{
				_isRunning = value;
				if(_isRunning)
				{
					LeverDown();
				}
				else
				{
					LeverUp();
				}
				if(OnClawMachineStatusChanged != null)
					OnClawMachineStatusChanged(_isRunning);
			}
		}
	}

	override protected void OnPreload ()
	{
		base.OnPreload ();

		this.spriteString = GetObject("SpriteClawString").GetComponent<UISprite>();
		this.buttonLever = GetObject("SpriteHandle_1").GetComponent<UIButton>();
		this.RemoveAnimator("SpriteHandle_1");

		buttonLever.GetComponent<ETCClawMachineHandle>().OnActivate += delegate {
			PullLever();
		};
		foreach(ETCClawMachineToy toy in GetObject("Toys").GetComponentsInChildren<ETCClawMachineToy>())
		{
			toys.Add(toy);
		}
		// Only characters flagged as lottery items can be prizes or toy faces.
		List<ETCCharacterData> temp = new List<ETCCharacterData>();
		foreach(ETCCharacterData data in ETCCharacterManager.instance.characterList)
		{
			if(data.isLotteryItem)
			{
				temp.Add(data);
			}
		}
		this.characterArray = temp.ToArray();
		this.animator = GetComponent<Animator>();
		this.Reset();
	}

	void Reset() {
		((DirectorPlayer)this.animator).Stop();
		// Clears the playClawMachine flag so the sequence does not resume when the parts are
		// snapped back.
		this.animator.SetBool("playClawMachine", false);
		this.GetObject("ClawBox").transform.localPosition = boxPositionStart;
		this.GetObject("ClawHand").transform.localPosition = handPositionUp;
		this.GetObject("ClawHandToy").transform.localPosition = toyPositionStart;
		this.GetObject("ClawHandToy").gameObject.SetActive(false);
		LeverUp();
	}

	public void RandomiseToys() {
		PYUtil.ShuffleArray(this.characterArray);
		PYUtil.ShuffleList(this.toys);
		// Toy i gets character i with shape 1 and toy i+1 gets it with shape 2, which the next
		// pass overwrites. With 3 characters and 5 toys, toys 0 to 2 end with shape 1, toy 3 gets
		// character 2 with shape 2, and toy 4 is left as it was.
		for (int i = 0; i <  this.characterArray.Length; i++) {
			ETCCharacterData data = this.characterArray[i];
			if(this.toys.Count > i)
			{
				ETCClawMachineToy toy = this.toys[i];
				toy.SetCharacter(data,1);
			}

			if(this.toys.Count > i + 1)
			{
				ETCClawMachineToy toy2 = this.toys[i+1];
				toy2.SetCharacter(data,2);
			}
		}
	}

	public void PullLever()
	{
		// Ignored while a play is in progress; nothing happens if the coins can't be spent.
		if(isRunning)
			return;
		if(CurrencyManager.instance.SpendCurrency(CurrencyManager.CurrencyType.COIN, GameValueManager.instance.GetValue("LOTTERY_COST"), null))
		{
			GameValueManager.instance.AddValue(GameValueManager.GameValueType.LOTTERY_PLAYS, 1f);
			isRunning = true;
			ChangeGamePanelState(UIGamePanel.ButtonState.None);
			GameAudioController.instance.GetSoundEffect("sfx_claw_lever",false).Play(0f);
			StartCoroutine("PlayClawMachineHelper");
			// The coroutine yields before anything reads character, so picking it after
			// StartCoroutine is still in time. Below the no-duplicate threshold, it re-rolls until
			// it lands on a locked character.
			if(ETCCharacterManager.instance.CharactersUnlocked() < GameValueManager.instance.GetValue("LOTTERY_NO_DUPLICATE_COUNT"))
			{
				character = PYUtil.RandomFromArray(this.characterArray);
				while(character.isUnlocked)
				{
					character = PYUtil.RandomFromArray(this.characterArray);
				}
			}
			else
			{
				character = PYUtil.RandomFromArray(this.characterArray);
			}
		}
	}

	private float TimeBetweenFrame(int frame1, int frame2) 
	{
		// Converts clip frames to seconds for a 36-tick, 3-second clip, so each frame is 1/12 s;
		// frames 0 to 17 take 1.417 s.
		int oldTotalTicks = 36;
		int oldDuration = 3;
		int oldFramesUsed = (frame2 - frame1);
		float oldFrameTime = (float)(oldFramesUsed) / (float)oldTotalTicks;
		return oldDuration * oldFrameTime;
	}

	IEnumerator PlayClawMachineHelper()
	{
		this.animator.SetBool("playClawMachine", true);
		yield return new WaitForEndOfFrame();
		GameAudioController.instance.GetSoundEffect("sfx_claw_sequence",false).Play(0f);
		// The grab is timed to frame 17, the chute sound to frame 29, and the reveal to half a
		// second after the clip ends at frame 36.
		yield return new WaitForSeconds(TimeBetweenFrame(0,17));
		this.GetToy();
		yield return new WaitForSeconds(TimeBetweenFrame(17,29));
		GameAudioController.instance.GetSoundEffect("sfx_claw_chute",false).Play(0f);
		yield return new WaitForSeconds(TimeBetweenFrame(29,36));
		yield return new WaitForSeconds(0.5f);
		ShowReveal();
	}

	IEnumerator LowerClawHelper()
	{
		yield return new WaitForSeconds(this.MoveBoxTo(boxPositionGet));
		yield return new WaitForSeconds(this.HandOpen());
		yield return new WaitForSeconds(this.timeGetToy);
		yield return new WaitForSeconds(this.MoveHandDown());
		yield return new WaitForSeconds(this.HandClose());
		yield return new WaitForSeconds(this.GetToy());
		yield return new WaitForSeconds(this.MoveHandUp());
		yield return new WaitForSeconds(this.MoveBoxTo(boxPositionDrop));
		yield return new WaitForSeconds(this.HandOpen());
		yield return new WaitForSeconds(this.DropToy());

		yield return new WaitForSeconds(this.MoveBoxTo(boxPositionStart));
		yield return new WaitForSeconds(this.HandClose());
		ShowReveal();
	}

	private void ShowReveal()
	{
		UILotteryReveal reveal = ETCUIController.instance.Show<UILotteryReveal>(null);
		reveal.character = character;
		// Read before Unlock, so the panel can tell a new character from a repeat.
		reveal.didUnlock = !character.isUnlocked;
		character.Unlock();
		this.Reset();
		isRunning = false;
	}

	void Update() {
		// The string sprite stretches to the hand's depth each frame; e.g. the hand at y -300
		// gives height 300.
		spriteString.height = (int)Mathf.Abs(GetObject("ClawHand").transform.localPosition.y);
	}

	float GetToy() {
		GameObject toy = GetObject("ClawHandToy");
		toy.SetActive(true);
		// Parented under the hand so it follows the hand's tweens; NGUI is told its parent changed
		// so the widget is redrawn under its new panel.
		toy.transform.SetParent(GetObject("ClawHand").transform);
		NGUITools.MarkParentAsChanged(toy);
		toy.transform.localPosition = toyPositionStart;

		toy.GetComponent<ETCClawMachineToy>().SetCharacter(character,1);

		// Returns zero so a waiting coroutine carries straight on.
		return 0f;
	}

	float DropToy() {
		GameObject toy = GetObject("ClawHandToy");

		toy.SetActive(true);
		toy.transform.SetParent(GetObject("Front").transform);
		NGUITools.MarkParentAsChanged(toy);

		float seconds = Mathf.Abs(Vector3.Distance(this.toyPositionEnd, toy.transform.localPosition)/100/this.toySpeedDrop);
		TweenPosition.Begin(toy, seconds, toyPositionEnd).method = UITweener.Method.EaseIn;

		return seconds;
	}

	float MoveBoxTo(Vector3 localPosition) {
		GameObject box = GetObject("ClawBox");
		// Duration is distance in hundreds of units divided by speed; e.g. start (120,320) to grab
		// point (0,320) gives 1.2 / 1.5 = 0.8 s.
		float seconds = Mathf.Abs(Vector3.Distance(localPosition, box.transform.localPosition)/100/this.boxSpeed);
		TweenPosition.Begin(box, seconds, localPosition).method = UITweener.Method.EaseInOut;
		return seconds;
	}

	/// <summary>
	/// The fingers snap open instantly; the returned time is only a pause for the caller.
	/// </summary>
	float HandOpen() {
		GetObject("ClawHandLeft").transform.localEulerAngles = new Vector3(0, 0, -handAngle);
		GetObject("ClawHandRight").transform.localEulerAngles = new Vector3(0, 0, handAngle);
		return timeHandOpen;
	}

	float HandClose() {
		GetObject("ClawHandLeft").transform.localEulerAngles = new Vector3(0, 0, 0);
		GetObject("ClawHandRight").transform.localEulerAngles = new Vector3(0, 0, 0);
		return timeHandOpen;
	}

	float MoveHandDown() {
		return MoveHandTo(handPositionDown, handSpeedDown);
	}

	float MoveHandUp() {
		return MoveHandTo(handPositionUp, handSpeedUp);
	}

	float MoveHandTo(Vector3 localPosition, float speed) {
		GameObject hand = GetObject("ClawHand");

		// Up to down is 210 units, so 2.1 / 3 = 0.7 s going down and 2.1 / 0.7 = 3 s coming back
		// up.
		float seconds = Mathf.Abs(Vector3.Distance(localPosition, hand.transform.localPosition)/100/speed);
		TweenPosition.Begin(hand, seconds, localPosition).method = UITweener.Method.EaseInOut;
		return seconds;
	}

	void LeverDown()
	{
		this.buttonLever.isEnabled = false;
		this.GetObject("claw_handle").GetComponent<SpineController>().RunAnimation("activate", false, false, true);
	}
	void LeverUp()
	{
		this.buttonLever.isEnabled = true;
		this.GetObject("claw_handle").GetComponent<SpineController>().RunAnimation("idle", true, false, true);
	}
	/// <summary>
	/// Same entry as the handle drag, so both go through the isRunning guard in PullLever.
	/// </summary>
	public void OnSpriteHandle_1() {
		this.PullLever();
	}
}
