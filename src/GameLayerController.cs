/*
 * Builds a lookup of rendering layers at startup and gives callers switches for their cameras and
 * objects. Awake walks every GameLayerMask value and finds the camera that renders the Unity layer
 * of the same name. It attaches a GameLayer component to the nearest UIPanel above that camera.
 * Panel and camera depth are set from the enum's integer value, so TouchBlocker at 100 draws above
 * Default at 0. It then creates an Anchors object with one UIAnchor per side, all driven by the UI
 * layer camera, so the layer loop must run first.
 */
using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// Per-layer record filled in by GameLayerController.Awake. It sits on the panel object found above
/// the layer's camera.
/// </summary>
public class GameLayer : MonoBehaviour{

	public GameLayerController.GameLayerMask type;

	public int layer;

	public Camera cam;

	public UICamera uicam;

	public UIPanel panel;


}

public class GameLayerController : Singleton<GameLayerController> {
	public enum GameLayerMask : int
	{
		Default = 0,
		UI = 1,
		Flash = 2,
		ScreenShot = 3,
		TouchBlocker = 100,
	}


	public Vector2 screenSize;

	public Dictionary<UIAnchor.Side,UIAnchor> anchors = new Dictionary<UIAnchor.Side,UIAnchor>();

	public Dictionary<GameLayerController.GameLayerMask, GameLayer> gameLayers = new Dictionary<GameLayerController.GameLayerMask, GameLayer>();

	public override void Awake ()
	{
		base.Awake ();
		screenSize = new Vector2 (this.GetComponent<UIRoot> ().manualWidth, this.GetComponent<UIRoot> ().manualHeight);
		List<GameLayerMask> gamelayers = PYUtil.GetEnumArray<GameLayerMask> ();
		foreach (GameLayerMask item in gamelayers) {
			int layerNum = LayerMask.NameToLayer (item.ToString ());
			Camera cam = NGUITools.FindCameraForLayer (layerNum);
			GameObject target = NGUITools.FindInParents<UIPanel>(cam.transform).gameObject;
			GameLayer gameLayer = target.gameObject.AddComponent<GameLayer> ();
			gameLayer.layer = layerNum;
			gameLayer.cam = cam;
			gameLayer.uicam = gameLayer.cam.GetComponent<UICamera> ();
			gameLayer.panel = target.GetComponent<UIPanel>();
			gameLayer.type = item;
			this.gameLayers [item] = gameLayer;

			if (gameLayer.panel != null) {
				gameLayer.panel.depth = (int)item;
			}

			if (gameLayer.cam != null) {
				gameLayer.cam.depth = (int)item;
			}
		}



		GameObject anchor = new GameObject ("Anchors");
		anchor.transform.SetParent (this.transform,false);
		anchor.transform.SetAsFirstSibling ();
		List<UIAnchor.Side> sidelist = PYUtil.GetEnumArray<UIAnchor.Side> ();
		foreach (UIAnchor.Side item in sidelist) {
			GameObject anchoritem = new GameObject ("Anchor" + item.ToString ());
			anchoritem.transform.SetParent (anchor.transform,false);
			UIAnchor uianchors = anchoritem.AddComponent<UIAnchor> ();
			uianchors.side = item;
			uianchors.uiCamera = GetLayer (GameLayerMask.UI).cam;

			anchors [item] = uianchors;
		}

	}

	/// <summary>
	/// Uses the dictionary indexer, so asking for a value that Awake did not register throws
	/// KeyNotFoundException.
	/// </summary>
	public GameLayer GetLayer(GameLayerMask type){
		return this.gameLayers [type];
	}


	/// <summary>
	/// By default only the UICamera and Camera components are toggled. The GameObject is activated
	/// or deactivated only when setActive is true.
	/// </summary>
	public void SetLayerEnabled(GameLayerMask layer, bool enabled, bool setActive = false){
		GameLayer target = this.gameLayers [layer];
		if (target.uicam != null) {
			target.uicam.enabled = enabled;
		}
		if (target.cam != null) {
			target.cam.enabled = enabled;
		}
		if (target.gameObject != null && setActive) {
			target.gameObject.SetActive (enabled);
		}
	}

	/// <summary>
	/// 批量设定开关
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	/// <param name="layers">Layers.</param>
	public void SetLayersEnabled(bool enabled,GameLayerMask[] layers){
		// setActive is not passed, so only the camera components change here.
		foreach (GameLayerMask item in layers) {
			SetLayerEnabled (item, enabled);
		}
	}

	/// <summary>
	/// 设置所有层的开关
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	/// <param name="setActive">enable game object too</param>
	/// <param name="excludingLayers">layers left unchanged</param>
	public void SetAllLayersEnabled(bool enabled,bool setActive = false,List<GameLayerMask> excludingLayers=null){
		foreach (GameLayer item in gameLayers.Values) {
			if (excludingLayers == null || !excludingLayers.Contains (item.type)) {
				SetLayerEnabled (item.type, enabled, setActive);
			}
		}

	}


}
