/*
 * Keeps player currency balances and applies spends and gains, optionally held back until an
 * animation finishes. Balances live in a dictionary, mirrored in a list indexed by enum value.
 * OnLoad sizes that list, links each currency to its BONUS_ bonus type and sets the starting
 * coins; OnSave and OnRestore write and read balances as JSON strings. SpendCurrency checks the
 * balance minus pending animated spends, then ChangeCurrency either applies the change at once or
 * queues it on the animation's finish.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds a currency type and amount, created as a child object by GetCurrencyData.
/// </summary>
public class CurrencyData: MonoBehaviour {
  public CurrencyManager.CurrencyType type;
  public double value;
}

public class CurrencyManager : DataManager<CurrencyManager> {

  public enum CurrencyType {
    COIN = 0,
  }

  public delegate void delegateOnCurrencyChanged(CurrencyType type, double difference);
  public delegateOnCurrencyChanged OnCurrencyChanged;

  public delegate void delegateOnNotEnoughCurrency(CurrencyType type, double difference);
  public delegateOnNotEnoughCurrency OnNotEnoughCurrency;

  public double cps;

  [SerializeField]
  private List<double> currencyList = new List<double>();

  // Dictionaries
  private Dictionary<CurrencyType, double> dictionary = new Dictionary<CurrencyType, double>();
  private Dictionary<BonusManager.BonusType, CurrencyType> bonusTypeDictionary = new Dictionary<BonusManager.BonusType, CurrencyType>();

  // Setters/Getters
  public double GetCurrency(CurrencyType type) {
    // The dictionary indexer throws for a type that was never set. OnLoad sets COIN.
    return dictionary[type];
  }

  public void AddCurrency(CurrencyType type, double value) {
    SetCurrency(type, GetCurrency(type) + value);
  }

  public void SetCurrency(CurrencyType type, double value) {
    // Negative results are clamped to 0, so an overspend empties the balance instead of going
    // below zero. The list write needs OnLoad to have added one entry per currency first.
    dictionary[type] = value > 0 ? value : 0;
    currencyList[(int)type] = GetCurrency(type);
  }

  public string GetKey(CurrencyType type) {
    return type.ToString().ToUpper();
  }

  // Data methods
  public CurrencyData GetCurrencyData(Dictionary<string, string> data) {
    // The indexer throws when the key is absent, while an empty type returns null. The new child
    // object is named by type and value, for example COIN_50.
    string cType = data ["CURRENCY_TYPE"];
    if (!string.IsNullOrEmpty(cType)) {
      GameObject obj = new GameObject();
      obj.transform.parent = gameObject.transform;
      CurrencyData newObject = obj.AddComponent<CurrencyData>();
      newObject.type = (CurrencyType)System.Enum.Parse(typeof (CurrencyType), cType);
      newObject.value = GetDouble(data, "CURRENCY_VALUE");
      obj.name = newObject.type + "_" + newObject.value;
      return newObject;
    }
    return null;
  }

  public bool GetCurrencyType(BonusManager.BonusType type, out CurrencyType cType) {
    if (bonusTypeDictionary.ContainsKey(type)) {
      cType = bonusTypeDictionary[type];
      return true;
    }
    Debug.LogError("Currency Type Not Found!");
    cType = CurrencyType.COIN;
    return false;
  }

  public BonusManager.BonusType GetBonusType(CurrencyType type) {
    foreach (BonusManager.BonusType bType in bonusTypeDictionary.Keys) {
      CurrencyType cType = bonusTypeDictionary[bType];
      if (cType == type) {
        return bType;
      }
    }
    Debug.LogError("Invalid Currency Type!");
    return BonusManager.BonusType.BONUS_NONE;
  }

  protected override void OnLoad() {
    foreach (CurrencyType type in PYUtil.GetEnumArray<CurrencyType>()) {
      currencyList.Add(0);
      // Each currency needs a matching bonus name: COIN maps to BONUS_COIN, and Enum.Parse throws
      // if there is none.
      BonusManager.BonusType bonusType = (BonusManager.BonusType)System.Enum.Parse(typeof(BonusManager.BonusType), "BONUS_" + type.ToString().ToUpper());
      bonusTypeDictionary[bonusType] = type;
    }
    SetCurrency(CurrencyType.COIN, GameValueManager.instance.GetValue("COIN_START")); // Defaults
    base.OnLoad();
  }

  protected override void OnSave(ref SimpleJSON.JSONNode node) {
    foreach (CurrencyType type in PYUtil.GetEnumArray<CurrencyType>()) {
      string key = GetKey(type);
      node[key] = GetCurrency(type).ToString();
    }
    base.OnSave(ref node);
  }

  protected override void OnRestore(ref SimpleJSON.JSONNode node) {
    foreach (CurrencyType type in PYUtil.GetEnumArray<CurrencyType>()) {
      string key = GetKey(type);
      double val = node[key].AsDouble;
      SetCurrency(type, val);
    }
    base.OnRestore(ref node);
  }

  // Spends issued with an animation that has not finished yet.
  double pendingSpend;

  // Convenience methods
  public bool SpendCurrency(CurrencyType type, double amount, PYAnimation anim = null) {
    // Available means the balance minus animated spends still in flight. With 100 coins and a
    // 30-coin animated spend pending, a spend of 80 fails and reports a shortfall of 10.
    double current = GetCurrency(type) - pendingSpend;
    if (current >= amount) {
      ChangeCurrency(type, -amount, anim);
      return true;
    } else {
      if (OnNotEnoughCurrency != null) {
        OnNotEnoughCurrency(type, amount - current);
      }
      return false;
    }
  }

  public void GainCurrency(CurrencyType type, double amount, PYAnimation anim = null) {
    ChangeCurrency(type, amount, anim);
  }

  void ChangeCurrency(CurrencyType type, double amount, PYAnimation anim = null) {
    if (anim != null) {
      // With an animation, the balance changes only when the animation reports finishing; until
      // then a spend counts against the balance that SpendCurrency checks.
      pendingSpend -= System.Math.Min(amount, 0);
      anim.onFinish += () => {
        pendingSpend += System.Math.Min(amount, 0);
        ChangeCurrencyHelper(type, amount);
      };
    } else {
      ChangeCurrencyHelper(type, amount);
    }
  }

  void ChangeCurrencyHelper(CurrencyType type, double amount) {
    // Zero amounts are ignored, so OnCurrencyChanged never fires for them.
    if (System.Math.Abs (amount) > 0) {
      AddCurrency(type, amount);
      if (OnCurrencyChanged != null) {
        OnCurrencyChanged(type, amount);
      }
    }
  }
}
