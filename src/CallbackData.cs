/*
 * Pairs a callback method name with the requirement whose completion fires it.
 */
using UnityEngine;

public class CallbackData : MonoBehaviour {
	public string callback;
	public Requirement requirement;
}
