/*
 * Obstacle shape whose look depends on its type. UpdateIndex creates a prefab set and collects its
 * Spine children. UpdateType then activates only the child that matches the type. Coins use
 * animation names ending in _coin.
 */
using UnityEngine;
using System.Collections.Generic;

public class ETCShape : ETCObject
{
	GameObject shape;
	public List<SpineController> spines = new List<SpineController> ();

	SpineController spine {
		get {
			// Type index 0 has no Spine child, and index n uses spines[n - 1], so index 2 uses
			// spines[1].
			if (typeIndex == 0) {
				return null;
			}

			return spines [typeIndex - 1];
		}
	}

	public bool isDisappearMode;
	public bool isMovementMode;
	public bool isColorMode;
	public bool isMonoMode;

	public bool isCoin;
	public bool didHit = false;

	float _size;

	public float size {
		get {
			return _size; 
		}
		set {
			if (_size != value) {
				_size = value;
				if (boxCollider == null) {
					boxCollider = GetComponent<BoxCollider> (); 
					// The collider's original size is saved on first use, and every later size is
					// worked out from it.
					boxColliderSize = boxCollider.size;
				}
				transform.localScale = Vector3.one * _size;
				// Dividing by the scale keeps the collider's world size the same. For example,
				// size 2 doubles the scale and halves the local collider.
				boxCollider.size = boxColliderSize / _size;
			}
		}
	}

	Vector3 boxColliderSize;
	BoxCollider boxCollider;

	string suffix {
		get {
			return isCoin ? "_coin" : string.Empty;
		}
	}

	string idleAnimationName {
		get {
			return "idle" + suffix;
		}
	}

	public override void Die ()
	{
		spine.RunAnimation ("die" + suffix, false, false, true);
		Deactivate (spine.currentAnimation.duration);
	}
	
	public override void Pass ()
	{
		// Passing plays the same die animation as Die.
		spine.RunAnimation ("die" + suffix, false, false, true);
		Deactivate (spine.currentAnimation.duration);
	}

	public override void Reset ()
	{
		base.Reset ();
		
		didHit = false;
		Appear ();
	}

	public override void Appear ()
	{
		// Cancels any deactivation left over from an earlier Die or Pass before showing again.
		StopDeactivate ();
		gameObject.SetActive (true);
		spine.RunAnimationOnce ("appear" + suffix, idleAnimationName);
	}

	protected override void UpdateIndex ()
	{
		if (shape != null) {
			Destroy (shape);
		}
		spines.Clear ();
		
		shape = Singleton<PYPrefabController>.instance.InstantiatePrefab ("Shape/set_" + index, root, true);
		foreach (SpineController childSpine in shape.GetComponentsInChildren<SpineController> ()) {
			spines.Add (childSpine);
			childSpine.sortingLayer = "Shape";
		}
	}

	protected override void UpdateType ()
	{
		if (spine != null) {
			foreach (SpineController childSpine in spines) {
				if (childSpine != spine) {
					childSpine.gameObject.SetActive (false);
				} else {
					childSpine.gameObject.SetActive (true);
				}
			}
		}
	}
}
