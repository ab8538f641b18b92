/*
 * Offer-chance row: a score threshold plus chances keyed by column name.
 */
using UnityEngine;
using System.Collections.Generic;

public class ETCOfferChance : ETCData
{
	public int score;
	public  Dictionary<string, float> chances = new Dictionary<string, float>();
}
