/*
 * Base class for UI objects with overridable preload, show and hide hooks. Start preloads only if
 * Preload was not already called. Show and Hide set isShown before their hook runs.
 */
using UnityEngine;

public class PYUIObject : MonoBehaviour 
{
    public bool didPreload;
    public bool destroyOnHide;

    protected bool isShown;

    public virtual void Start()
    {
        if (!didPreload)
        {
            Preload();
        }
    }

    public void Preload()
    {
        if (didPreload)
        {
            // A repeated call is logged as an error but still runs OnPreload again.
            Debug.LogError(name + ": preloaded more than once!");
        }

        didPreload = true;
        OnPreload();
    }

    public void Show()
    {
        isShown = true;
        OnShow();
    }

    public void Hide()
    {
        isShown = false;
        OnHide();
    }

    protected virtual void OnPreload() {}
    protected virtual void OnShow() {}
    protected virtual void OnHide() {}
}
