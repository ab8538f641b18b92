/*
 * Offer record that adds the game state it belongs to.
 */
using UnityEngine;

public class ETCOffer : ETCData
{
	public ETCGameController.GameState type;
}
