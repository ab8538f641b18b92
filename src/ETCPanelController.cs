/*
 * Maps each game layer to the first ETCPanel found under it, built once in Start. A layer with no
 * panel gets no entry.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Object = UnityEngine.Object;

public class ETCPanelController : Singleton<ETCPanelController>
{
	Dictionary<GameLayerController.GameLayerMask, ETCPanel> dictionaryPanels = new Dictionary<GameLayerController.GameLayerMask, ETCPanel> ();

	void Start ()
	{
		Dictionary<GameLayerController.GameLayerMask, GameLayer>.KeyCollection keys = Singleton<GameLayerController>.instance.gameLayers.Keys;
		foreach (GameLayerController.GameLayerMask key in keys) {
			GameLayer layer = Singleton<GameLayerController>.instance.gameLayers [key];
			ETCPanel panel = layer.gameObject.GetComponentInChildren <ETCPanel> ();
			if (panel != null) {
				dictionaryPanels [key] = panel;
			}
		}
	}

	public ETCPanel GetPanel (GameLayerController.GameLayerMask layer)
	{
		// Throws KeyNotFoundException for a layer with no panel, or if called before Start has
		// run.
		return dictionaryPanels [layer];
	}
}
