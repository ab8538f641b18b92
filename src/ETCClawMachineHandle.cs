/*
 * Raises OnActivate as soon as the lever handle starts being dragged.
 */
using UnityEngine;

public class ETCClawMachineHandle : MonoBehaviour {

	public delegate void delegateOnActivate ();
	public delegateOnActivate OnActivate;

	void OnDragStart ()
	{
		if(OnActivate != null)
			OnActivate();
	}
}
