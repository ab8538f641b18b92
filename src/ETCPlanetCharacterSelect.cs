/*
 * Fills a character-select planet. Initialize spaces one character per entry evenly around the
 * circle, subscribes to character-index changes, and applies the current index. SetCharacter
 * deselects every character, moves the highlight sprite onto the chosen one and selects it. If
 * this planet lacks the index, the sprite is hidden and hasSelectedCharacter turns false, which
 * the controller uses to find the planet that holds the selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class ETCPlanetCharacterSelect : MonoBehaviour {

  [HideInInspector]
  public ETCPlanet planet;

  public GameObject spriteObject;
  public SpriteRenderer spritePlanet;

  public bool hasSelectedCharacter;

  /// <summary>
  /// Keyed by the character data index; adding the same index again replaces the entry.
  /// </summary>
  public Dictionary<int, ETCCharacterSelectPlayer> characters = new Dictionary<int, ETCCharacterSelectPlayer>();

  public void Initialize (List<ETCCharacterData> list) {
    planet = GetComponent<ETCPlanet>();
    for (int i = 0; i < list.Count; i++) {
      var d = list[i];
      // Example: four characters sit at 0, 90, 180 and 270 degrees.
      AddCharacter (d, (float) i / list.Count * 360f);
    }

    Singleton<GameValueManager>.instance.OnValueChanged += (t, v) => {
      if (t == GameValueManager.GameValueType.CHARACTER_INDEX) {
        SetCharacter ((int)v);
      }
    };
    SetCharacter (Singleton<GameValueManager>.instance.GetInt (GameValueManager.GameValueType.CHARACTER_INDEX));
  }

  public void AddCharacter(ETCCharacterData data, float angle) {
    ETCPlayer player = Singleton<PYPrefabController>.instance.InstantiatePrefab ("Gameplay/ETCCharacterSelectPlayer", gameObject, false).GetComponent<ETCPlayer>();
    player.planet = planet;
    player.index = data.index;
    player.angle = angle;
    player.spine.sortingLayer = "BG";
    player.spine.sortingOrder = 0;

    var c = player.gameObject.GetComponent<ETCCharacterSelectPlayer> ();
    c.player = player;

    characters [data.index] = c;
    player.Appear ();
  }

  public void SetCharacter (int index) {
    if (characters.ContainsKey (index)) {
      spriteObject.SetActive (true);
      foreach (var c in characters.Values) {
        // Every character is deselected first, so at most one stays selected.
        c.Deselect ();
      }
      // worldPositionStays is false, so the sprite keeps its local offset relative to its new
      // parent.
      spriteObject.transform.SetParent(characters[index].transform, false);
      characters[index].Select();
    } else {
      spriteObject.SetActive (false);
    }
    hasSelectedCharacter = spriteObject.activeSelf;
  }

  public void OnClick () {
    planet.Bounce ();
  }
}
