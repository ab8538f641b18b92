/*
 * Holds the gameplay mode flags for one planet. Each setter acts only on a real change and then
 * refreshes the spawner's shapes. The mono settings also recolour the background of the default
 * layer's camera. UpdateModes picks mono mode from monoSpawnMode, and planet with its spawner must
 * be assigned before any setter changes a value.
 */
using UnityEngine;
using System;

public class ETCPlanetMode : MonoBehaviour {
  [HideInInspector]
  public ETCPlanet planet;

  [SerializeField]
  bool _isMovementMode;
  public bool isMovementMode {
    get {
      return _isMovementMode;
    }
    set {
      if (_isMovementMode !=  value) {
        _isMovementMode = value;
        planet.spawner.UpdateShapes ();
      }
    }
  }

  [SerializeField]
  bool _isColorMode;
  public bool isColorMode {
    get {
      return _isColorMode;
    }
    set {
      if (_isColorMode != value) {
        _isColorMode = value;
        planet.spawner.UpdateShapes ();
      }
    }
  }

  [SerializeField]
  bool _isDisappearMode;
  public bool isDisappearMode {
    get {
      return _isDisappearMode;
    }
    set {
      if (_isDisappearMode != value) {
        _isDisappearMode = value;
        planet.spawner.UpdateShapes ();
      }
    }
  }

  [SerializeField]
  bool _isMonoMode;
  public bool isMonoMode {
    get {
      return _isMonoMode;
    }
    set {
      if (_isMonoMode !=  value) {
        _isMonoMode = value;
        UpdateMono ();
      }
    }
  }

  public enum MonoStyle {
    Normal,
    Dark
  }

  [SerializeField]
  MonoStyle _monoStyle;
  public MonoStyle monoStyle {
    get {
      return _monoStyle;
    }
    set {
      if (_monoStyle != value) {
        _monoStyle = value;
        UpdateMono ();
      }
    }
  }

  public enum MonoSpawnMode {
    None,
    Fixed,
    Random
  }
  public MonoSpawnMode monoSpawnMode;

  public void UpdateModes () {
    // None turns mono off, Fixed turns it on, and Random turns it on when a value in [0,1] exceeds
    // 0.8, about one time in five.
    isMonoMode = monoSpawnMode == MonoSpawnMode.None ? false
      : monoSpawnMode == MonoSpawnMode.Fixed ? true
      : UnityEngine.Random.Range (0f, 1f) > 0.8f ? true : false;
  }

  void UpdateMono () {
    // Dark only when mono is on and the style is Dark; otherwise the background is light grey at
    // 220/255 per channel.
    var isDark = monoStyle == MonoStyle.Dark && isMonoMode;
    Singleton<GameLayerController>.instance.GetLayer (GameLayerController.GameLayerMask.Default).cam.backgroundColor = isDark ? Color.black : new Color(220f/255f, 220f/255f, 220f/255f);
    planet.spawner.UpdateShapes ();
  }

}
