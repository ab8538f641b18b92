/*
 * Holds a completion callback that callers can assign to onFinish.
 */
using UnityEngine;
using DG.Tweening;

public class PYAnimation {

	public System.Action onFinish;
}
