// Stand-in for NGUI's UIGrid, UIPanel, UIRoot, UIAnchor and UICamera (NGUI not available here): plain layout; input itself is delivered by the host.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly = false;  // accepted; children are placed at once

	protected void Start () { Reposition(); }

	// Active children in hierarchy order, cell by cell: x = cellWidth * column, y = cellHeight * row, so a negative height
	// stacks downward and 0 collapses the cells (as the game's grids expect).
	// Horizontal with maxPerLine 0 is one row; a grid with cellWidth 0 is taken as one column.
	public void Reposition ()
	{
		bool vertical = arrangement == Arrangement.Vertical || (cellWidth == 0f && maxPerLine == 0);
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++) {
			Transform c = t.GetChild(i);
			if (c.gameObject.activeSelf) list.Add(c);
		}
		int x = 0, y = 0;
		foreach (Transform c in list) {
			float z = c.localPosition.z;
			c.localPosition = vertical ? new Vector3(cellWidth * y, cellHeight * x, z) : new Vector3(cellWidth * x, cellHeight * y, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera;
	public Side side = Side.Center;

	// Each frame: the chosen side of the view around uiCamera's position, the view being the UIRoot's manual
	// size (times the root's scale) or else the screen size.
	protected void Update ()
	{
		Camera cam = uiCamera != null ? uiCamera : NGUITools.FindCameraForLayer(gameObject.layer);
		if (cam == null) return;
		UIRoot root = NGUITools.FindInParents<UIRoot>(transform);
		Vector3 s = root != null ? root.transform.lossyScale : Vector3.one;
		float w = (root != null ? root.manualWidth : Screen.width) * s.x, h = (root != null ? root.manualHeight : Screen.height) * s.y;
		float sx = side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft ? -0.5f
			: side == Side.BottomRight || side == Side.Right || side == Side.TopRight ? 0.5f : 0f;
		float sy = side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight ? -0.5f
			: side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 0.5f : 0f;
		Vector3 c = cam.transform.position;
		transform.position = new Vector3(c.x + sx * w, c.y + sy * h, transform.position.z);
	}
}

// The host delivers touches; it sends them to a layer only while that layer camera's UICamera is enabled.
public class UICamera : MonoBehaviour
{
	public static GameObject fallThrough;
}
