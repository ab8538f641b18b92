using UnityEngine;

/// <summary> Static Item Scroll View </summary>
public class PYScrollViewContainer : MonoBehaviour {

	/// <summary>
	/// The item object is assigned in the Inspector; this class holds only the reference.
	/// </summary>
	public GameObject item;
}
