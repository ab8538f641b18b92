using UnityEngine;

/// <summary> Basic data container for items that unlock/new/etc...such as Achievements </summary>
public abstract class UnlockableItem : MonoBehaviour {

	public delegate void delegateOnUnlock(UnlockableItem item);
	public delegate void delegateOnClearNew(UnlockableItem item);

	public delegateOnUnlock OnUnlock;
	public delegateOnClearNew OnClearNew;

	[SerializeField]
	private bool _isUnlocked;

	[HideInInspector]
	public bool didShowNew;

	#region isUnlocked
	public bool isUnlocked {
		get {
			return _isUnlocked;
		}
		set {
			_isUnlocked = value;
		}
	}

	/// <summary>
	/// Unlock this instance and trigger delegate
	/// </summary>
	public void Unlock() {
		//duplicate thug
		if (isUnlocked){
			// Repeated calls return early, so OnUnlock fires once per change from locked to
			// unlocked; the isUnlocked setter raises no event.
			return;
		}
		isUnlocked = true;

		//event
		if (OnUnlock != null){
			OnUnlock(this);
		}
	}
	#endregion

	/// <summary>
	/// Return true if achievement is new (shows new banner in UI)
	/// </summary>
	public bool isNew{
		get {
			// New only while unlocked and not yet shown.
			return !didShowNew && isUnlocked;
		}
	}

	/// <summary>
	/// Clears the new property of the achievement
	/// </summary>
	public bool ClearNew() {
		//must be new to clear or trigger event
		if (isNew) {
			// Returns false and raises no event when there is nothing to clear.
			didShowNew = true;
			//event
			if (OnClearNew != null){
				OnClearNew(this);
			}
			return true;
		} else {
			return false;
		}
	}
}
