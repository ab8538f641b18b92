using UnityEngine;

/// <summary>
/// On the world camera: Move and Zoom set where it should be, and it glides there each frame (in
/// real time, so it also moves while the game is paused). While disabled it stays where it is.
/// </summary>
public class Camera2DFollow : MonoBehaviour {
	/// <summary> Share of the remaining way covered per second. </summary>
	public float speed = 3f;

	Vector3 target;
	Vector3 offset;
	float zoom;
	float baseZ;

	void Awake() {
		target = transform.position;
		baseZ = target.z;
	}

	public void Move(Vector3 position) {
		Move(position, Vector3.zero);
	}

	/// <summary> offset is in units of the camera's distance, so (0, 0.2, 0) shows the target a fixed share of the view lower at any zoom. </summary>
	public void Move(Vector3 position, Vector3 offset) {
		target = position;
		this.offset = offset;
	}

	/// <summary> Sets the distance to (1 + amount) times the starting one: -0.3 comes 30% closer. </summary>
	public void Zoom(float amount) {
		zoom = amount;
	}

	void Update() {
		float z = baseZ * (1f + zoom);
		Vector3 goal = target + offset * Mathf.Abs(z - target.z);
		goal.z = z;
		transform.position = Vector3.Lerp(transform.position, goal, Mathf.Clamp01(speed * Time.unscaledDeltaTime));
	}
}
