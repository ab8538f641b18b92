/*
 * Groups offers from the Offers CSV by game state. It decides whether to show a video offer or an
 * interstitial by a random roll against the chance that ETCOfferChanceManager gives for the
 * current score.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class ETCOfferManager : ETCDataManager<ETCOfferManager, ETCOffer>
{
	public  Dictionary<ETCGameController.GameState, List<ETCOffer> > dictionary = new Dictionary<ETCGameController.GameState, List<ETCOffer>>();
  
  protected override void OnLoadCSV()
  {
    this.csvFilename = "Offers";
  }

  protected override void OnAddItem(Dictionary<string, string> data, ETCOffer item)
  {
	item.type = this.GetTypeData<ETCGameController.GameState>( data, null);
    
    // Rows that share a state go into the same list, which is created on first use.
    if(!this.dictionary.ContainsKey(item.type)){
		this.dictionary[item.type] = new List<ETCOffer>();
    }
    
    this.dictionary[item.type].Add(item);
  }

  public ETCOffer GetOffer(ETCGameController.GameState state)
  {
    float chance = Singleton<ETCOfferChanceManager>.instance.GetOfferChance(ETCOfferType.Video, state, Singleton<GameValueManager>.instance.GetValue(GameValueManager.GameValueType.CURRENT_SCORE));
    // Passes with about the given probability: a chance of 0 never passes, and 0.25 passes roughly
    // one time in four.
    if(UnityEngine.Random.Range(0f, 1f) < chance)
    {
      // The state must have at least one offer row, or this dictionary lookup throws.
      ETCOffer offer = PYUtil.RandomFromList(this.dictionary[state]);
      return offer;
    }
    return null;
  }

  public bool GetInterstitial(ETCGameController.GameState state)
  {
    float chance = Singleton<ETCOfferChanceManager>.instance.GetOfferChance(ETCOfferType.Interstitial, state, Singleton<GameValueManager>.instance.GetValue(GameValueManager.GameValueType.CURRENT_SCORE));
      return UnityEngine.Random.Range(0f, 1f) < chance;
  }
}
