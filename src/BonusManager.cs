/*
 * Builds Bonus components from keyed string data and applies their effects when they activate.
 * CreateItemFromData reads the type, duration, description and numbered values for one bonus slot.
 * It then wires the bonus's delegates so that activation grants coins or continues the game, and
 * both activation and deactivation are forwarded to OnBonusReceived. On load the manager
 * subscribes to the end of offline time, so every stored bonus's timer moves on by the time spent
 * away.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusManager : DataManager<BonusManager> {
  public enum BonusType {
    BONUS_NONE = 0,
    BONUS_COIN,
    BONUS_COIN_GAME,
    BONUS_CONTINUE,
  }

  public delegate void delegateOnBonusReceived (Bonus bonus, float multiplier, bool didActivate);
  public delegateOnBonusReceived OnBonusReceived;

  /// <summary>
  /// Runs on both activation and deactivation; each effect applies on activation only.
  /// </summary>
  void OnBonus(Bonus bonus, float multiplier, bool didActivate) {
    if (!didActivate)
      return;
    switch (bonus.type) {
      case BonusType.BONUS_COIN:
        CurrencyManager.instance.GainCurrency(CurrencyManager.CurrencyType.COIN, bonus.value);
        break;
      case BonusType.BONUS_CONTINUE:
        ETCGameController.instance.GameContinue();
        break;
      case BonusType.BONUS_COIN_GAME:
        // Pays coins in proportion to the CURRENT_COINS game value, scaled by the bonus value: a
        // value of 2 with 50 current coins grants 100.
        GameValueManager.GameValueType t = GameValueManager.GameValueType.CURRENT_COINS;
        float compensation = GameValueManager.instance.GetValue(t);
        CurrencyManager.instance.GainCurrency(CurrencyManager.CurrencyType.COIN, compensation * bonus.value);
        break;
    }
  }


  string BonusString {
    get {
      return "BONUS_";
    }
  }

  protected override void OnLoad() {
    TimeController.instance.OnOfflineEnd += OnOfflineEnd;
    base.OnLoad();
  }

  void OnOfflineEnd(float dt) {
    foreach (Bonus bonus in itemDictionary.Values) {
      bonus.UpdateOfflineDuration(dt);
    }
  }

  Bonus CreateItemFromData(Dictionary<string, string> data, int index = -1) {
    // Index 0 and -1 both read unsuffixed keys such as BONUS_TYPE. Index 2 reads BONUS_TYPE_2,
    // BONUS_DURATION_2 and so on.
    string suffix = index > 0 ? "_" + index : string.Empty;
    BonusType bonusType = GetTypeData<BonusType>(data, BonusString + DataConstants.DataType.TYPE + suffix);
    if (bonusType == BonusType.BONUS_NONE)
      return null;
    string suffix2 = itemDictionary.Count + "_" + bonusType;
    Bonus newObject = AddItem<Bonus>(suffix2);
    newObject.type = bonusType;
    newObject.duration = GetFloat(data, BonusString + DataConstants.DataType.DURATION + suffix);
    newObject.description = GetString(data, BonusString + DataConstants.DataType.DESCRIPTION + suffix);

    // Values come from BONUS_VALUE, then BONUS_VALUE_1, BONUS_VALUE_2 and onward, with the slot
    // suffix placed before the number. Reading stops at the first missing key or after 999.
    for (int i = 0; i < 999; i++) {
      string key = BonusString + DataConstants.DataType.VALUE + suffix +
        (i == 0 ? string.Empty : "_" + i);
      
      if (data.ContainsKey(key)) {
        newObject.AddValue(GetString(data, key));
      } else {
        break;
      }
    }

    newObject.onActivate += (bonus, multiplier) => {
      OnBonus(bonus, multiplier, true);
      Debug.Log("Bonus: " + bonus.type + ", " + bonus.value);

      if (OnBonusReceived != null) {
        OnBonusReceived(bonus, multiplier, true);
      }
    };

    // Deactivation still calls OnBonus, which returns at once. Its only effects are the log and an
    // OnBonusReceived notice with didActivate false.
    newObject.onDeactivate += (bonus, multiplier) => {
      OnBonus(bonus, multiplier, false);
      Debug.Log("Bonus: " + bonus.type + ", " + bonus.value);

      if (OnBonusReceived != null) {
        OnBonusReceived(bonus, multiplier, false);
      }
    };

    return newObject;
  }

  public Bonus GetBonus(Dictionary<string, string> data, int index = -1) {
    if (!BonusManager.instance.isLoaded) {
      Debug.LogError(base.name + ": initialise first!");
      return null;
    }
    return CreateItemFromData(data, index);
  }

  /// <summary>
  /// Builds an unsuffixed one-bonus record and sends it through the data path, so callers get the
  /// same wiring as data-driven bonuses.
  /// </summary>
  public Bonus GetBonus(BonusType type, float value, float duration = 0, string description = "") {
    Dictionary<string, string> data = new Dictionary<string, string>();
    data[BonusString + DataConstants.DataType.TYPE] = type.ToString();
    data[BonusString + DataConstants.DataType.VALUE] = value.ToString();
    data[BonusString + DataConstants.DataType.DURATION] = duration.ToString();
    data[BonusString + DataConstants.DataType.DESCRIPTION] = description.ToString();
    return GetBonus (data);
  }

}
