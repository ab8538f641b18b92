/*
 * Manages UI screens as named layers, each a stack of GameObjects whose top entry is the one
 * shown. Layers are created on first use as child objects. Prefab paths resolve through a
 * per-layer cache filled by Preload, or else instantiate a fresh copy. Show, Hide, Goto and the
 * other Hide methods push and pop the stack, deactivating the screen underneath and restoring it
 * when the top is removed, and every change is reported through OnLayerUpdate along with whether
 * the layer is visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class PYUIController : Singleton<PYUIController>
{
    //----------------------------------------
    #region Pool & layers

    private const string layerDefaultName = "layerDefault";

    public delegate void delegateOnLayerUpdate(PYUILayer layer, bool isShow);
    public delegateOnLayerUpdate OnLayerUpdate;

    //----------------------------------------

    Dictionary<string, PYUILayer> layers = new Dictionary<string, PYUILayer>();

    /// <summary>
    /// Never returns null: a missing layer gets a new child GameObject with a PYUILayer, registered
    /// under its name.
    /// </summary>
    public PYUILayer GetLayer(string layerName = layerDefaultName)
    {
        PYUILayer obj;

        layers.TryGetValue(layerName, out obj);

        if (obj == null)
        {
            var newLayer = new GameObject()
            {
                transform = { parent = transform },
                name = layerName,
            };

            obj = newLayer.AddComponent<PYUILayer>();
            layers[layerName] = obj;
        }

        return obj;
    }

    public GameObject Get(string prefabPath, string layerName = layerDefaultName)
    {
        PYUILayer layer = GetLayer(layerName);
        GameObject obj = null;

        // Entries are stored under the object's name, the last path segment.
        layer.dict.TryGetValue(prefabPath.Substring(prefabPath.LastIndexOf('/') + 1), out obj);

        // Get does not add to the cache, so without Preload each call for an uncached path
        // instantiates a new object.
        if (obj == null)
        {
            obj = PYPrefabController.instance.InstantiatePrefab(prefabPath, null, true);
            if (obj != null)
            {
                string[] pathParts = prefabPath.Split('/');
                obj.name = pathParts[pathParts.Length - 1];
            }
        }

        return obj;
    }

    void AddObject(GameObject obj, string layerName)
    {
        PYUILayer layer = GetLayer(layerName);

        // The first object cached under a name stays; later objects with the same name are not
        // stored.
        if (!layer.dict.ContainsKey(obj.name))
        {
            layer.dict[obj.name] = obj;
        }
    }

    #endregion
    //----------------------------------------
    #region Show & hide

    public void Preload(GameObject obj, string layerName = layerDefaultName)
    {
        if (obj == null)
        {
            return;
        }

        AddObject(obj, layerName);
        // Preloaded objects start inactive, and PYUIObject.Preload runs only while didPreload is
        // false.
        obj.SetActive(false);

        PYUIObject uiObject = obj.GetComponent<PYUIObject>();
        if (uiObject != null && !uiObject.didPreload)
        {
            uiObject.Preload();
        }
    }

    public GameObject Preload(string prefabPath, string layerName = layerDefaultName)
    {
        GameObject obj = Get(prefabPath, layerName);
        Preload(obj, layerName);
        return obj;
    }

    public GameObject Show(string prefabPath, string layerName = layerDefaultName)
    {
        GameObject obj = Get(prefabPath, layerName);
        Show(obj, layerName);
        return obj;
    }

    public void Show(GameObject obj, string layerName = layerDefaultName)
    {
        if (obj == null)
        {
            return;
        }

        PYUILayer layer = GetLayer(layerName);
        GameObject current = GetCurrent(layerName);

        // Showing the screen already on top re-enables it without pushing a duplicate. Otherwise
        // the current screen is deactivated but stays in the stack beneath.
        if (current == obj)
        {
            enable(current);
            layer.isEnabled = true;
            updateLayer(layerName);
        }
        else
        {
            disable(current);
            enable(obj);
            layer.list.Add(obj);
            layer.isEnabled = true;
            updateLayer(layerName);
        }
    }

    public bool Hide(GameObject obj, string layerName = layerDefaultName)
    {
        if (obj == null)
        {
            return false;
        }

        PYUILayer layer = GetLayer(layerName);
        // Read before removal, because removing an entry shifts the second-from-top index.
        GameObject prev = GetPrev(layerName);

        // Searches from the top down, so the most recent entry for obj is the one removed. The screen
        // below comes back only when obj was on top.
        for (int i = layer.list.Count - 1; i >= 0; i--)
        {
            if (layer.list[i] == obj)
            {
                layer.list.RemoveAt(i);
                disable(obj);
                // After RemoveAt, i equals the new count only when the removed entry was the top.
                if (i == layer.list.Count)
                {
                    enable(prev);
                }
                updateLayer(layerName);
                return true;
            }
        }

        return false;
    }

    public GameObject Goto(string prefabPath, string layerName = layerDefaultName)
    {
        GameObject obj = Get(prefabPath, layerName);
        Goto(obj, layerName);
        return obj;
    }

    public void Goto(GameObject obj, string layerName = layerDefaultName)
    {
        if (obj == null)
        {
            return;
        }

        PYUILayer layer = GetLayer(layerName);

        // Pops screens until the top has the same name as obj. obj itself is not shown here, and
        // if nothing matches the layer ends up empty.
        while (layer.list.Count > 0)
        {
            GameObject current = GetCurrent(layerName);
            if (current != null && current.name == obj.name)
            {
                break;
            }

            HideCurrent(layerName);
        }

        updateLayer(layerName);
    }

    public void HideCurrent(string layerName = layerDefaultName)
    {
        GameObject current = GetCurrent(layerName);

        if (current != null)
        {
            Hide(current, layerName);
        }
    }

    public void HideAll(string layerName = layerDefaultName)
    {
        PYUILayer layer = GetLayer(layerName);

        while (layer.list.Count > 0)
        {
            HideCurrent(layerName);
        }

        updateLayer(layerName);
    }

    public bool HideAny(GameObject obj)
    {
        // Stops at the first layer that held obj, so only one layer loses an entry.
        foreach (string layerName in layers.Keys)
        {
            if (Hide(obj, layerName))
            {
                return true;
            }
        }

        return false;
    }

    #endregion
    //----------------------------------------
    #region Enable & disable

    void disableAll(string layerName)
    {
        PYUILayer layer = GetLayer(layerName);

        foreach (GameObject obj in layer.list)
        {
            disable(obj);
        }
    }

    void disable(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        PYUIObject uiObject = obj.GetComponent<PYUIObject>();
        if (uiObject != null)
        {
            // Hide runs while the object is still active, and in enable Show runs after
            // activation, so PYUIObject callbacks here always see an active object.
            uiObject.Hide();
        }

        obj.SetActive(false);
    }

    void enable(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        obj.SetActive(true);

        PYUIObject uiObject = obj.GetComponent<PYUIObject>();
        if (uiObject != null)
        {
            uiObject.Show();
        }
    }

    void updateLayer(string layerName)
    {
        PYUILayer layer = GetLayer(layerName);
        // A layer counts as shown only when it has entries and is enabled. After
        // SetEnabled(false), for example, listeners get false while the stack is kept.
        bool isShow = layer.list.Count > 0 && layer.isEnabled;

        if (OnLayerUpdate != null)
        {
            OnLayerUpdate(layer, isShow);
        }
    }

    /// <summary>
    /// Changes only the top screen's active state and the layer flag; the stack is untouched.
    /// </summary>
    public void SetEnabled(bool enabled, string layerName = layerDefaultName)
    {
        PYUILayer layer = GetLayer(layerName);

        if (enabled)
        {
            enable(GetCurrent(layerName));
            layer.isEnabled = true;
        }
        else
        {
            layer.isEnabled = false;
            disable(GetCurrent(layerName));
        }

        updateLayer(layerName);
    }

    public void Clear(string layerName = layerDefaultName)
    {
        PYUILayer layer = GetLayer(layerName);

        // Only the top needs disabling, since Show deactivates each screen when another is pushed
        // over it.
        disable(GetCurrent(layerName));
        layer.list.Clear();
        updateLayer(layerName);
    }

    public void ToggleEnabled(string layerName = layerDefaultName)
    {
        PYUILayer layer = GetLayer(layerName);
        SetEnabled(!layer.isEnabled, layerName);
    }

    #endregion
    //----------------------------------------
    #region Getters

    public GameObject GetCurrent(string layerName = layerDefaultName)
    {
        PYUILayer layer = GetLayer(layerName);

        if (layer.list.Count > 0)
        {
            return layer.list[layer.list.Count - 1];
        }

        return null;
    }

    public GameObject GetPrev(string layerName = layerDefaultName)
    {
        PYUILayer layer = GetLayer(layerName);

        // Returns the second entry from the top, or null when there are fewer than two.
        if (layer.list.Count > 1)
        {
            return layer.list[layer.list.Count - 2];
        }

        return null;
    }

    #endregion
    //----------------------------------------

}
