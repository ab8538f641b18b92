/// <summary>
/// Common record for loaded items: display text, icon, bonus, unlock requirement and a rarity value
/// exposed through IRarityItem.
/// </summary>
public class ETCData : UnlockableItem, IRarityItem
{
	public string title;
	public string description;
	public string icon;
	public Bonus bonus;
	public Requirement requirement;
	private float _rarity;
	public float GetRarity()
	{
		return this._rarity;
	}

	public void SetRarity(float rarity)
	{
		this._rarity = rarity;
	}
}
