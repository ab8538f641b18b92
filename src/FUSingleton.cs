using UnityEngine;

public class FUSingleton<T> : MonoBehaviour where T : MonoBehaviour {

	//The one and only instance of this class
	public static T instance;
	
	//Unity Life Circle
	//Override them in subclass if neccessary
	public virtual void Awake ()
	{
		// The first instance to wake is kept across scene loads. Any later copy destroys its whole
		// GameObject.
		if (!instance) {
			instance = this as T;
		} else {
			DestroyObject (gameObject);
		}
		DontDestroyOnLoad (gameObject);
	}
}
