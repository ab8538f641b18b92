/*
 * Wraps this object in a new parent placed at depth zposition and scaled by zposition / 13.33,
 * then sorts its sprites by depth.
 */
using UnityEngine;

public class PYParallax : MonoBehaviour {

	private float factor = 13.33f;
	public int zposition = 0;
	public string layerName;

	void Start () 
	{
		GameObject parent = new GameObject(zposition.ToString());
		parent.transform.SetParent(this.transform.parent);
		parent.transform.localPosition = new Vector3(0,0,(float)zposition);
		// E.g. zposition 40 gives scale 3.0, while zposition 0 gives scale 0.
		parent.transform.localScale = Vector3.one * (float)zposition/factor;
		this.transform.SetParent(parent.transform, false);

		SpriteRenderer renderer = this.GetComponent<SpriteRenderer>();
		if(renderer != null)
		{
			if(!string.IsNullOrEmpty(this.layerName))
			{
				renderer.sortingLayerName = this.layerName;
			}
			// The sign is negated so deeper layers get a lower sortingOrder and draw behind nearer
			// ones.
			renderer.sortingOrder = -zposition;
		}
		foreach(SpriteRenderer r in this.GetComponentsInChildren<SpriteRenderer>())
		{
			if(!string.IsNullOrEmpty(this.layerName))
			{
				r.sortingLayerName = this.layerName;
			}
			r.sortingOrder = -zposition;
		}
	}
}
