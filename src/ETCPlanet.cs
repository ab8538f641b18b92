/*
 * Wraps a planet object. Awake picks up the child UI and shape spawner, links the spawner back to
 * this planet, and adds an Animator loaded from Resources to the child named "root". While
 * animation is enabled, Update bounces the planet every 10 to 15 seconds by holding the animator's
 * "isPressed" flag for 1.167 s. size and position read root's transform through that animator, so
 * they depend on Awake having found root.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ETCPlanet : MonoBehaviour {
  [HideInInspector]
  public GameObject root;
  [HideInInspector]
  public ETCPlanetUI ui;
  [HideInInspector]
  public ETCPlanetShapeSpawner spawner;

  Animator animator;
  [SerializeField]
  bool _isAnimationEnabled = true;
  /// <summary>
  /// The first automatic bounce comes 10 seconds after start.
  /// </summary>
  float counter = 10;

  public bool isAnimationEnabled {
    get {
      return _isAnimationEnabled;
    }
    set {
      _isAnimationEnabled = value;
      // Scale goes back to one before the animator is toggled, so turning it off does not freeze
      // root at a mid-bounce scale.
      animator.gameObject.transform.localScale = Vector3.one;
      animator.enabled = _isAnimationEnabled;
    }
  }

  public float radius = 5;
  public Vector2 size {
    get {
      // Example: radius 5 and root scale (1.2, 1.2) gives (6, 6).
      return radius * new Vector2(animator.gameObject.transform.localScale.x, animator.gameObject.transform.localScale.y);
    }
  }
  public Vector3 position {
    get {
      return animator.transform.localPosition;
    }
  }

  void Awake () {
    ui = GetComponentInChildren<ETCPlanetUI> ();
    spawner = GetComponentInChildren<ETCPlanetShapeSpawner> ();
    if (spawner != null)
      spawner.planet = this;

    var r = transform.FindChild ("root");
    if (r == null) {
      Debug.LogError ("Planet missing root: " + name);
    } else {
      root = r.gameObject;
      animator = root.AddComponent<Animator> ();
      animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> ("Animations/PlanetAnimation");
    }
  }

  void Update () {
    if (isAnimationEnabled) {
      counter -= Time.deltaTime;
      if (counter < 0) {
        Bounce ();
        counter = UnityEngine.Random.Range (10, 15f);
      }
    }
  }

  public void Bounce () {
    // Unity cannot start a coroutine on an inactive object, so a bounce on a hidden planet is
    // skipped.
    if (gameObject.activeInHierarchy)
      StartCoroutine ("BounceHelper");
  }

  IEnumerator BounceHelper () {
    animator.SetBool ("isPressed", true);
    yield return new WaitForSeconds (1.167f);
    animator.SetBool ("isPressed", false);
  }
}
