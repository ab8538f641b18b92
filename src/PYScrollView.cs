using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Centring carousel: items sit in a row under this object, spacing apart, and the row slides so
/// that the centred item is at this object's origin. NGUI drags on this object (OnDragStart,
/// OnDrag, OnDragEnd; it needs a collider) move the row with the finger; on release it settles
/// on the nearest item.
/// </summary>
public class PYScrollView : MonoBehaviour {
	public delegate void delegateOnCenteredObjectChanged(GameObject obj);
	public delegateOnCenteredObjectChanged OnCenteredObjectChanged;

	/// <summary> From one item to the next, in local units; (0,-100,0) makes a list going down. </summary>
	public Vector3 spacing = new Vector3(200f, 0f, 0f);
	/// <summary> How quickly the row settles on the centred item. </summary>
	public float speed = 8f;

	public List<GameObject> items = new List<GameObject>();
	GameObject _centeredObject;
	public GameObject centeredObject {
		get {
			return _centeredObject;
		}
	}

	// The row's place counted in items: 0 centres the first item, 1.5 is halfway from the second
	// to the third.
	float position;
	float target;
	bool isDragging;

	/// <summary> Appends the item at the end of the row; the first item becomes the centred one. </summary>
	public void AddItem(GameObject item) {
		item.transform.SetParent(transform, false);
		items.Add(item);
		Layout();
		if (_centeredObject == null)
			CenterOn(item);
	}

	/// <summary> Glides the row to the item and reports it when it is a new centre. </summary>
	public void CenterOn(GameObject item) {
		int i = items.IndexOf(item);
		if (i < 0)
			return;
		target = i;
		if (_centeredObject != item) {
			_centeredObject = item;
			if (OnCenteredObjectChanged != null)
				OnCenteredObjectChanged(item);
		}
	}

	/// <summary>
	/// Empties the row. The items are hidden rather than destroyed, since a screen may have
	/// parented its own objects under them (the leaderboard's highlight).
	/// </summary>
	public void Clear() {
		foreach (GameObject item in items) {
			if (item != null)
				item.SetActive(false);
		}
		items.Clear();
		_centeredObject = null;
		position = target = 0f;
	}

	void OnDragStart() {
		isDragging = true;
	}

	void OnDrag(Vector2 delta) {
		isDragging = true;
		// Only the part of the drag along the row counts, converted to items.
		float length2 = spacing.x * spacing.x + spacing.y * spacing.y;
		if (length2 > 0f)
			position -= (delta.x * spacing.x + delta.y * spacing.y) / length2;
		position = Mathf.Clamp(position, -0.5f, Mathf.Max(0, items.Count - 1) + 0.5f);
		Layout();
	}

	void OnDragEnd() {
		isDragging = false;
		if (items.Count > 0)
			CenterOn(items[Mathf.Clamp(Mathf.RoundToInt(position), 0, items.Count - 1)]);
	}

	void Update() {
		if (!isDragging && position != target) {
			position = Mathf.Abs(target - position) < 0.001f ? target : Mathf.Lerp(position, target, Mathf.Clamp01(speed * Time.unscaledDeltaTime));
			Layout();
		}
	}

	void Layout() {
		for (int i = 0; i < items.Count; i++)
			items[i].transform.localPosition = spacing * (i - position);
	}
}
