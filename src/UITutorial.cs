/*
 * Tutorial overlay. On preload the instruction, hand and footer elements go transparent at once.
 * Showing it dims the background and clears the game panel's buttons and coin counter; hiding it
 * restores the Best button and the game counter. LoadTutorial fades elements in for a step, and
 * Countdown counts the footer down to "GO".
 */
using UnityEngine;
using System.Collections;

public class UITutorial : ETCUIObject {

  protected override void OnPreload () {
    base.OnPreload ();

    ResetTutorial ();
  }

  protected override void OnShow () {
    base.OnShow ();
    ChangeGamePanelState (UIGamePanel.ButtonState.None, UIGamePanel.CoinCounterState.None);
    ShowBackPanelCustom (GameLayerController.GameLayerMask.Default, new Color (0, 0, 0, 0.7058824f), 0.3f, "Tutorial");
  }

  protected override void OnHide () {
    base.OnHide ();
    ChangeGamePanelState (UIGamePanel.ButtonState.Best, UIGamePanel.CoinCounterState.Game);
  }

  public void ResetTutorial() {
    SetText ("LabelInstruction", string.Empty, true);
    // A duration of 0 applies the alpha at once instead of tweening.
    TweenAlpha.Begin (GetObject ("LabelInstruction"), 0, 0);
    TweenAlpha.Begin (GetObject ("SpriteHand"), 0, 0);
    TweenAlpha.Begin (GetObject ("LabelFooter1"), 0, 0);
    TweenAlpha.Begin (GetObject ("LabelFooter2"), 0, 0);
  }

  public void CompleteTutorial() {
  }

  public void LoadTutorial(ETCTutorialData data) {
    ShowText (data.description, !string.IsNullOrEmpty(data.description));
    // The hand sprite follows isHandEnabled, while its label fades in only when handText is
    // non-empty.
    ShowHand (data.handText, data.isHandEnabled);
  }

  void ShowHand (string text, bool isShow = true) {
    AnimateFade ("SpriteHand", isShow);
    ShowLabelHelper ("LabelHand", text);
  }

  void ShowText (string text, bool isShow = true) {
    ShowLabelHelper ("LabelInstruction", text);
  }

  void ShowLabelHelper (string objectName, string text) {
    ETCLabel label = GetLabel (objectName);
    // Labels with empty text are faded out instead of shown blank.
    AnimateFade (objectName, !string.IsNullOrEmpty(text));
    label.SetText (text);
  }

  public void Countdown (int count, System.Action onFinish) {
    StartCoroutine (CountdownHelper (count, onFinish));
  }

  IEnumerator CountdownHelper (int count, System.Action onFinish) {
    AnimateFade ("LabelFooter1", true);
    AnimateFade ("LabelFooter2", true);
    // Example: count 3 shows 3, 2 and 1 for one second each, then "GO" with no wait, and each step
    // bounces the label.
    for (int i = count; i >= 0; i--) {
      Singleton<PYAnimationController>.instance.Bounce (GetObject ("LabelFooter2"), 0.3f, 1.5f, 1f, 1);
      if (i == 0) {
        SetText ("LabelFooter2", "GO", true);
      } else {
        SetText ("LabelFooter2", i.ToString(), false);
        yield return new WaitForSeconds (1f);
      }
    }
    // onFinish runs right after "GO"; the footers fade out 0.3 s later.
    if (onFinish != null)
      onFinish ();
    yield return new WaitForSeconds (0.3f);
    AnimateFade ("LabelFooter1", false);
    AnimateFade ("LabelFooter2", false);
  }

}
