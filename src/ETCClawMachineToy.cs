/*
 * Shows a character on a claw-machine toy sprite; type picks the shape variant passed to the
 * manager's sprite lookup.
 */
using UnityEngine;

public class ETCClawMachineToy : MonoBehaviour {

	[HideInInspector]
	public UISprite sprite;

	void Awake()
	{
		this.sprite = PYUtil.GetComponent<UISprite>(this.gameObject, false);
	}

	public void SetCharacter (ETCCharacterData data, int type = 1)
	{
		sprite.spriteName = ETCCharacterManager.instance.GetCharacterSpriteName(data, (ETCConstants.ShapeType)type);
	}
}
