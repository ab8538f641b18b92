/*
 * Loads character rows from the Character CSV, keeps them in load order numbered from 1, and wires
 * each one so that completing its requirement unlocks it and unlocking it raises
 * OnCharacterUnlocked. After loading, the first character is unlocked, so the CSV must yield at
 * least one row. The only per-character value this manager adds to the save is the unlock flag,
 * written as UNLOCKED and read back into isUnlocked.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class ETCCharacterManager : ETCDataManager<ETCCharacterManager, ETCCharacterData>
{
  public List<ETCCharacterData> characterList = new List<ETCCharacterData>();
  
  public delegate void delegateOnCharacterUnlocked ( ETCCharacterData character);
  public delegateOnCharacterUnlocked OnCharacterUnlocked;
  
  protected override void OnLoadCSV()
  {
    this.csvFilename = "Character";
  }
  
  protected override void OnAddItem(Dictionary<string, string> data, ETCCharacterData item)
  {
    this.characterList.Add(item);
    
    // Set after the Add, so the first row gets 1 and the second gets 2; GetCharacter and the
    // sprite names rely on this 1-based numbering.
    item.index = this.characterList.Count;
	item.set = GetInt (data, "SET");
    item.sound = GetString (data, "SOUND");
    item.select_icon = GetString (data, "SELECT_ICON");
    item.select_callback = GetString (data, "SELECT_CALLBACK");
	item.isLotteryItem = GetInt (data, "LOTTERY")>0;
	
	// The handler ignores its argument and forwards the captured item, so listeners receive this
	// character.
	item.OnUnlock += (UnlockableItem theItem) =>
	{
      if(this.OnCharacterUnlocked != null){
        this.OnCharacterUnlocked(item);
      }
    };


    if(item.requirement != null)
    {
        item.requirement.OnComplete += (Requirement req) =>
        {
        	item.Unlock();
        };
    }
  }
  
  protected override void OnLoad()
  {
    //Unlock the first item automatically
    this.characterList[0].Unlock();
  }
  
  public ETCCharacterData GetCharacter(int index)
  {
    // Converts the 1-based index back: GetCharacter(1) returns characterList[0], while 0 or a
    // value above the count throws.
    return this.characterList[index-1];
  }

  public string GetCharacterSpriteName(ETCCharacterData data, ETCConstants.ShapeType type = ETCConstants.ShapeType.Square)
  {
    // For index 3 and a shape whose enum value is 2, this yields cmp_char_3_2.
    return string.Format("cmp_char_{0}_{1}", data.index, (int)type); 
  }
  
  public int CharactersUnlocked()
  {
    int unlocked = 0;
    foreach(ETCCharacterData data in this.characterList)
    {
      if(data.isUnlocked)
        unlocked++;
    }
    return unlocked;
  }

	protected override void OnSaveItem(MonoBehaviour i, ref JSONNode jItem)
	{
		base.OnSaveItem (i, ref jItem);
		// i must be an ETCCharacterData; any other type gives null here, and the next line then
		// throws.
		ETCCharacterData item = i as ETCCharacterData;
		jItem["UNLOCKED"] = this.BoolString(item.isUnlocked);
	}

	protected override void OnRestoreItem(MonoBehaviour i, ref JSONNode jItem)
	{
		base.OnRestoreItem (i, ref jItem);
		ETCCharacterData item = i as ETCCharacterData;
		// Sets the flag directly instead of calling Unlock(), so Unlock() and whatever it triggers
		// does not run on restore.
		item.isUnlocked = jItem["UNLOCKED"].AsBool;
	}
}
