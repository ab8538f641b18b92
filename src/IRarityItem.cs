/// <summary>
/// An item picked by weight: DataConstants.GetRandomRarityItem draws items in proportion to their
/// rarity.
/// </summary>
public interface IRarityItem {
	float GetRarity();
}
