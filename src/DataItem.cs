/*
 * Pairs bonuses with the requirements that unlock them. Each time a requirement completes, all
 * bonuses activate if every requirement now reports complete. The bonus and requirement properties
 * return the first entry and throw on an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataItem : MonoBehaviour {

  [SerializeField]
  private List<Bonus> bonuses = new List<Bonus>();
  public Bonus bonus {
    get {
      return bonuses[0];
    }
  }

  [SerializeField]
  private List<Requirement> requirements = new List<Requirement>();
  public Requirement requirement {
    get {
      return requirements[0];
    }
  }

  // Set Methods
  public void AddBonus(Bonus bonus) {
    if (bonus != null) {
      bonuses.Add(bonus);
    }
  }

  public void AddRequirement(Requirement req) {
    if (req != null) {
      req.OnComplete += OnComplete;
      requirements.Add(req);
    }
  }

  // Complete methods
  void OnComplete(Requirement req) {
    // A bonus that is already running a timed duration ignores the repeated Activate.
    if (checkRequirements()) {
      activateBonuses();
    }
  }

  bool checkRequirements() {
    bool success = true;
    foreach (var req in requirements) {
      if (!req.isComplete) {
        success = false;
      }
    }
    return success;
  }

  void activateBonuses() {
    foreach (var bonus in bonuses) {
      bonus.Activate();
    }
  }
}
