// The host's scenes: builds in code the objects, components and inspector links a Unity scene file would hold.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class Scenes
	{
		public const int Default = 0, UI = 5, Flash = 8, ScreenShot = 9, TouchBlocker = 10;
		public static readonly string[] Names = { "Splash", "Main", "StoreTest", "GameKitTest" };
		public static readonly Dictionary<int, string> LayerNames = new Dictionary<int, string> {
			{ Default, "Default" }, { UI, "UI" }, { Flash, "Flash" }, { ScreenShot, "ScreenShot" }, { TouchBlocker, "TouchBlocker" } };

		// Engine.SceneBuilder: "Splash" (the splash before the main scene) and "Main" build the game.
		public static void Build(string scene)
		{
			switch (scene)
			{
			case "StoreTest": BuildStoreTest(); break;
			case "GameKitTest": BuildGameKitTest(); break;
			default: BuildMain(); break;
			}
		}

		static GameObject Make(string name, GameObject parent = null, int layer = -1)
		{
			var go = new GameObject(name);
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
				go.layer = parent.layer;
			}
			if (layer >= 0)
				go.layer = layer;
			return go;
		}

		static T Single<T>(GameObject parent = null) where T : Component
		{
			return Make(typeof(T).Name, parent).AddComponent<T>();
		}

		static GameObject MakeCamera(GameObject parent, string name, int layer)
		{
			var go = Make(name, parent, layer);
			var cam = go.AddComponent<Camera>();
			cam.cullingMask = 1 << layer;
			// NGUI's UI cameras are orthographic; the UI Root here is unscaled, so one world unit is one pixel.
			// The Default layer's camera is the perspective world camera.
			cam.orthographic = layer != Default;
			cam.orthographicSize = 1136 / 2;
			go.AddComponent<UICamera>();
			return go;
		}

		static UILabel Label(GameObject parent, string name, string text)
		{
			var label = Make(name, parent).AddComponent<UILabel>();
			label.text = text;
			return label;
		}

		static UIButton Button(GameObject parent, string name, string text = null)
		{
			var go = Make(name, parent);
			go.AddComponent<UISprite>();
			var button = go.AddComponent<UIButton>();
			go.AddComponent<BoxCollider>();
			if (text != null)
				Label(go, "Label", text);
			return button;
		}

		static void BuildMain()
		{
			// NGUI root: one panel per game layer, the panel being the parent of that layer's camera.
			var uiRoot = Make("UI Root", null, UI);
			var root = uiRoot.AddComponent<UIRoot>();
			root.manualWidth = 640;
			root.manualHeight = 1136;
			uiRoot.AddComponent<GameLayerController>();
			var panels = new Dictionary<int, GameObject>();
			foreach (var layer in new[] { Default, UI, Flash, ScreenShot, TouchBlocker })
			{
				var panel = Make("Panel" + LayerNames[layer], uiRoot, layer);
				panel.AddComponent<UIPanel>();
				panels[layer] = panel;
				// The Default layer's camera is the world camera: it follows the planets.
				var cam = MakeCamera(panel, layer == Default ? "Main Camera" : "Camera", layer);
				if (layer == Default)
				{
					cam.tag = "MainCamera";
					cam.transform.localPosition = new Vector3(0f, 0f, -10f);
					cam.AddComponent<Camera2DFollow>();
				}
			}
			foreach (var layer in new[] { UI, Default })
			{
				var backPanel = Make("ETCPanel", panels[layer]);
				backPanel.AddComponent<SpriteRenderer>();
				backPanel.AddComponent<BoxCollider>();
				backPanel.AddComponent<ETCPanel>();
			}
			var flash = Make("PYFlash", panels[Flash]);
			flash.AddComponent<UITexture>();
			flash.AddComponent<PYFlash>();
			var blocker = Make("TouchBlocker", panels[TouchBlocker]);
			blocker.AddComponent<BoxCollider>().enabled = false;
			var blockerWidget = blocker.AddComponent<UIWidget>();
			blockerWidget.color = new Color(0f, 0f, 0f, 0f);
			blockerWidget.width = 640;
			blockerWidget.height = 1136;
			blocker.AddComponent<TouchBlocker>();

			// DataController and its managers, in load and restore order.
			var data = Make("DataController");
			data.AddComponent<DataController>();
			Single<GameValueManager>(data);
			Single<RequirementManager>(data);
			Single<BonusManager>(data);
			Single<CurrencyManager>(data);
			Single<CallbackManager>(data);
			Single<ETCCharacterManager>(data);
			Single<ETCGiftManager>(data);
			Single<ETCOfferManager>(data);
			Single<ETCOfferChanceManager>(data);
			Single<ETCTutorialManager>(data);
			Single<IAPManager>(data);
			Single<NotificationManager>(data);
			Single<GameCenterManager>(data);
			// FontLoader's Load runs on DataController's Load message (no font is supplied here, so it finds none).
			Single<FontLoader>(data);

			// The other singletons, each on its own object.
			Single<CSVController>();
			Single<TimeController>();
			Single<ETCPanelController>();
			Single<ETCUIController>();
			Single<GameAudioController>();
			Single<PYAudioController>();
			Single<PYAnimationController>();
			Single<PYPrefabController>();
			Single<PYScreenShotController>();
			Single<PYUIController>();

			// The game controller with its world root and the gameplay player.
			var game = Single<ETCGameController>();
			var world = Make("World");
			var playerObject = Make("Player", world);
			playerObject.tag = "Player";
			var playerCollider = playerObject.AddComponent<BoxCollider>();
			playerCollider.isTrigger = true;
			Make("root", playerObject);
			game.root = world;
			game.player = playerObject.AddComponent<ETCPlayer>();

			// The planets: roots per planet state, the gameplay planet under the first.
			var planets = Make("ETCPlanetController");
			var planetController = planets.AddComponent<ETCPlanetController>();
			var gamePlayRoot = Make("GamePlay", planets);
			var characterSelectRoot = Make("CharacterSelect", planets);
			planetController.roots = new List<GameObject> { gamePlayRoot, characterSelectRoot };
			planetController.characterPlanetSprites = new List<Sprite>();
			for (int i = 0; i < 10; i++)
				planetController.characterPlanetSprites.Add(new Sprite());
			var planet = Make("Planet", gamePlayRoot);
			Make("root", planet);
			planet.AddComponent<ETCPlanet>();
			planet.AddComponent<ETCPlanetShapeSpawner>();
			var planetUI = Make("ETCPlanetUI", planet, UI);
			Label(planetUI, "LabelScore", "0");
			Button(planetUI, "ButtonPlay");
			planetUI.AddComponent<ETCPlanetUI>();

			var profiles = Make("LBProfileManager");
			var leaderboard = profiles.AddComponent<LBProfileManager>();
			leaderboard.clientManager = profiles.AddComponent<LeaderboardClient>();
			// A scene file holds an instance for every serializable class field, made without its constructor
			// (strings empty, the Dictionary left null): the profile before any sign-in.
			leaderboard.profile = (LBProfile)RuntimeHelpers.GetUninitializedObject(typeof(LBProfile));
			foreach (var field in typeof(LBProfile).GetFields())
				if (field.FieldType == typeof(string))
					field.SetValue(leaderboard.profile, "");
			Single<FUUtilityManager>();
			Single<PYTapController>();

			// The cheat panel and its toggle button outside it; the panel is hidden once it has started.
			var toggle = Button(panels[UI], "ButtonCheats", "TOGGLE CHEATS");
			var cheats = Make("UITest", panels[UI]);
			Button(cheats, "ButtonReset", "Reset");
			Button(cheats, "ButtonCoin", "Coins +250");
			Button(cheats, "ButtonParticles", "Particles");
			Button(cheats, "ButtonMusicToggle", "Music");
			Button(cheats, "ButtonUnlockAll", "Unlock All");
			Button(cheats, "ButtonOptimizeShape", "Select 6");
			Button(cheats, "ButtonToggleSpeed", "Speed");
			Button(cheats, "ButtonToggleSpawnSpeed", "Spawn Speed");
			Button(cheats, "ButtonToggleSpawnStartAngle", "Spawn Angle");
			Button(cheats, "ButtonTouchBlocker", "Touch Blocker");
			Button(cheats, "ButtonToggleLanguage", "Language");
			cheats.AddComponent<UITest>().toggle = toggle;
			toggle.gameObject.AddComponent<StartHidden>().panel = cheats;

			// The frame-rate readout: FPSText on a uGUI text of its own canvas.
			var canvas = Make("Canvas", null, UI);
			canvas.AddComponent<Canvas>();
			MakeText(canvas, "TextFPS").gameObject.AddComponent<FPSText>();
		}

		static Text MakeText(GameObject parent, string name)
		{
			return Make(name, parent).AddComponent<Text>();
		}

		static void AddSceneButton(GameObject parent, string name, MonoBehaviour target, string method, string argument = null)
		{
			var button = Make(name, parent).AddComponent<SceneButton>();
			button.gameObject.AddComponent<BoxCollider>();
			button.target = target;
			button.method = method;
			button.argument = argument;
		}

		static GameObject Canvas(string name)
		{
			var canvas = Make(name, null, UI);
			MakeCamera(canvas, "Camera", UI);
			return canvas;
		}

		static void BuildStoreTest()
		{
			var canvas = Canvas("Canvas");
			var store = canvas.AddComponent<UICreator>();
			store.money = MakeText(canvas, "TextMoney");
			store.logText = MakeText(canvas, "TextLog");
			store.unlock = MakeText(canvas, "TextUnlock");
			AddSceneButton(canvas, "ButtonPurchase", store, "OnPurchasedPressed", "soomlastoretest_nc_at1_item1");
			AddSceneButton(canvas, "ButtonRestore", store, "OnRestorePressed");
		}

		static void BuildGameKitTest()
		{
			var canvas = Canvas("Canvas");
			var kit = canvas.AddComponent<GKUIController>();
			kit.text = MakeText(canvas, "TextAuth");
			AddSceneButton(canvas, "ButtonAuthenticate", kit, "AuthenticatePlayer");
			AddSceneButton(canvas, "ButtonSubmitAchievement", kit, "SubmitAchievement");
			AddSceneButton(canvas, "ButtonSubmitLeaderboard", kit, "SubmitLeaderboard");
			AddSceneButton(canvas, "ButtonShowAchievements", kit, "SubmitAchievementUI");
			AddSceneButton(canvas, "ButtonShowLeaderboard", kit, "SubmitLeaderboardUI");
		}
	}

	// A uGUI Button's persistent OnClick call (the test scenes' buttons): a click calls the method on the target.
	public class SceneButton : MonoBehaviour
	{
		public MonoBehaviour target;
		public string method;
		public string argument;

		void OnClick()
		{
			var m = target.GetType().GetMethod(method);
			m.Invoke(target, argument == null ? null : new object[] { argument });
		}
	}

	// The cheat panel starts hidden: once it has started (and so bound its toggle), the toggle is clicked once.
	public class StartHidden : MonoBehaviour
	{
		public GameObject panel;

		void Update()
		{
			var ui = panel.GetComponent<PYUIObject>();
			if (ui.didPreload && panel.activeSelf)
				SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			enabled = false;
		}
	}
}
