using UnityEngine;

/// <summary>
/// The character card drawn on the screenshot layer for sharing: the toy sprite in child
/// "SpriteToy" (UISprite) and the character's name in child "LabelName" (UILabel).
/// </summary>
public class ScreenShotLotteryReveal : MonoBehaviour {

	/// <summary> type is the shape type number used in the toy sprite's name, as on the claw machine toys. </summary>
	public void SetCharacter(ETCCharacterData character, int type) {
		UISprite sprite = PYUtil.GetComponent<UISprite>(FindChild("SpriteToy"), true);
		sprite.spriteName = Singleton<ETCCharacterManager>.instance.GetCharacterSpriteName(character, (ETCConstants.ShapeType)type);
		UILabel label = PYUtil.GetComponent<UILabel>(FindChild("LabelName"), true);
		label.text = Localization.Get(character.title);
	}

	GameObject FindChild(string childName) {
		foreach (Transform child in PYUtil.GetComponents<Transform>(gameObject)) {
			if (child.name == childName)
				return child.gameObject;
		}
		return null;
	}
}
