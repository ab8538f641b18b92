/*
 * Every half second, checks whether the particle systems under this object have all finished; once
 * none is alive, it leaves the object alone, deactivates it or destroys it, depending on type.
 */
using UnityEngine;
using System.Collections;

public class AutoDestructParticle : MonoBehaviour 
{
	public enum AutoDestructType
	{
		None,
		Deactivate,
		Destroy
	}

	public AutoDestructType type = AutoDestructType.None;

	void OnEnable()
	{
		// Restarted on each enable, because deactivating the GameObject stops its coroutines.
		StartCoroutine("CheckIfAlive");
	}

	IEnumerator CheckIfAlive ()
	{
		while(true) 
		{
			yield return new WaitForSeconds(0.5f);
			if(!this.GetComponentInChildren<ParticleSystem>().IsAlive(true))
			{
				switch(type)
				{
					case AutoDestructType.None:
						break;
					case AutoDestructType.Deactivate:
						gameObject.SetActive(false);	
						break;
					case AutoDestructType.Destroy:
						Destroy(gameObject);	
						break;
					default:
						break;
				}
			}
		}
	}

}
