using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The planets of one planet state and which of them is selected; planet and index always agree
/// and index stays within the list.
/// </summary>
public class ETCPlanetList : MonoBehaviour {
	public delegate void delegateOnPlanetSelectionChanged();
	public delegate void delegateOnPlanetCountChanged();

	public delegateOnPlanetSelectionChanged OnPlanetSelectionChanged;
	public delegateOnPlanetCountChanged OnPlanetCountChanged;

	public List<ETCPlanet> list = new List<ETCPlanet>();

	int _index;
	public int index {
		get {
			return _index;
		}
		set {
			value = Mathf.Clamp(value, 0, Mathf.Max(0, list.Count - 1));
			if (_index != value) {
				_index = value;
				if (OnPlanetSelectionChanged != null)
					OnPlanetSelectionChanged();
			}
		}
	}

	/// <summary> The selected planet; setting one that is not in the list changes nothing. </summary>
	public ETCPlanet planet {
		get {
			return list.Count > 0 ? list[_index] : null;
		}
		set {
			int i = list.IndexOf(value);
			if (i >= 0)
				index = i;
		}
	}

	public void AddPlanet(ETCPlanet p) {
		list.Add(p);
		if (OnPlanetCountChanged != null)
			OnPlanetCountChanged();
		// The first planet becomes the selection.
		if (list.Count == 1 && OnPlanetSelectionChanged != null)
			OnPlanetSelectionChanged();
	}
}
