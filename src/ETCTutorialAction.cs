/*
 * One tutorial step attached to a tutorial row's object. Execute builds a method name from the
 * action type and runs it through MonoBehaviour.Invoke. Complete runs the matching COMPLETE_
 * method and OnComplete once per Execute. Hold and let-go steps slow time to 0.01 and wait for the
 * tap controller's hold event.
 */
using UnityEngine;

public class ETCTutorialAction : MonoBehaviour
{
	public enum ETCTutorialActionType
	{
		NONE,
		T_HOLD,
		T_LETGO,
		T_NO_TOUCH,
	}
	public delegate void delegateOnComplete(ETCTutorialAction action);
	public delegateOnComplete OnComplete;

	public ETCTutorialActionType type;

	bool didComplete;

	UITutorial ui;

	public void Execute(UITutorial ui)
	{
		if (type != ETCTutorialActionType.NONE)
		{
			this.ui = ui;
			didComplete = false;
			// The type picks the method: T_HOLD becomes "EXECUTE_T_HOLD". Renaming an enum member
			// requires renaming its methods.
			PYUtil.Invoke(this, () => Invoke("EXECUTE_" + type.ToString(), 0), COMPLETE_DELAY);
			print("execute " + type);
		}
	}

	const float COMPLETE_DELAY = 0.1f;
	void Complete()
	{
		if (type != ETCTutorialActionType.NONE)
		{
			// Guards against repeated hold events completing the same step twice.
			if (didComplete)
				return;
			didComplete = true;
			Invoke("COMPLETE_" + type.ToString(), 0);
			print("complete " + type);
			if (OnComplete != null)
			{
				OnComplete(this);
			}
		}
	}

	// (No Touch)
	void EXECUTE_T_NO_TOUCH()
	{
		Singleton<PYTapController>.instance.isTouchEnabled = false;
	}

	// (Hold)
	void EXECUTE_T_HOLD()
	{
		// Touch is re-enabled here because an earlier no-touch step may have turned it off.
		Time.timeScale = 0.01f;
		Singleton<PYTapController>.instance.isTouchEnabled = true;
		Singleton<PYTapController>.instance.OnHoldChanged += COMPLETE_T_HOLD_HELPER;
	}

	void COMPLETE_T_HOLD()
	{
		Time.timeScale = 1.0f;
		// Unsubscribing stops later holds from reaching Complete after this step is done.
		Singleton<PYTapController>.instance.OnHoldChanged -= COMPLETE_T_HOLD_HELPER;
	}

	// (Let go)
	void EXECUTE_T_LETGO()
	{
		Time.timeScale = 0.01f;
		Singleton<PYTapController>.instance.isTouchEnabled = true;
		Singleton<PYTapController>.instance.OnHoldChanged += COMPLETE_T_LETGO_HELPER;
	}

	void COMPLETE_T_LETGO()
	{
		Time.timeScale = 1.0f;
		Singleton<PYTapController>.instance.OnHoldChanged -= COMPLETE_T_LETGO_HELPER;
	}

	void COMPLETE_T_HOLD_HELPER(bool isHold)
	{
		if (isHold)
		{
			Complete();
		}
	}

	void COMPLETE_T_LETGO_HELPER(bool isHold)
	{
		if (!isHold)
		{
			Complete();
		}
	}
}
