/*
 * Moves the tutorial on each time a Shape-tagged collider enters this trigger.
 */
using UnityEngine;

public class ETCTutorialCollider : MonoBehaviour
{
		void OnTriggerEnter (Collider other)
		{
				if (other.CompareTag ("Shape")) {
						Singleton<ETCTutorialManager>.instance.NextTutorial ();
				}
		}
}
