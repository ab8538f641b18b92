/*
 * Loads score-banded offer chances from the OfferChance CSV and returns the chance for an offer
 * type in a game state at a given score.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class ETCOfferChanceManager : ETCDataManager<ETCOfferChanceManager, ETCOfferChance>
{
  protected override void OnLoadCSV()
  {
    this.csvFilename = "OfferChance";
  }

  protected override void OnAddItem(Dictionary<string, string> data, ETCOfferChance item)
  {
	item.score = GetInt(data, "SCORE");
    foreach(string key in data.Keys)
    {
		foreach(ETCOfferType type in PYUtil.GetEnumArray<ETCOfferType>())
		{
			// Any column whose name contains an offer type's upper-case name, such as VIDEO, is
			// kept under its full column name.
			if(key.Contains(type.ToString().ToUpper()))
			{
				float chance = this.GetFloat(data, key);
				item.chances.Add(key, chance);
			}
		}
    }
  }

  public float GetOfferChance(ETCOfferType type, ETCGameController.GameState state, float score)
  {
    ETCOfferChance chanceData = null;
    foreach(ETCOfferChance data in this.list)
    {
      // Takes the first row in CSV order with SCORE strictly below score, so rows must run from
      // the highest SCORE down: with rows 100, 50 and 0, a score of 70 picks the 50 row.
      if(score > data.score)
      {
        chanceData = data;
        break;
      }
    }
    
    if(chanceData == null){
		// No row matched, for example score 0 with the rows above, so the last row is used; an
		// empty list throws here.
		chanceData = (ETCOfferChance)this.list[this.list.Count - 1];
    }
    
    // The key is TYPE_STATE in upper case; a missing column logs an error and counts as zero
    // chance.
    string key = type.ToString().ToUpper() + "_" + state.ToString().ToUpper();
    if(!chanceData.chances.ContainsKey(key))
    {
      Debug.LogError (this.name + " Key Not Found: " + key);
      return 0;
    }
    
    print (state + " " + type + " - chance: " + chanceData.chances[key]);
    return chanceData.chances[key];
    
  }
}
