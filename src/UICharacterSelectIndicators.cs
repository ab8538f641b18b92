/*
 * Page dots for the planet list, built by cloning a template sprite found under a UIGrid. Setting
 * count grows the dot list but never shrinks it, and setting index marks one dot on and the rest
 * off.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICharacterSelectIndicators : MonoBehaviour {

	[SerializeField]
	int _count = 0;

	[SerializeField]
	public List<UISprite> indicators = new List<UISprite>();

	/// <summary>
	/// The first UISprite under the grid, kept inactive and used only as the clone source.
	/// </summary>
	UISprite t_indicator;
	UIGrid grid;

	[SerializeField]
	int _index = -1;
	
	/// <summary>
	/// Must run before count or index are set, because both use the grid and template found here.
	/// </summary>
	void Awake () 
	{
		grid = GetComponentInChildren<UIGrid>();
		t_indicator = grid.GetComponentInChildren<UISprite>();
		t_indicator.gameObject.SetActive(false);
	}

	public int count {
		get {
			return _count;
		}
		set {
			if (_count != value) {
				_count = value;
				
				if (indicators.Count < _count) {
					// The template is made active while cloning so the clones start active, then
					// deactivated again.
					t_indicator.gameObject.SetActive(true);
					
					// Adds the missing dots: with 2 dots and count 4, two are made, giving 4.
					for (int i = indicators.Count; i < _count; i++) {
						GameObject obj = (GameObject) Instantiate(t_indicator.gameObject);
						obj.transform.SetParent(t_indicator.transform.parent);

						UISprite sprite = obj.GetComponent<UISprite>();
						sprite.MakePixelPerfect();

						indicators.Add(sprite);
					}

					t_indicator.gameObject.SetActive(false);

					grid.Reposition();
				}

				// The dots are hidden when there is one page or none.
				grid.gameObject.SetActive(_count > 1);

				UpdateIndex();
			}
		}
	}
	
	public int index {
		get {
			return _index;
		}
		set {
			if (_index != value) {
				_index = value;
				
				UpdateIndex();
			}
		}
	}
	
	void UpdateIndex () {
		// An index past the count raises the count to index + 1 (count 3, index 5 gives count 6),
		// and the count setter calls UpdateIndex again.
		if (_index >= _count) {
			count = _index + 1;
		}

		for (int i = 0; i < indicators.Count; i++) {
			UISprite sprite = indicators[i];
			// Dots past the count are hidden.
			sprite.gameObject.SetActive(i < _count);

			// An index of -1 matches no dot, so every dot is off.
			if (i == _index) {
				sprite.spriteName = "cmp_page_on";
				sprite.MakePixelPerfect();
			}
			else {
				sprite.spriteName = "cmp_page_off";
				sprite.MakePixelPerfect();
			}
		}
	}
}
