/*
 * Sprite overlay that fades in and out. Show turns on the renderer and collider and tweens to a
 * color. Hide turns off the collider and fades to clear before turning the renderer off. Awake
 * hides it at once.
 */
using UnityEngine;
using System.Collections;

public class ETCPanel : MonoBehaviour
{
	private SpriteRenderer sr;
	private BoxCollider bc; 

	void Awake ()
	{
		sr = GetComponent <SpriteRenderer> ();
		bc = GetComponent <BoxCollider> ();
		Hide (0);
	}

	public void Show (Color color, float duration = 0.3f, string sortingLayerName = null)
	{
		if (bc != null) {
			bc.enabled = true;
		}
		if (!string.IsNullOrEmpty (sortingLayerName)) {
			sr.sortingLayerName = sortingLayerName;
		}
		
		sr.enabled = true;
		TweenColor.Begin (sr.gameObject, duration, color).method = UITweener.Method.EaseInOut;
		// Stops any pending hide so it cannot turn the renderer off after this show.
		StopCoroutine ("HideHelper");
	}
	
	public void Hide (float duration = 0.3f)
	{
		if (bc != null) {
			bc.enabled = false;
		}
		StopCoroutine ("HideHelper");
		StartCoroutine ("HideHelper", duration);
	}
	
	IEnumerator HideHelper (float duration)
	{
		TweenColor.Begin (sr.gameObject, duration, Color.clear).method = UITweener.Method.EaseInOut;
		yield return new WaitForSeconds (duration);
		sr.enabled = false;
	}
}
