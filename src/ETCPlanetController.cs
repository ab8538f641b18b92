/*
 * A singleton that owns one ETCPlanetList per non-None PlanetState and forwards each list's
 * selection and count events, tagged with that state. Initialize must run once. It maps game
 * states onto planet states and splits the unlocked characters into character-select planets of up
 * to 11. It also keeps the planet holding the selected character current and moves the camera when
 * that selection changes during character select. Last, it registers the planet found through
 * ETCPlanetShapeSpawner as the gameplay planet. A state change activates the new state's planets
 * at once and deactivates the rest one second later.
 */
using UnityEngine;
using System.Collections.Generic;

public class ETCPlanetController : Singleton<ETCPlanetController> {

  public enum PlanetState {
    None,
    GamePlay,
    CharacterSelect
  }

  public delegate void delegateOnPlanetSelectionChanged (PlanetState state, ETCPlanetList pl);
  public delegate void delegateOnPlanetCountChanged (PlanetState state, ETCPlanetList pl);

  public delegateOnPlanetSelectionChanged OnPlanetSelectionChanged;
  public delegateOnPlanetCountChanged OnPlanetCountChanged;

  [SerializeField]
  PlanetState _state;
  public PlanetState state {
    get {
      return _state;
    }
    set {
      // Setting the same state again does nothing, so the planet switch runs only on a real
      // change.
      if (_state != value) {
        _state = value;
        UpdateState ();
      }
    }
  }

  public List<Sprite> characterPlanetSprites;
  public List<GameObject> roots;

  public Dictionary<PlanetState, ETCPlanetList> planetLists = new Dictionary<PlanetState, ETCPlanetList>();

  public void Initialize () {
    foreach (var state in PYUtil.GetEnumArray<PlanetState>()) {
      // None has no planets, no list and no root.
      if (state == PlanetState.None)
        continue;

      var pl = gameObject.AddComponent<ETCPlanetList> ();
      planetLists[state] = pl;
      // Each closure captures its own loop state and list, so listeners learn which list raised
      // the event.
      pl.OnPlanetSelectionChanged += () => {
        if (OnPlanetSelectionChanged != null)
          OnPlanetSelectionChanged (state, pl);
      };
      pl.OnPlanetCountChanged += () => {
        if (OnPlanetCountChanged != null)
          OnPlanetCountChanged (state, pl);
      };

    }

    Singleton<ETCGameController>.instance.OnGameStateChanged += (state) => {
      switch (state) {
      case ETCGameController.GameState.Main:
      case ETCGameController.GameState.GamePlay:
        this.state = PlanetState.GamePlay;
        break;
      case ETCGameController.GameState.CharacterSelect:
        this.state = PlanetState.CharacterSelect;
        break;
      }
    };

    {
      // Example: 25 unlocked characters make planets of 11, 11 and 3.
      var charactersPerPlanet = 11;
      var list = new List<ETCCharacterData>();
      foreach (var c in Singleton<ETCCharacterManager>.instance.characterList) {
        if (c.isUnlocked) {
          list.Add(c);
          if (list.Count >= charactersPerPlanet) {
            AddPlanetCharacterSelect(list);
            list.Clear();
          }
        }
      }
      
      // Puts the remainder on a planet; an empty remainder makes AddPlanetCharacterSelect return
      // null and add nothing.
      AddPlanetCharacterSelect(list);
      SetToSelectedCharacterPlanet ();

      Singleton<ETCCharacterManager>.instance.OnCharacterUnlocked += (character) => {
        var cpl = planetLists [PlanetState.CharacterSelect];
        var p = cpl.list [cpl.list.Count - 1];
        var selectPlanet = p.GetComponent<ETCPlanetCharacterSelect>();
        // A new unlock goes onto the last planet at angle 0, unless that planet already holds 11,
        // in which case it starts a new planet.
        if (selectPlanet.characters.Count >= charactersPerPlanet) {
          AddPlanetCharacterSelect (new List<ETCCharacterData>(){character});
        } else {
          selectPlanet.AddCharacter (character, 0);
        }
      };
    }

    Singleton<GameValueManager>.instance.OnValueChanged += (t, v) => {
      if (t == GameValueManager.GameValueType.CHARACTER_INDEX) {
        SetToSelectedCharacterPlanet ();
      }
    };

    Singleton<ETCPlanetController>.instance.OnPlanetSelectionChanged += (state, pl) => {
      if (state == ETCPlanetController.PlanetState.CharacterSelect && Singleton<ETCGameController>.instance.state == ETCGameController.GameState.CharacterSelect) {
        Singleton<ETCGameController>.instance.camFollow.Move (pl.planet.transform.position);
      }
    };

    // The gameplay list holds just the scene planet that carries a shape spawner.
    var p1l = planetLists [PlanetState.GamePlay];
    var p1 = FindObjectOfType<ETCPlanetShapeSpawner> ().GetComponent<ETCPlanet>();
    p1l.AddPlanet (p1);
    p1l.planet = p1;
  }

  void SetToSelectedCharacterPlanet () {
    var psl = planetLists [PlanetState.CharacterSelect];
    foreach (var p in psl.list) {
      if (p.GetComponent<ETCPlanetCharacterSelect> ().hasSelectedCharacter) {
        psl.planet = p;
        break;
      }
    }
  }

  ETCPlanet AddPlanetCharacterSelect (List<ETCCharacterData> list = null)
  {
    // An empty or null list creates no planet.
    if (list != null && list.Count > 0) {
      var planet = Singleton<PYPrefabController>.instance.InstantiatePrefab("Gameplay/ETCPlanetCharacterSelect", GetRoot(PlanetState.CharacterSelect), true).GetComponent<ETCPlanet>();
      var list2 = planetLists[PlanetState.CharacterSelect];
      list2.AddPlanet (planet);
      var count = list2.list.Count;
      // Example: the first planet sits at x = -10, the second at 10 and the third at 30, all at y
      // = 20.
      planet.transform.localPosition = new Vector3((count - 1.5f) * 20f, 20, 0);

      var selectPlanet = planet.GetComponent<ETCPlanetCharacterSelect>();
      // Sprites are picked by planet count, so characterPlanetSprites needs an entry for every
      // planet created.
      selectPlanet.spritePlanet.sprite = characterPlanetSprites [count - 1];
      if (list != null)
        selectPlanet.Initialize(list);

      return planet;
    }
    return null;
  }

  GameObject GetRoot (PlanetState s) {
    // Offset by one because None has no root: GamePlay uses roots[0] and CharacterSelect uses
    // roots[1].
    return roots[(int)s - 1];
  }

  void UpdateState () {
    // Restarting cancels a pending deactivation from an earlier switch, so fast switches don't
    // hide the planets now in use.
    StopCoroutine ("UpdateStateHelper");
    StartCoroutine ("UpdateStateHelper");
  }

  System.Collections.IEnumerator UpdateStateHelper () {
    if (planetLists.ContainsKey (state)) {
      var pl1 = planetLists [state];
      foreach (var planet in pl1.list) {
        planet.gameObject.SetActive (true);
      }
      // The old planets stay active for one second after the new ones appear.
      yield return new WaitForSeconds (1f);
      foreach (var pl in planetLists.Values) {
        if (pl != pl1) {
          foreach (var planet in pl.list) {
            planet.gameObject.SetActive (false);
          }
        }
      }
    }
  }
}
