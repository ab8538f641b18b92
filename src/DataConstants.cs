/*
 * Holds data key names and text helpers for picking an item at random weighted by rarity and for
 * filling description templates. Templates use the {v}, {v%}, {d} and {infoN} placeholders. The
 * Requirement and Bonus overloads choose which value to insert and pass it to the float overload,
 * which formats numbers through ValueString.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataConstants {

  public enum DataType {
    ID = 0,
    TITLE,
    DESCRIPTION,
    VALUE,
    TYPE,
    ICON,
    SOUND,
    DURATION,
    RARITY,
  };

  // Rarity method
  public static T GetRandomRarityItem<T>(List<T> list) where T : IRarityItem {
    T ret = default(T);
    // Sum rarities
    float sum = 0f;
    foreach(T item in list) {
      sum += item.GetRarity();
    }
    // Get random item between 0 and sum
    float rn = Random.Range(0f, sum);

    // Discover where rn lies on weighted list
    float wSum = 0;
    int ind = 0;
    foreach(T item in list) {
      wSum += item.GetRarity();
      if (wSum >= rn) {
        ind = list.IndexOf(item);
        ret = item;
        break;
      }
    }

    // fallback for rare cases
    if (ret == null) {
      ind = (list.Count - 1);
      ret = list[ind];
    }

    return ret;
  }

  public static string GetDescriptionString(string desc, float val, List<string> info = null) {
    desc = desc.Trim().Replace("{v%}", (Mathf.Abs(val) * 100f).ToString() + "%").Replace("{v}", Mathf.Abs(val).ToString());
    if (info != null) {
      for (int i = 0; i < info.Count; i++) {
        desc = desc.Replace("{info" + (i + 1) + "}", info [i]);
      }
    }
    return DescriptionString(desc);
  }
  
  public static string DescriptionString(string desc) {
    return desc;
  }
  
  public static string DescriptionString(string desc, Requirement req, float value = 0) {
    if (req != null) {
      // A nonzero value argument overrides req.value. {d} gets 0, and {infoN} is filled from
      // req.info afterwards.
      return InfoString(DescriptionString(desc, Mathf.Abs(value) > 0 ? value : req.value, 0), req);
    }
    return DescriptionString(desc);
  }
  
  public static string DescriptionString(string desc, Bonus bonus, float value = 0) {
    if (bonus != null) {
      // Here {d} is filled from bonus.duration.
      return DescriptionString(desc, Mathf.Abs(value) > 0 ? value : bonus.value, bonus.duration);
    }
    return DescriptionString(desc);
  }
  
  public static string DescriptionString(string desc, float value, float duration = 0) {
    
    if (string.IsNullOrEmpty(desc)) {
      return string.Empty;
    }
    // {v} and {v%} use the absolute value, so no sign ever appears in the text.
    string newValString = ValueString(Mathf.Abs(value), 1);
    string newValPercentString = ValueString(Mathf.Abs(value * 100f), 1);
    string newDurString = ValueString(duration, 1);
    string newDesc = DescriptionString(desc).Trim().Replace("{v%}", newValPercentString + "%").Replace("{v}", newValString).Replace("{d}", newDurString);
    return newDesc;
  }

  static string InfoString(string theString, Requirement req) {
    List<string> infoArray = req.info;
    string newString = theString;
    for (int i = 0; i < infoArray.Count; i++) {
      newString = newString.Replace("{info" + (i+1) + "}", DescriptionString(infoArray[i]));
    }
    return newString;
  }

  static string ValueString(double value, int decimals = 1) {
    // The format has only optional digits, so trailing zeros and a leading zero are dropped: 0.5
    // prints as .5 and 0 as an empty string.
    string form = "########################.########################";
    string valString = PYMath.FloorToDecimalPlaces (value, decimals).ToString(form);
    return valString;
  }
}
