/*
 * After each enable, repositions the attached UIGrid once at the end of a frame, so children added
 * that frame are laid out.
 */
using UnityEngine;
using System.Collections;

public class ETCGrid : MonoBehaviour
{
		private UIGrid grid;
		private bool isDirty;

		void Awake ()
		{
				grid = GetComponent<UIGrid> ();
		}
	
		void OnEnable ()
		{
				isDirty = true;
		}

		void Update ()
		{
				if (isDirty) {
						StartCoroutine ("UpdateDirtyHelper");
				}
		}

		private IEnumerator UpdateDirtyHelper ()
		{
				// Cleared before the yield, so Update starts only one coroutine per enable.
				isDirty = false;
				yield return new WaitForEndOfFrame ();
				UpdateDirty ();
		}

		void UpdateDirty ()
		{
				grid.Reposition ();
		}
}
