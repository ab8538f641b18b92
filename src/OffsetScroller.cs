/*
 * Scrolls the main texture horizontally, wrapping offset x within 0 to 1, and puts the starting
 * offset back on disable.
 */
using UnityEngine;

public class OffsetScroller : MonoBehaviour {

	public float scrollSpeed;

	private Vector2 savedOffset;
	private MeshRenderer mr;

	void Start() 
	{
		mr = this.GetComponent<MeshRenderer>();
	    savedOffset = mr.sharedMaterial.GetTextureOffset ("_MainTex");
	}

	void Update() 
	{
	    float x = Mathf.Repeat (Time.time * scrollSpeed, 1);
	    Vector2 offset = new Vector2 (x, savedOffset.y);
		// Writes to sharedMaterial, which every renderer using it shares; that is why OnDisable
		// restores it.
		mr.sharedMaterial.SetTextureOffset ("_MainTex", offset);
	}
	
	void OnDisable() 
	{
	    mr.sharedMaterial.SetTextureOffset ("_MainTex", savedOffset);
	}
}
