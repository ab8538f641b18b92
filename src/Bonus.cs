/*
 * Runs a timed bonus: it holds a type, duration, description and parsed values, and reports start
 * and end through two delegates. Activate starts the countdown, Update or UpdateOfflineDuration
 * run it down, and Deactivate fires when no time is left. Callers read the first stored value and
 * its text form.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bonus : MonoBehaviour {

  public delegate void delegateActivate(Bonus bonus, float multiplier);
  public delegateActivate onActivate;

  public delegate void delegateDeactivate(Bonus bonus, float multiplier);
  public delegateDeactivate onDeactivate;

  public BonusManager.BonusType type;

  public float duration;
  public string _description;

  [SerializeField]
  private List<float> values = new List<float>();
  [SerializeField]
  private List<string> valueStrings = new List<string>();
  public float multiplier = 1f;

  /// <summary>
  /// Returns the first parsed value, or 1 when none were added.
  /// </summary>
  public float value {
    get {
      if (values.Count > 0) {
        return values[0];
      }
      return 1f;
    }
  }

  public string valueString {
    get {
      if (valueStrings.Count > 0) {
        return valueStrings[0];
      }
      return string.Empty;
    }
  }

  /// <summary>
  /// Null or empty text is skipped. Text that fails to parse is still stored, paired with the 0
  /// that TryParse writes on failure.
  /// </summary>
  public void AddValue(string value) {
    if (string.IsNullOrEmpty(value)) {
      return;
    }
    float v;
    float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v);

    // Clamp
    v  = Mathf.Clamp(v, float.MinValue, float.MaxValue);

    valueStrings.Add(value);
    values.Add(v);
  }

  public string description {
    get {
      return DataConstants.DescriptionString(this._description, this);
    }
    set {
      this._description = value;
    }
  }

  public float durationRemaining;

  private bool _isActive = false;
  public bool isActive {
    get {
      return _isActive && duration > 0;
    }
  }

  public bool Activate(float multiplier) {
    // Only a running timed bonus refuses. A zero-duration bonus can be activated again and fires
    // onActivate each time.
    if (_isActive && duration > 0) {
      return false;
    }

    this._isActive = true;
    this.durationRemaining = this.duration;
    this.multiplier = multiplier;

    if (onActivate != null) {
      onActivate(this, multiplier);
    }

    Debug.Log("Bonus Activate: " + this.name + " for " + this.duration + " x" + multiplier);

    return true;
  }

  public bool Activate() {
    return Activate(1);
  }

  void Update() {
    updateDuration(Time.deltaTime);
  }

  void updateDuration(float dt) {
    if (_isActive && duration > 0) {
      // Time is used up in slices of at most 1/50 s, so dt = 0.05 runs as 0.02, 0.02 and 0.01.
      // Once durationRemaining is at or below zero while dt is still left, Deactivate runs and the
      // rest of dt is dropped.
      float minDt = 1 / 50f;
      while (dt > 0) { 
        if (durationRemaining > 0) {
          if (dt < minDt) {
            minDt = dt;
          }
          dt -= minDt;
          durationRemaining -= minDt;
        } else {
          Deactivate();
          break;
        }
      }
    }
  }

  public void UpdateOfflineDuration(float dt) {
    updateDuration(dt);
  }

  public bool Deactivate() {
    if (!_isActive && duration > 0) {
      return false;
    }

    this._isActive = false;

    if (onDeactivate != null) {
      onDeactivate(this, multiplier);
    }

    Debug.Log("Bonus Deactivate: " + this.name + " after time " + this.duration);

    return true;
  }
}
