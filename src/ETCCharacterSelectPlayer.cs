/*
 * Runs one idle character on the character-select planet. Update counts down a random timer and
 * starts a coroutine that gives the player an angular speed for a random time and then asks it to
 * stop. The stop waits until no other tagged player overlaps it, which the trigger handlers track.
 * Each frame the direction is flipped to keep the angle in bounds: unselected characters stay out
 * of the band around 0 degrees, and the selected one is pushed into it. Select and Deselect send
 * the player into or out of that band.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class ETCCharacterSelectPlayer : MonoBehaviour {

  [HideInInspector]
  public ETCPlayer player;

  /// <summary>
  /// Tagged players overlapping this one right now; while it has entries, a pending stop is put
  /// off.
  /// </summary>
  List<ETCCharacterSelectPlayer> colliders = new List<ETCCharacterSelectPlayer> ();
  bool isStopping;
  /// <summary>
  /// minAngle and maxAngle mark the band from 340 through 0 to 20 degrees that only the selected
  /// character may enter.
  /// </summary>
  float minAngle = 20;
  float maxAngle = 340;
  float counter;

  public bool isSelected;

  void OnTriggerEnter (Collider other) {
    if (other.CompareTag ("Player")) {
      var c = other.GetComponent<ETCCharacterSelectPlayer> ();
      if (!colliders.Contains (c))
        colliders.Add (c);

      // Reverses only when both are moving, so the two characters head apart instead of staying
      // overlapped.
      if (player.isMoving && c.player.isMoving)
        Bounce ();
    }
  }

  void OnTriggerExit (Collider other) {
    if (other.CompareTag ("Player")) {
      var c = other.GetComponent<ETCCharacterSelectPlayer> ();
      colliders.Remove (c);
    }
  }

  void Bounce () {
    player.direction *= -1;
  }

  void ChangeColor () {
    player.ChangeColor ();
    // Each call schedules the next one, so the colour keeps changing every 10 to 30 seconds.
    Invoke ("ChangeColor", UnityEngine.Random.Range (10f, 30f));
  }

  void Start () {
    Invoke ("ChangeColor", UnityEngine.Random.Range (10f, 30f));
  }

  void Update () {
    counter -= Time.deltaTime;

    // Example: c = 2 moves for 2 s, then the counter is set to between 5 and 7 s, so the next move
    // starts 3 to 5 s after this one ends.
    if (counter < 0) {
      var c = UnityEngine.Random.Range (1f, 3f);

      // While a stop is pending, no new move starts, but the counter is still reset.
      if (!isStopping)
        Move (PYMath.RandomDirection (), c, 0);

      counter = c + UnityEngine.Random.Range (3f, 5f);
    }

    // Speed is zeroed only once nothing overlaps, so characters that touch keep moving apart.
    if (isStopping && colliders.Count == 0) {
      player.speed = 0;
      isStopping = false;
    }

    // Example: angle 300 gives direction 1 toward 360/0, and angle 90 gives -1 toward 0, so the
    // selected character moves toward the front.
    if (isSelected) {
      if (player.angle < maxAngle && player.angle > 180)
        player.direction = 1;

      if (player.angle > minAngle && player.angle < 180)
        player.direction = -1;
    } else {
      // Above 340 is pushed back down and below 20 is pushed back up, which keeps unselected
      // characters out of the selected band.
      if (InMaxRange)
        player.direction = -1;
      if (InMinRange)
        player.direction = 1;
    }
  }

  void Move (float dir, float duration, float delay) {
    // Speed is 10 to 30 with the sign taken from dir.
    StartCoroutine (MoveHelper (UnityEngine.Random.Range (10f, 30f) * dir, duration, delay));
  }

  System.Collections.IEnumerator MoveHelper (float speed, float duration, float delay) {
    yield return new WaitForSeconds (delay);
    player.speed = speed;
    yield return new WaitForSeconds (duration);
    isStopping = true;
  }

  bool InMaxRange {
    get {
      return player.angle > maxAngle && player.angle > 180;
    }
  }

  bool InMinRange {
    get {
      return player.angle < minAngle && player.angle < 180;
    }
  }

  public void Select () {
    isSelected = true;
    player.RunTo (0, 30);
  }

  public void Deselect () {
    // Only a character inside the band is run back to its nearer edge.
    if (InMaxRange)
      player.RunTo (maxAngle, 30);
    else if (InMinRange)
      player.RunTo (minAngle, 30);
    isSelected = false;
  }

}
