/*
 * Builds rounds of shapes around the planet. Spawn resets the sweep to startAngle, builds a round
 * and reschedules itself every 360/speed seconds. A round comes from the tutorial queue if it has
 * entries, otherwise from a random layout that hardens with the round number. Each shape is
 * created inactive and queued with its angle. Update advances the sweep, and once the sweep passes
 * the next queued angle, SpawnShape dequeues that shape, adds it to shapes and raises
 * OnShapeSpawned. StopSpawn and Reset halt this cycle.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ETCPlanetShapeSpawner : MonoBehaviour {
  public delegate void delegateOnShapeSpawned (ETCShape shape);
  public delegate void delegateOnNewRound ();
  public delegateOnShapeSpawned OnShapeSpawned;
  public delegateOnNewRound OnNewRound;

  [HideInInspector]
  public ETCPlanet planet;

  /// <summary>
  /// These three are rerolled each round by SpawnForCurrentScore.
  /// </summary>
  int colorChangeDistance;
  int colorChangeCount;
  int gapCount;
  string percentageString;

  [SerializeField]
  float _size = 1;
  public float size {
    get {
      return _size;
    }
    set {
      if (_size != value) {
        _size = value;
        UpdateShapes ();
      }
    }
  }

  float currentAngle;
  float nextSpawnAngle;
  public float startAngle = 120;
  public float spawnAngleSpeed = 120;
  public float speed = 120;
  public List<ETCShape> shapes = new List<ETCShape>();
  int roundNumber;

  public float coinChance = 0.5f;

  Queue<ETCTutorialData> tutorialData = new Queue<ETCTutorialData> ();

  public void InitializeTutorial (List<ETCTutorialData> tutorialData) {
    foreach (var d in tutorialData) {
      this.tutorialData.Enqueue (d);
    }
  }

  public void StopSpawn () {
    // 360 makes Update's range check fail until the next Spawn resets the sweep.
    currentAngle = 360;
    CancelInvoke ();
  }

  public void Reset () {
    StopSpawn ();
    roundNumber = 1;
    foreach (var shape in shapes) {
      shape.gameObject.SetActive (false);
    }
    shapes.Clear ();
    tutorialData.Clear();
  }
  
  void Update () {
    currentAngle += spawnAngleSpeed * Time.deltaTime;

    // At most one shape is released per frame, even if the sweep passed several angles.
    if (currentAngle <= 360 && currentAngle >= nextSpawnAngle) {
      SpawnShape ();
    }
  }

  float minAngleDifference = 30;

  float[] GetWeights (int score) {
    var list = new List<float>();
    var wB = new float[]{ 1f, 0f, 0f, 0f, 0f, 0f, 0f };
    var wE = new float[]{ 0f, 0f, 0.05f, 0.1f, 0.15f, 0.25f, 0.35f };

    for (int i = 0; i < wB.Length; i++) {
      var wbI = wB [i];
      var weI = wE [i];
      // Each weight moves from wB toward wE as score goes from 0 to 100, and is clamped past that.
      // Example: index 6 at score 50 gives 0.175.
      var w = Mathf.Clamp (wbI + (weI - wbI) * score / 100f, Mathf.Min(weI, wbI), Mathf.Max(weI, wbI));
      list.Add(w);
    }

    return list.ToArray();
  }

  int GetRnd (float[] weights, int n) {
    // Scales the picked index to the range 0..n. Example: index 3 of 7 with n = 10 gives 4.29, and
    // the result is then randomly 4 or 5.
    var percentIndex = (float) PYMath.RandomIndexWithWeights (weights) / (float) weights.Length * n;
    return Mathf.RoundToInt (UnityEngine.Random.Range (Mathf.Floor (percentIndex), Mathf.Ceil (percentIndex)));
  }

  void SpawnHelper () {
    shapesToSpawn.Clear ();
    anglesToSpawn.Clear ();
    shapes.Clear ();

    if (tutorialData != null && tutorialData.Count > 0)
      SpawnForTutorial ();
    else
      SpawnForCurrentScore ();
    
    foreach (var s in shapesToSpawn) {
      s.gameObject.SetActive (false);
    }
    // Dequeue throws on an empty queue, so a round must queue at least one shape.
    nextSpawnAngle = anglesToSpawn.Dequeue();

    roundNumber++;

    if (OnNewRound != null)
      OnNewRound ();
  }

  void SpawnForCurrentScore () {
    // interpolate rises 0.2 per round and reaches 1 at round 5. Round 1 therefore has 3 or 4 gaps,
    // 1 or 2 colour changes and long spacing; later rounds range more widely.
    var interpolate = Mathf.Clamp01 (roundNumber / 5f);
    gapCount = 4 - Mathf.RoundToInt (UnityEngine.Random.Range (0f, 4f) * interpolate);
    colorChangeCount = 1 + Mathf.RoundToInt (UnityEngine.Random.Range (0f, 6f) * interpolate);
    colorChangeDistance = 4 - Mathf.RoundToInt (UnityEngine.Random.Range (0f, 4f) * interpolate);
    // Example: startAngle 120 and spacing 30 give ceil(240/30) = 8 slots.
    int totalDots = (int) Mathf.CeilToInt((360 - startAngle) / minAngleDifference);

    ETCShape lastShape = null;
    float currentAngle = startAngle;
    // Integer division: 4 gaps remove 2 slots, leaving 6 shapes.
    var shapesToSpawn = totalDots - gapCount / 2;
    int currentGap = 0;
    var colorTypeChangesMade = 0;
    // Each gap is drawn from its own slice of the shape indices. The int Range excludes its max,
    // so with 6 shapes and 4 gaps the first gap lands at index 0.
    var nextGap = gapCount > 0 ? UnityEngine.Random.Range (currentGap * shapesToSpawn / gapCount, (currentGap + 1) * shapesToSpawn / gapCount) : -1;
    var shapesDistance = Mathf.RoundToInt (UnityEngine.Random.Range (0f, 1f) * colorChangeDistance);

    for (var i = 0; i < shapesToSpawn; i++) {	
      var type = ETCConstants.ShapeType.None;
      if (lastShape != null) {
        type = lastShape.type;
        // Shapes repeat the previous type. When the distance countdown reaches zero, the type is
        // reversed, up to colorChangeCount times.
        if (colorTypeChangesMade < colorChangeCount) {
          if (shapesDistance <= 0) {
            type = ETCConstants.ReverseType (lastShape.type);
            colorTypeChangesMade++;
            shapesDistance = colorChangeDistance;
          } else {
            shapesDistance--;
          }
        }
      } else {
        type = ETCConstants.RandomType();
      }

      var isCoin = UnityEngine.Random.Range (0f, 1f) < coinChance;

      var shape = GetShape (currentAngle, type, isCoin);
      lastShape = shape;

      if (gapCount > 0 && i >= nextGap) {
        // A gap widens the step from 30 to 45 degrees.
        currentAngle += minAngleDifference * 1.5f;
        currentGap++;
        nextGap = PYMath.RandomInt (currentGap * shapesToSpawn / gapCount, (currentGap + 1) * shapesToSpawn / gapCount);
      }
      else {
        currentAngle += minAngleDifference * 1;
      }
    }
  }

  void SpawnForTutorial () {
    var currentAngle = startAngle;

    // Tutorial shapes fill up to 330 degrees. A None entry makes no shape and advances half a
    // step.
    while (currentAngle < 360 - minAngleDifference) {
      if (tutorialData.Count > 0) {
        var d = tutorialData.Dequeue ();
        var shape = GetShape (currentAngle, d.type);
        currentAngle += (shape == null ? 0.5f : 1) * minAngleDifference;
      } else {
        break;
      }
    }
  }

  Queue<ETCShape> shapesToSpawn = new Queue<ETCShape>();
  Queue<float> anglesToSpawn = new Queue<float>();

  ETCShape GetShape (float angle, ETCConstants.ShapeType type, bool isCoin = false) {
    if (type == ETCConstants.ShapeType.None)
      return null;

    // Parented to the game controller's root, not to the planet.
    var shape = Singleton<PYPrefabController>.instance.InstantiatePrefab ("Gameplay/ETCShape", Singleton<ETCGameController>.instance.root, true).GetComponent<ETCShape>();;
    shape.planet = planet;
    shape.index = Singleton<ETCCharacterManager>.instance.GetCharacter (Singleton<GameValueManager>.instance.GetInt (GameValueManager.GameValueType.CHARACTER_INDEX)).set;
    shape.angle = angle;
    shape.type = ETCConstants.ShapeType.None;
    shape.type = type;
    shape.isCoin = isCoin;

    // Angles and shapes are queued in step, so SpawnShape pairs each shape with the angle of the
    // one after it.
    anglesToSpawn.Enqueue (angle);
    shapesToSpawn.Enqueue (shape);

    return shape;
  }

  void SpawnShape () {
    if (shapesToSpawn.Count > 0) {
      var shape = shapesToSpawn.Dequeue ();
      UpdateShape (shape);
      shapes.Add (shape);
      shape.Reset ();

      if (anglesToSpawn.Count > 0)
        nextSpawnAngle = anglesToSpawn.Dequeue ();

      if (OnShapeSpawned != null)
        OnShapeSpawned (shape);
    }
  }

  public void UpdateShapes () {
    foreach (var s in shapes) {
      UpdateShape (s);
    }
  }

  void UpdateShape (ETCShape shape) {
  }

  public void Spawn () {
    currentAngle = startAngle;
    SpawnHelper ();
    // Example: speed 120 starts a new round every 3 s.
    Invoke ("Spawn", 360f / speed);
  }
}
