/*
 * A single character card that shows the character's sprite, or a black silhouette with a question
 * mark while locked, and scales its Scaler to 0.58 when centered or 0.33 otherwise. Unlock events
 * only set a flag, and the next Update redraws the locked state.
 */
using UnityEngine;

public class UICharacterSelectItem : ETCUIObject {

	public ETCCharacterData character;

	public void SetUnlocked (bool isUnlocked) {
		GetObject("SpriteCharacter").GetComponent<UISprite>().color = isUnlocked ? Color.white : Color.black;
		GetObject("SpriteQuestionMark").SetActive(!isUnlocked);
	}

	public void SetCenter (bool isCentered) {
		// Tweens only while active, since an inactive object would not run the tween; otherwise
		// the scale is set at once.
		if (gameObject.activeInHierarchy) {
			TweenScale.Begin(GetObject("Scaler"), 0.3f, Vector3.one * (isCentered? 0.58f : 0.33f)).method = UITweener.Method.EaseInOut;
		}
		else {
			GetObject("Scaler").transform.localScale = Vector3.one * (isCentered? 0.58f : 0.33f);
		}
	}
	
	bool isDirty;
	
	void Update () {
		if (isDirty) {
			SetUnlocked(character.isUnlocked);
			
			isDirty = false;
		}
	}

	public void SetCharacter (ETCCharacterData data, ETCConstants.ShapeType type) {
		character = data;
		SetSprite("SpriteCharacter", Singleton<ETCCharacterManager>.instance.GetCharacterSpriteName(data, type));
		
		SetUnlocked(character.isUnlocked);

		// The handler only marks the card dirty; Update applies the new state on the next frame.
		character.OnUnlock += delegate(UnlockableItem item) {
			isDirty = true;
		};
	}
}
