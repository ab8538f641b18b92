/*
 * Base class for objects placed by angle on a planet's ellipse. The planet, type, angle and index
 * setters each run their update hook only when the value actually changes. UpdateAngle turns the
 * angle into a position and rotation relative to the planet, and subclasses override the other
 * hooks. A coroutine started by name lets Deactivate schedule hiding and StopDeactivate cancel it.
 */
using UnityEngine;
using System.Collections;

public class ETCObject : MonoBehaviour
{
	[SerializeField]
	ETCPlanet _planet;

	public ETCPlanet planet {
		get {
			return _planet; 
		}
		set {
			if (_planet != value) {
				_planet = value;
				UpdateAngle ();
			}
		}
	}

	protected int typeIndex {
		get {
			return (int)_type;
		}
	}
	
	protected GameObject root;

	[SerializeField]
	ETCConstants.ShapeType _type = ETCConstants.ShapeType.Square;

	public ETCConstants.ShapeType type {
		get {
			return _type; 
		}
		set {
			if (_type != value) {
				_type = value;
				UpdateType ();
			}
		}
	}

	[SerializeField]
	float _angle = 0;

	public float angle {
		get {
			return _angle; 
		}
		set {
			// Wraps the value into 0 to 360. For example, -30 becomes 330 and 370 becomes 10,
			// while 360 stays 360.
			while (value < 0) {
				value += 360;
			}
			
			while (value > 360) {
				value -= 360;
			}
			
			if (_angle != value) {
				_angle = value;
				UpdateAngle ();
			}
		}
	}

	[SerializeField]
	int _index = 0;

	public int index {
		get {
			return _index; 
		}
		set {
			// Any value below 1 is raised to 1.
			if (value <= 1) {
				value = 1;
			}

			if (_index != value) {
				_index = value;
				UpdateIndex ();
			}
		}
	}

	protected virtual void Awake ()
	{
		if (root == null) {
			Transform rootTransform = transform.FindChild ("root");
			if (rootTransform != null) {
				root = rootTransform.gameObject;
			}
		}

		// If there is no child named root, content is attached to this object itself.
		if(root == null) {
			root = gameObject;
		}
	}

	protected virtual void OnEnable ()
	{
		UpdateAngle ();
	}

	protected virtual void UpdateType ()
	{
		
	}

	protected virtual void UpdateAngle ()
	{
		if (planet == null) {
			return;
		}

		Vector2 size = planet.size;
		// Angle 0 gives (0, size.y) and angle 90 gives (size.x, 0), so angles grow clockwise. The
		// z rotation of -angle turns the object to match.
		Vector3 newPos = new Vector3 (Mathf.Sin (angle * Mathf.PI / 180) * size.x, Mathf.Cos (angle * Mathf.PI / 180) * size.y, transform.localPosition.z);
	
		gameObject.transform.localPosition = newPos + planet.position;
		gameObject.transform.localEulerAngles = new Vector3 (0, 0, -angle);
	}

	protected virtual void UpdateIndex ()
	{
		
	}

	protected virtual void Update ()
	{

	}

	public virtual void ChangeColor ()
	{
		type = ETCConstants.ReverseType (type);
	}

	public virtual void Reset ()
	{
		StopDeactivate ();
	}

	public virtual void Appear ()
	{
		
	}

	public virtual void Die ()
	{
	
	}

	public virtual void Pass ()
	{
		
	}
	
	protected void StopDeactivate () 
	{
		StopCoroutine ("DeactivateHelper");
	}

	protected void Deactivate (float delay = 0)
	{
		// Restarting cancels any hide scheduled earlier, so only the latest delay applies.
		StopCoroutine ("DeactivateHelper");
		StartCoroutine ("DeactivateHelper", delay);
	}
	
	IEnumerator DeactivateHelper (float delay = 0)
	{
		yield return new WaitForSeconds (delay / Time.timeScale);
		gameObject.SetActive (false);
	}
}
