/// <summary>
/// Kinds of ad offer; the OfferChance table has one chance column per kind, named with the
/// upper-case kind (VIDEO, INTERSTITIAL).
/// </summary>
public enum ETCOfferType {
	Video,
	Interstitial
}
