/*
 * Movable, resizable viewfinder for the screenshot screen. A pinch changes the scale, clamped
 * between 0.35 and 1.25, and resizes the sprite with its corner markers. A drag moves the display
 * by the touch delta converted through the UI camera. After either gesture the position is pushed
 * back so the corners stay inside the layer's bottom-left and top-right anchors.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreenShotDisplay : MonoBehaviour {

	public UISprite viewfinder;
	public List<GameObject> corners = new List<GameObject>();

	private float rootTwo;

	Vector2 size = ETCConstants.ScreenShotSize / 2f;

	[SerializeField]
	private float _scale = 0.75f;
	private float scale {
		get { return _scale; }
		set {
			value = Mathf.Clamp(value, scaleMin, scaleMax);
			if (_scale != value) {
				_scale = value;
				UpdateScale();
			}
		}
	}

	float scaleMin = 0.35f;
	float scaleMax = 1.25f;

	Camera cam;

	void Start () {
		rootTwo = Mathf.Sqrt(2f);
		cam = Singleton<GameLayerController>.instance.GetLayer(GameLayerController.GameLayerMask.UI).cam;
		viewfinder.width = (int)size.x;
		viewfinder.height = (int)size.y;
		Singleton<PYTapController>.instance.OnPinchChanged += delegate (float delta, float speed) {
			// The scale step is the pinch delta relative to the base width, times -2√2. For
			// example, a delta of -0.1 × size.x raises the scale by about 0.28.
			scale += delta / size.x * -rootTwo * 2;
			UpdateLimits();
		};
		Singleton<PYTapController>.instance.OnTouch += delegate(Vector3 deltaPosition, Vector3 position) {
			Vector3 delta = position - deltaPosition;
			transform.position -= cam.ScreenToWorldPoint(delta) - cam.ScreenToWorldPoint(position);
			UpdateLimits();
		};
		UpdateScale();
	}

	void UpdateLimits () {
		// Poll corners for out of bound
		Vector3 pos = transform.position;
		UIAnchor backPanelBottomLeft = Singleton<GameLayerController>.instance.anchors[UIAnchor.Side.BottomLeft];
		UIAnchor backPanelTopRight = Singleton<GameLayerController>.instance.anchors[UIAnchor.Side.TopRight];
		// Corners 0 and 2 are taken as bottom-left and top-right, relying on the list following
		// the order of viewfinder.worldCorners that UpdateCorners copies in.
		Vector3 cornerOne = corners[0].transform.position;
		Vector3 cornerTwo = corners[2].transform.position;
		if (cornerOne.x < backPanelBottomLeft.transform.position.x) {
			// Shifts the display by the corner's overshoot so that corner lands exactly on the
			// anchor. The right and top checks run afterwards, so they win when the viewfinder is
			// larger than the bounds.
			pos.x = backPanelBottomLeft.transform.position.x + (pos.x - cornerOne.x);
		}
		if (cornerTwo.x > backPanelTopRight.transform.position.x) {
			pos.x = backPanelTopRight.transform.position.x + (pos.x - cornerTwo.x);
		}
		if (cornerOne.y < backPanelBottomLeft.transform.position.y) {
			pos.y = backPanelBottomLeft.transform.position.y + (pos.y - cornerOne.y);
		}
		if (cornerTwo.y > backPanelTopRight.transform.position.y) {
			pos.y = backPanelTopRight.transform.position.y + (pos.y - cornerTwo.y);
		}
		transform.position = pos;
	}

	private void UpdateScale () {
		// Update relevant objects
		viewfinder.SetDimensions((int)(size.x * scale), (int)(size.y * scale));
		UpdateCorners();
	}

	private void UpdateCorners () {
		// Reposition corners
		Vector3[] worldCorners = viewfinder.worldCorners;
		for (int i = 0; i < corners.Count; i++) {
			corners[i].transform.position = worldCorners[i];
		}
	}

	void Update () {
		
	}
}
