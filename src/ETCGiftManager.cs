/*
 * Runs a timed gift cycle. A PYSpawner created at load fires on intervals read from the GiftTimer
 * CSV, and each firing picks a gift by rarity and raises OnGiftReady, but only when no gift is
 * pending. ClaimGift activates the pending gift's bonus, raises OnGiftClaimed, clears the gift and
 * advances the spawner. The FIRSTGIFT row is kept out of random draws. TimeController's new-day
 * event resets the spawner, and its offline-time event subtracts the elapsed time from it.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class ETCGiftManager : ETCDataManager<ETCGiftManager, ETCGiftData>
{
  public delegate void delegateOnGiftReady ( ETCGiftData gift);
  public delegateOnGiftReady OnGiftReady;
  public delegate void delegateOnGiftClaimed ( ETCGiftData gift);
  public delegateOnGiftClaimed OnGiftClaimed;
  public PYSpawner spawner;  
  public ETCGiftData gift;
  private ETCGiftData firstGift;
  
  protected override void OnLoadCSV()
  {
    this.csvFilename = "Gift";
    
    GameObject go = new GameObject("Spawners");
    go.transform.SetParent(this.transform, false);  
    
    spawner = go.AddComponent<PYSpawner>();
    spawner.OnSpawn += (PYSpawner s) => { this.GiftReady(); };
	
	List<Dictionary<string, string>> timers = new List<Dictionary<string, string>>(Singleton<CSVController>.instance.ReadCSVFile("GiftTimer"));
	foreach(Dictionary<string, string> t in timers)
	{
		float  time = GetFloat(t, DataConstants.DataType.VALUE.ToString ());
	    // Each VALUE is multiplied by 60 before use, so a value of 5 adds 300.
	    spawner.spawnTimes.Add(time * 60);
	}
    
    Singleton<TimeController>.instance.OnClaimOfflineTime += OnClaimOfflineTime;
    Singleton<TimeController>.instance.OnNewDay += OnNewDay;
  }
	
  protected override void OnLoad()
  {
    this.firstGift = (ETCGiftData)this.GetItem("FIRSTGIFT");
    // Removed from list so GetRandomRarityItem can never draw it; it is handed out only through
    // FirstGift.
    this.list.Remove(firstGift);
  }
  
  public void FirstGift()
  {
    this.gift = firstGift;
    print ("FirstGift: " + firstGift);
  }
  
  private void OnNewDay()
  {
    this.spawner.Reset();
  }
  
  private void OnClaimOfflineTime(float dt)
  {
    this.spawner.SubtractTime(dt);
  }
  
  private void GiftReady()
  {
    // A firing while a gift is still unclaimed is ignored, and the pending gift stays.
    if(this.gift == null){
      this.gift = DataConstants.GetRandomRarityItem<ETCGiftData>(this.list);
      print ("GiftReady: " + gift);
      if(this.OnGiftReady != null){
        this.OnGiftReady(this.gift);
      }
    }
  }
  
  public int GetNextGiftSeconds()
  {
    return this.spawner.counter;
  }
  
  public void ClaimGift()
  {
    if(this.gift != null)
    {
      Singleton<GameValueManager>.instance.AddValue(GameValueManager.GameValueType.GIFT_CLAIMS, 1);
      this.gift.bonus.Activate();
      
      if(this.OnGiftClaimed != null){
        // Raised before gift is cleared, so listeners can still read this.gift.
        this.OnGiftClaimed(this.gift);
      }
      
      this.gift = null;
      
      this.spawner.Next();
    }
  }
  	
	protected override void OnSave(ref JSONNode node)
	{
		// An empty name is written when no gift is pending.
		node["GIFT"] = this.gift != null ? this.gift.name : string.Empty;
		node["SPAWNER"] = this.spawner.SaveSpawner();
		base.OnSave (ref node);
	}
	
	protected override void OnRestore(ref JSONNode node)
	{
		this.gift = (ETCGiftData)this.GetItem(node["GIFT"]);
		this.spawner.RestoreSpawner(node["SPAWNER"]);
		base.OnRestore(ref node);
	}
}
