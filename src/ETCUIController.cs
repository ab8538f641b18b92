/*
 * Keeps a registry of UI screens. Initialize creates one instance of each prefab in
 * Resources/Prefabs/UI, keeps it inactive under the UI layer and keys it by its ETCUIObject's type
 * name. Show, Hide and Get look screens up by that name. When the language changes, both the
 * screens and the objects made through InstantiateUIObject are localized again.
 */
using System.Collections.Generic;

using UnityEngine;

public class ETCUIController : Singleton<ETCUIController>
{
	public delegate void delegateOnShow (ETCUIObject obj);

	public delegateOnShow OnShow;

	Dictionary<string, ETCUIObject> dictionary = new Dictionary<string, ETCUIObject> ();
	List <ETCUIObject> instantiatedObjects = new List <ETCUIObject> ();

	public void Initialize ()
	{
		var prefabs = Resources.LoadAll ("Prefabs/UI");
		foreach (GameObject prefab in prefabs) {
			GameObject instantiatedOutline = GameObject.Instantiate (prefab) as GameObject;
			ETCUIObject ui = instantiatedOutline.GetComponent <ETCUIObject> ();
			ui.Preload ();
			ui.gameObject.SetActive (false);
			// The runtime type's full name is the key that Show, Hide and Get rebuild from
			// typeof(T).
			string type = ui.GetType ().ToString ();
			dictionary [type] = ui;
			// Passing false keeps the prefab's local position, rotation and scale under the new
			// parent.
			instantiatedOutline.transform.SetParent (Singleton<GameLayerController>.instance.GetLayer (GameLayerController.GameLayerMask.UI).gameObject.transform, false);
		}
		
		Localization.onLocalize += delegate {
			foreach (ETCUIObject obj in dictionary.Values) {
				obj.Localize ();
			}
			
			foreach (ETCUIObject obj in instantiatedObjects) {
				obj.Localize ();
			}
		};
	}
	
	public GameObject InstantiateUIObject (string path, GameObject layer = null, bool reuseInactive = true)
	{
		GameObject obj = Singleton<PYPrefabController>.instance.InstantiatePrefab (path, layer, reuseInactive);
		ETCUIObject ui = obj.GetComponent<ETCUIObject> ();
		if (ui != null) {
			// Tracked only so the localize handler can reach it.
			instantiatedObjects.Add (ui);
		}
		return obj;
	}
	
	public T Show<T> (string layerName = null) where T : ETCUIObject
	{
		return (T)Show (typeof(T).ToString (), layerName);
	}

	public ETCUIObject Show (string typeString, string layerName = null)
	{
		string type = typeString;
		if (!dictionary.ContainsKey (type)) {
			// An unknown name returns null here, while Hide and Get throw KeyNotFoundException.
			return null;
		}
		ETCUIObject ui = dictionary [type];
		if (!string.IsNullOrEmpty (layerName)) {
			Singleton<PYUIController>.instance.Show (ui.gameObject, layerName);
		} else {
			// With no layer name given, the screen goes to layerDefault.
			Singleton<PYUIController>.instance.Show (ui.gameObject, "layerDefault");
		}
		
		if (OnShow != null) {
			OnShow (ui);
		}
		
		return ui;
	}

	public T Hide<T> () where T : ETCUIObject
	{
		string type = typeof(T).ToString ();
		ETCUIObject ui = dictionary [type];
		Singleton<PYUIController>.instance.HideAny (ui.gameObject);
		return (T)ui;
	}

	public T Get<T> () where T : ETCUIObject
	{
		string type = typeof(T).ToString ();
		ETCUIObject ui = dictionary [type];
		return (T)ui;
	}
}
