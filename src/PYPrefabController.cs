/*
 * Pools instances of prefabs loaded from Resources under Prefabs/, keyed by the path string given.
 * InstantiatePrefab returns the first inactive pooled instance, turned back on and moved under the
 * requested layer, or else creates a new one through GetPrefab. Callers return an object to the
 * pool by deactivating it. InstantiateFolder creates one instance per prefab in a folder and
 * deactivates each, so later requests for the same paths reuse them.
 */
using UnityEngine;
using System.Collections.Generic;

public class PYPrefabController : Singleton<PYPrefabController>
{
    private Dictionary<string, List<GameObject>> objects = new Dictionary<string, List<GameObject>>();

    public GameObject[] InstantiateFolder(string path)
    {
        var prefabs = Resources.LoadAll("Prefabs/"+path);
        var gos = new List<GameObject>();

        foreach(GameObject p in prefabs)
        {
            // The key is built as path plus "/" plus the prefab name, so a later InstantiatePrefab
            // with that full path finds these pooled instances.
            var go = InstantiatePrefab(path + "/" + p.name, this.gameObject);
            go.SetActive(false);
            gos.Add(go);
        }

        return gos.ToArray();
    }
	
	public GameObject InstantiatePrefab(string path, GameObject layer = null, bool reuseInactive = true) 
    {
        GameObject go = null;

        List<GameObject> prefabs = null;
        objects.TryGetValue(path, out prefabs);

        if (prefabs == null)
        {
            prefabs = new List<GameObject>();
            objects[path] = prefabs;
        }
        else if (reuseInactive)
        {
            foreach (GameObject prefab in prefabs)
            {
                // The null test skips destroyed instances and null entries, which stay in the
                // list.
                if (prefab != null && !prefab.activeSelf)
                {
                    prefab.SetActive(true);
                    go = prefab;
                    break;
                }
            }
        }

        if (go != null && layer != null && go.transform.parent != layer.transform)
        {
            go.transform.SetParent(layer.transform, false);
        }

        if (go == null)
        {
            go = GetPrefab(path, layer);
            // When no prefab exists at the path, go is null here, and that null is stored in the
            // pool and returned.
            prefabs.Add(go);
        }

        return go;
	}
	
	private  GameObject GetPrefab (string path, GameObject layer) 
	{
		GameObject go = null;

		var prefab = (GameObject) Resources.Load ("Prefabs/"+path);

		if (prefab != null) 
		{
			// The copy starts at the prefab's own position and rotation. SetParent with false
			// keeps those as local values under the layer.
			go = (GameObject) GameObject.Instantiate (prefab, prefab.transform.position, prefab.transform.rotation);

            if (go != null && layer != null && go.transform.parent != layer.transform)
            {
                go.transform.SetParent(layer.transform, false);
            }    
		}

        return go;
	}
}
