/*
 * Planet HUD. On preload it binds "LabelScore" to the current score, sets which objects show, and
 * refreshes on each game-state change. GamePlay shows the score and hides the play button, Main
 * does the reverse, and other states leave both as they are.
 */
using UnityEngine;

public class ETCPlanetUI : ETCUIObject {

  protected override void OnPreload () {
    base.OnPreload ();
    SetLabelValueType ("LabelScore", GameValueManager.GameValueType.CURRENT_SCORE);
    UpdateObjects ();
    Singleton<ETCGameController>.instance.OnGameStateChanged += (s) => {
      UpdateObjects ();
    };
  }

  public void OnButtonPlay () {
    // Refreshes before the restart.
    Refresh ();
    Singleton<ETCGameController>.instance.GameRestart ();
  }

  void UpdateObjects () {
    switch (Singleton<ETCGameController>.instance.state) {
    case ETCGameController.GameState.GamePlay:
      GetObject ("ButtonPlay").SetActive (false);
      GetObject ("LabelScore").SetActive (true);
      SetValue ("LabelScore", Singleton<GameValueManager>.instance.GetValue (GameValueManager.GameValueType.CURRENT_SCORE));
      break;
    case ETCGameController.GameState.Main:
      GetObject ("ButtonPlay").SetActive (true);
      GetObject ("LabelScore").SetActive (false);
      break;
    }
  }
}
