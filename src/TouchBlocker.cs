/*
 * Toggles a touch-blocking overlay. Showing enables its BoxCollider and fades alpha to opacity, or
 * to 1% of it when not greying out; hiding disables the collider and fades to zero. A positive
 * duration hides the overlay automatically.
 */
using UnityEngine;

public class TouchBlocker : MonoBehaviour
{
	private Collider _theCollider;
	public Collider theCollider
	{
		get{
			if(_theCollider == null){
				_theCollider = GetComponent<BoxCollider>() as Collider;
			}

			return _theCollider;
		}
	}

  public float opacity = 0.7f;

  public void Hide()
  {
    this.HideHelper();
  }

  private float duration = -1;
  void Update ()
  {
    // A negative duration, which is the default, never counts down; Show(2) hides the overlay
    // about two seconds later.
    if(this.duration > 0){
      this.duration -= Time.deltaTime;
      if(this.duration < 0){
        this.HideHelper();
      }
    }
  }

  public void Show(float duration = -1, bool greyOut = true)
  {
    this.duration = duration;
    this.ShowHelper(greyOut);
  }

  private void ShowHelper(bool greyOut)
  {
    theCollider.enabled = true;
    TweenAlpha.Begin(gameObject, 0.3f, (greyOut ? 1 : 0.01f) * this.opacity);
  }


  private void HideHelper()
  {
	theCollider.enabled = false;
	TweenAlpha.Begin(this.gameObject, 0.3f, 0);
  }
}
