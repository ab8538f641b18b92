/*
 * Player character that circles the planet and reacts to the shapes it touches. Update moves it in
 * one of three modes: heading to a target angle, following the spawner's speed after Run, or using
 * its own speed. Speed and direction are kept in step and decide the flip and the move or idle
 * animation. Touching a shape compares types to pass or die, and reports the result through
 * OnHitShape and OnHitCoin. Changing index rebuilds the Spine character and reloads it.
 */
using UnityEngine;
using System;

public class ETCPlayer : ETCObject
{
	public int deathIndex;
	public SpineController spine;
	public delegateOnHitBar OnHitShape;
	public delegateOnHitCoin OnHitCoin;
	public delegate void delegateOnHitBar (bool isFail, ETCShape shape);
	public delegate void delegateOnHitCoin (bool isFail);

	[SerializeField]
	float _speed;
	
	public float speed {
		get {
			return _speed;
		}
		set {
			_speed = value;
			// Mathf.Sign returns 1 for zero, so a stopped player counts as facing right.
			_direction = (int)Mathf.Sign (speed);
			// Set before UpdateFlip so the flip sees the new moving state.
			isMoving = Mathf.Abs (speed) > 0;
			UpdateFlip ();
		}
	}

	[SerializeField]
	int _direction = 1;
	
	public int direction {
		get {
			return _direction;
		}
		set {
			if (_direction != value) {
				_direction = value;
				// Keeps the speed's size and changes only its sign.
				_speed = Mathf.Abs (speed) * _direction;
				UpdateFlip ();
			}
		}
	}

	void UpdateFlip ()
	{
		// No flip happens while standing still, so a stopped player keeps its last facing.
		if (_isMoving) {
			spine.FlipX = _direction < 0;
		}
	}

	[SerializeField]
	bool _isMoving;
	
	public bool isMoving {
		get {
			return _isMoving;
		}
		private set {
			if (_isMoving != value) {
				_isMoving = value;
				
				// Plays the move_ or idle_ loop to match the new state.
				spine.RunAnimation (idleAnimationName, true, false, true);
			}
		}
	}

	[SerializeField]
	bool isDead;
	
	void OnTriggerEnter (Collider other)
	{
		if (isDead) {
			return;
		}
		
		if (other.CompareTag ("Shape")) {
			ETCShape shape = other.GetComponent<ETCShape> ();
			
			// didHit makes each shape count only once, even if its trigger fires again.
			if (!shape.didHit) {
				shape.didHit = true;
				
				// A shape of the same type is passed; any other type kills the player.
				bool isLose = shape.type != type;
				
				if (!isLose) {
					Pass ();
					shape.Pass ();
					Singleton<GameAudioController>.instance.GetSoundEffect (string.Format ("sfx_jelly_hit_{0}", PYMath.RandomInt (1, 4)), false, 1f).Play (0f);
				} else {
					Die ();
					shape.Die ();
					
					//Game Over
					Singleton<GameAudioController>.instance.GetSoundEffect ("sfx_death", false, 1f).Play (0f);
					
					if (Singleton<GameValueManager>.instance.GetBool (GameValueManager.GameValueType.IS_PARTICLE_ENABLED)) {
						Singleton<ETCGameController>.instance.DisplayParticle ("death", shape);
					}
				}
				
				if (OnHitShape != null) {
					OnHitShape (isLose, shape);
				}
				
				// Coin callbacks come after the hit callback and get the same loss flag.
				if (shape.isCoin) {
					PYAudioPlayer player = Singleton<GameAudioController>.instance.GetSoundEffect ("sfx_coin_pickup", false, 1f);
					player.baseVolume = 0.7f;
					player.Play (0f);
					
					if (OnHitCoin != null) {
						OnHitCoin (isLose);
					}
				}
			}
		}
	}
	
	protected override void UpdateIndex ()
	{
		if (spine != null) {
			Destroy (spine.gameObject);
		}

		// Replaces the previous character with the prefab for the new index, placed under root.
		spine = Singleton<PYPrefabController>.instance.InstantiatePrefab ("Player/set_" + index, root, true).GetComponent<SpineController> ();
		spine.sortingLayer = "Player";
		spine.skeletonAnimation.skeletonDataAsset.defaultMix = 0;
		
		Reload ();
	}

	void StopCharacterSound ()
	{
		// CancelInvoke drops every pending Invoke on this component, including the next
		// CharacterSound.
		CancelInvoke ();
	}

	void ResetCharacterSound ()
	{
		StopCharacterSound ();
		// The first character sound plays 4 to 10 s after a reset. CharacterSound then schedules
		// itself again every 7 to 14 s.
		Invoke ("CharacterSound", UnityEngine.Random.Range (4f, 10f));
	}
	
	void CharacterSound ()
	{
		string sound = Singleton<ETCCharacterManager>.instance.GetCharacter (index).sound;
		
		if (!string.IsNullOrEmpty (sound)) {
			PYAudioPlayer player = Singleton<GameAudioController>.instance.GetSoundEffect (sound, false, 1f);
			player.Set3DPosition (transform.position);
			player.Play (0f);
		}
		
		Invoke ("CharacterSound", UnityEngine.Random.Range (7f, 14f));
	}

	string idleAnimationName {
		get {
			return isMoving ? string.Format ("move_{0}", typeIndex) : string.Format ("idle_{0}", typeIndex);
		}
	}
	
	void Reload ()
	{
		// Going back to Square also plays the transform animation if the type was different.
		type = ETCConstants.ShapeType.Square;
		spine.Reload ();
		Appear ();
	}
	
	public override void Reset ()
	{
		base.Reset ();
		gameObject.SetActive (true);
		
		isDead = false;
		
		Reload ();
		
		ResetCharacterSound ();
	}
	
	public void ResetAngle ()
	{
		angle = 0;
	}
	
	[SerializeField]
	bool isRunning;
	
	public override void Die ()
	{
		isRunning = false;
		isDead = true;
		
		deathIndex = PYMath.RandomInt (1, 2);
		
		spine.RunAnimation (string.Format ("die_{0}_{1}", typeIndex, deathIndex), false, false, true);
		
		Singleton<GameAudioController>.instance.GetSoundEffect ("sfx_death_" + (deathIndex == 1 ? "ghost" : "burst"), false, 1f).Play (0f);
		
		// The object turns inactive once the death animation has finished.
		Deactivate (spine.currentAnimation.duration);

		StopCharacterSound ();
	}
	
	public override void Pass ()
	{
		spine.RunAnimationOnce (string.Format ("pass_{0}", typeIndex), idleAnimationName);
	}
	
	public override void Appear ()
	{
		spine.RunAnimationOnce ("appear", idleAnimationName);
	}
	
	protected override void UpdateType ()
	{
		// The transform animation is named after the reversed type, meaning the type being left.
		spine.RunAnimationOnce (string.Format ("transform_{0}", (int)ETCConstants.ReverseType (type)), idleAnimationName);
	}

	[SerializeField]
	bool isRunTo;

	float runToAngle;
	Action runToAction;
	
	protected override void Update ()
	{
		if (gameObject.activeSelf) {
			if (!isRunTo) {
				if (isRunning) {
					angle += planet.spawner.speed * Time.deltaTime;
				} else {
					angle += speed * Time.deltaTime;
				}
			} else {
				// Stops within 2 degrees of the target, then runs the callback once and goes back
				// to normal movement.
				if (Mathf.Abs (angle - runToAngle) > 2) {
					angle = Mathf.MoveTowardsAngle (angle, runToAngle, Mathf.Abs (speed) * Time.deltaTime);
				} else {
					if (runToAction != null) {
						runToAction ();
					}

					runToAction = null;
					isRunTo = false;
				}
			}

			UpdateAngle ();
		}
		
		base.Update ();
	}

	public override void ChangeColor ()
	{
		base.ChangeColor ();

		Singleton<GameAudioController>.instance.GetSoundEffect ("sfx_transform", false, 1f).Play (0f);
	}

	public void Run ()
	{
		isRunning = true;
	}

	public void RunTo (float angle, float speed = -1, Action onFinish = null)
	{
		isRunTo = true;

		// A speed of zero or less keeps the current speed. The assignment still updates direction
		// and the moving state.
		if (speed <= 0) {
			speed = this.speed;
		}

		this.speed = speed;

		runToAngle = angle;
		runToAction = onFinish;
	}
}
