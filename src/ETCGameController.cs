/*
 * Singleton that runs the game loop. Start wires events from the player, tap controller, value
 * manager, store and ad manager, builds the music table and death-frame table, and ends by going
 * Home. Every state change goes through SetState, which shows the panel named "UI" plus the state
 * and then assigns the private state setter. The setter records the previous state, runs
 * UpdateGameState for time scale, camera and music, and raises OnGameStateChanged. A run goes
 * GameRestart or GameContinue, then GameBegin (player runs, spawner spawns), then a failed shape
 * hit into Death, and finally GameOver.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ETCGameController : Singleton<ETCGameController>
{
	/// <summary>
	/// Default parent for backgrounds and particles; it is also the object shaken on a failed hit.
	/// </summary>
	public GameObject root;
	public ETCPlayer player;
	[HideInInspector]
	public Camera2DFollow camFollow;

	public enum GameState
	{
		None,
		Main,
		CharacterSelect,
		GamePlay,
		GameContinue,
		GameOver,
		Paused,
		ScreenShot
	}
	public delegate void delegateOnGameStateChanged(GameState state);
	public delegateOnGameStateChanged OnGameStateChanged;

	/// <summary>
	/// Holds at most one pending ad callback; OnShowAd runs it once and then clears it.
	/// </summary>
	private FUAdManager.FUVideoAdEndedDelegate OnShowAdCallback;

	/// <summary>
	/// The planet controller is initialized before the planet property is read, because that
	/// property looks the planet up through the controller's lists.
	/// </summary>
	void Start() {
		Application.targetFrameRate = 60;
		// Initializeex data
		if (!Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_INITIALIZED)) {
			// This block runs only on the first launch: it sets the flag, picks a language and
			// grants the first gift.
			Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_INITIALIZED, true);
			Localization.language = FUSingleton<FUUtilityManager>.instance.GetBestSupportedLanguage();
			Singleton<ETCGiftManager>.instance.FirstGift();
			print("Language Initialized: " + Localization.language);
		}

		// setup camera controller
		camFollow = GameObject.FindObjectOfType<Camera2DFollow>();

		// setup planet
		Singleton<ETCPlanetController>.instance.Initialize();

		FUAdManager.Instance.OnFUVideoAdEnded += OnShowAd;
		Singleton<GameValueManager>.instance.OnValueChanged += OnPlayerValueChanged;
		Singleton<PYTapController>.instance.OnHoldChanged += OnHoldChanged;
		player.OnHitShape += OnHitShape;
		player.OnHitCoin += OnHitCoin;
		// player
		player.index = Singleton<GameValueManager>.instance.GetInt(GameValueManager.GameValueType.CHARACTER_INDEX);
		player.planet = planet;
		// spawner
		planet.spawner.coinChance = Singleton<GameValueManager>.instance.GetValue("COIN_CHANCE");

		Singleton<PYPrefabController>.instance.InstantiateFolder("Player");
		Singleton<PYPrefabController>.instance.InstantiateFolder("Shape");
		Singleton<PYPrefabController>.instance.InstantiateFolder("Particle");

		Singleton<ETCUIController>.instance.Initialize();
		Singleton<ETCUIController>.instance.Show<UIGamePanel>("UIGamePanel");

		// Every state gets a list, even an empty one. States with empty lists, such as Paused,
		// leave the current music playing in UpdateGameState.
		foreach (var state in PYUtil.GetEnumArray<GameState>())
		{
			bgmList[state] = new List<PYAudioPlayer>();
		}
		bgmList[GameState.Main].Add(Singleton<GameAudioController>.instance.GetMusic("music_menu", true));
		// The lone null entry means entering GameContinue stops all other tracks without starting
		// a new one.
		bgmList[GameState.GameContinue].Add(null);
		bgmList[GameState.GameOver].Add(Singleton<GameAudioController>.instance.GetMusic("sfx_game_over", false));

		// The two gameplay tracks are pooled, and one is picked at random each time GamePlay is
		// entered.
		for (int i = 1; i <= 2; i++)
		{
			bgmList[GameState.GamePlay].Add(Singleton<GameAudioController>.instance.GetMusic(string.Format("music_gameplay_{0}", i), true));
		}
		Singleton<CurrencyManager>.instance.OnCurrencyChanged += delegate(CurrencyManager.CurrencyType t, double d) {
			if (t == CurrencyManager.CurrencyType.COIN && d > 0)
			{
				Singleton<GameAudioController>.instance.GetSoundEffect("sfx_coin_counter", false).Play();
			}
		};
		// The same number picks both the background and the matching planet prefab.
		int rnd2 = PYMath.RandomInt(1, 2);
		Singleton<PYPrefabController>.instance.InstantiatePrefab("Backgrounds/BG" + rnd2, root);
		Singleton<PYPrefabController>.instance.InstantiatePrefab("Backgrounds/P" + rnd2, planet.root);

		// snapshot
		dictionaryDeathScreens[1] = new int[] { 3, 5, 7, 9, 16, 23, 25 };
		dictionaryDeathScreens[2] = new int[] { 2, 5, 10, 12 };

		// Events
		Singleton<TimeController>.instance.OnOfflineBegin += (DateTime tc) => 
		{
			Singleton<PYScreenShotController>.instance.SaveLastScreenshotToDisk(screenshotPath);
		};
		// The tutorial plays at spawner speed 60 with no start delay. Completing it resets the
		// spawner and restores speed 120 before play begins again.
		Singleton<ETCTutorialManager>.instance.OnTutorialStart += delegate() {
			planet.spawner.speed = 60f;
			GameBegin(0);
		};
		Singleton<ETCTutorialManager>.instance.OnTutorialComplete += delegate() {
			planet.spawner.Reset();
			planet.spawner.speed = 120f;
			GameBegin(0);
		};
		SetupFUManagers();
		Home();
	}

	/// <summary>
	/// Assigning the current value does nothing: no UpdateGameState and no event. The previous
	/// state therefore changes only on a real change.
	/// </summary>
	public GameState state
	{
		get
		{
			return _state;
		}
		private set
		{
			if (_state != value)
			{
				_prevState = _state;
				_state = value;
				UpdateGameState();
				if (OnGameStateChanged != null)
				{
					OnGameStateChanged(_state);
				}
			}
		}
	}

	public bool isPaused
	{
		get
		{
			return state == GameState.Paused;
		}
	}

	Dictionary<GameState, List<PYAudioPlayer>> bgmList = new Dictionary<GameState, List<PYAudioPlayer>>();
	GameState _prevState;
	GameState _state;

	Dictionary<int, int[]> dictionaryDeathScreens = new Dictionary<int, int[]>();

	/// <summary>
	/// Any negative delay selects the default 0.77 / 1.65, about 0.47 s; callers that pass 0 start
	/// on the coroutine's next resume.
	/// </summary>
	void GameBegin(float delay = -1.0f)
	{
		StartCoroutine("GameBeginHelper", delay < 0 ? 0.77f / 1.65f : delay);
	}
	IEnumerator GameBeginHelper(float delay)
	{
		yield return new WaitForSeconds(delay);
		player.Run();
		planet.spawner.Spawn();
	}

	[HideInInspector]
	public ETCPlanet planet {
		get 
		{
			return Singleton<ETCPlanetController>.instance.planetLists[ETCPlanetController.PlanetState.GamePlay].planet;
		}
	}

	void SetupFUManagers()
	{
		var social = FUSocialManager.Instance;

		FUStoreManager.Instance.OnProductInfoRefreshed += OnProductInfoRefreshed;

		bool autoSignInGameKit = true;
		// Auto sign-in depends only on the stored logged-in flag; the initial true is overwritten.
		autoSignInGameKit = Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_LOGGEDIN_PLAY_SERVICES);
		if (autoSignInGameKit)
		{
			FUGameKitManager.Instance.AuthenticatePlayer();
		}

		// check for in game rate
		if (FUSingleton<FUUtilityManager>.instance.GetiOSVersion() < 8)
		{
			Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_NOTIFICATION_PROMPTED, true);
		}
		// The rate prompt appears on entering Main only when the "ShowRateInMain" requirement is
		// complete and the current version is unrated.
		Singleton<ETCGameController>.instance.OnGameStateChanged += delegate (GameState state) {
			if (state == GameState.Main && Singleton<CallbackManager>.instance.GetCallbackRequirement("ShowRateInMain").isComplete && !FUSingleton<FUUtilityManager>.instance.IsCurrentVersionRated())
			{
				Singleton<ETCUIController>.instance.Show<UIRateUsFilter>(null);
			}
		};
		// Progress toward that requirement only counts while the current version is unrated.
		Singleton<CallbackManager>.instance.GetCallbackRequirement("ShowRateInMain").isProgressEnabled = !FUSingleton<FUUtilityManager>.instance.IsCurrentVersionRated();

		// Forwards selected stored-value changes to analytics; other value types are ignored.
		Singleton<GameValueManager>.instance.OnValueChanged += delegate (GameValueManager.GameValueType t, float v) {
			switch (t)
			{
			case GameValueManager.GameValueType.CHARACTER_INDEX:
				AnalyticsManager.Instance.LogCharacterSelection(Singleton<ETCCharacterManager>.instance.GetCharacter((int)v).name);
				break;
			case GameValueManager.GameValueType.TUTORIAL_DEATHS:
				AnalyticsManager.Instance.LogPlayTutorial((int)v);
				break;
			case GameValueManager.GameValueType.STATS_GAMES:
				AnalyticsManager.Instance.LogPlayGame((int)v);
				break;
			case GameValueManager.GameValueType.MUSIC_VOLUME:
				AnalyticsManager.Instance.LogMusicSettings(v <= 0);
				break;
			case GameValueManager.GameValueType.GIFT_CLAIMS:
				AnalyticsManager.Instance.LogClaimGift((int)v);
				break;
			case GameValueManager.GameValueType.LOTTERY_PLAYS:
				AnalyticsManager.Instance.LogPlayLottery((int)v);
				break;
			}
		};
		Singleton<ETCCharacterManager>.instance.OnCharacterUnlocked += delegate(ETCCharacterData c) {
			AnalyticsManager.Instance.LogCharacterUnlock(Singleton<ETCCharacterManager>.instance.CharactersUnlocked());
		};
	}

	/// <summary>
	/// On success, the price and price string of every fetched product are copied onto the IAP item
	/// with the same id; unknown ids are skipped. On failure, prices stay unchanged.
	/// </summary>
	void OnProductInfoRefreshed (bool succes, string error)
	{
		if (succes)
		{            
			foreach (KeyValuePair<string, FUStoreProduct> item in FUStoreManager.Instance.fetchedProducts)
			{
			
				var _item = Singleton<IAPManager>.instance.GetIAPItem(item.Key);
				if (_item != null)
				{
					_item.price = (float)item.Value.Price;
					_item.priceString = item.Value.ProductPriceAndCurrency;
				}
			}
		}
	}

	/// <summary>
	/// Both values are truncated to int. With a cost of 100 and 30 coins this returns 70; with 150
	/// coins, 100 − 150 = −50 is clamped to 0.
	/// </summary>
	public int GetCoinsToGoForLottery()
	{
		int threshold = (int)Singleton<GameValueManager>.instance.GetValue("LOTTERY_COST");
		int coins = (int)Singleton<CurrencyManager>.instance.GetCurrency(CurrencyManager.CurrencyType.COIN);
		return Mathf.Clamp(threshold - coins, 0, threshold);
	}

	/// <summary>
	/// GameState.GameOver shows "UIGameOver". The panel is shown before the state is set, so
	/// OnGameStateChanged listeners run after the panel is up.
	/// </summary>
	public ETCUIObject SetState(GameState state)
	{
		var name = "UI" + state.ToString();
		var ui = Singleton<ETCUIController>.instance.Show(name);
		this.state = state;
		return ui;
	}
	public void ResetPlayerAndPlanet(bool animate = true)
	{
		player.ResetAngle();
		player.Reset();
		planet.spawner.Reset();
		planet.isAnimationEnabled = animate;
	}
	/// <summary>
	/// Hides everything on the default layer first, so only the Main panel remains.
	/// </summary>
	public ETCUIObject Home()
	{
		Singleton<PYUIController>.instance.HideAll("layerDefault");
		return SetState(GameState.Main);
	}
	/// <summary>
	/// Because _prevState updates on each change, calling Back twice toggles between the same two
	/// states.
	/// </summary>
	public ETCUIObject Back()
	{
		return SetState(_prevState);
	}
	/// <summary>
	/// Score and run coins are zeroed, and the player and planet reset without animation. If
	/// StartTutorial returns false, play begins after the default delay; otherwise the tutorial's
	/// countdown starts play through OnTutorialStart.
	/// </summary>
	public ETCUIObject GameRestart()
	{
		Singleton<GameValueManager>.instance.SetValue(GameValueManager.GameValueType.CURRENT_SCORE, 0);
		Singleton<GameValueManager>.instance.SetValue(GameValueManager.GameValueType.CURRENT_COINS, 0);
		ResetPlayerAndPlanet(false);
		var ui = SetState(GameState.GamePlay);
		if (!Singleton<ETCTutorialManager>.instance.StartTutorial(planet))
		{
			GameBegin();
		}
		return ui;
	}
	/// <summary>
	/// Score and coins are kept. Play begins only when the 3-count countdown finishes, while the
	/// GamePlay state is set immediately.
	/// </summary>
	public ETCUIObject GameContinue()
	{
		ResetPlayerAndPlanet(false);
		Singleton<ETCUIController>.instance.Show<UICountdown>("Countdown").Countdown(3, delegate() {
			GameBegin();
		});

		return SetState(GameState.GamePlay);
	}
	/// <summary>
	/// The high score is submitted before run coins are banked. Offers are assigned to both panels
	/// before the GameOver panel is shown.
	/// </summary>
	public ETCUIObject GameOver()
	{
		var isHighScore = Singleton<GameValueManager>.instance.SubmitHighScore();
		Singleton<GameValueManager>.instance.GainCurrentCoins();
		Singleton<ETCUIController>.instance.Get<UICharacterSelect>().offer = Singleton<ETCOfferManager>.instance.GetOffer(GameState.CharacterSelect);
		Singleton<ETCUIController>.instance.Get<UIGameOver>().offer = Singleton<ETCOfferManager>.instance.GetOffer(GameState.GameOver);
		var ui = SetState(GameState.GameOver);
		if (isHighScore)
		{
			ui.GetComponent<UIGameOver>().ShowHighScore();	
		}
		return ui;
	}
	/// <summary>
	/// A tutorial death is counted and restarts straight away. Any other death moves to
	/// GameContinue, which leaves the time scale as it was.
	/// </summary>
	void Death()
	{
		StartCoroutine("DeathScreenshot");
		planet.spawner.StopSpawn();

		if (Singleton<ETCTutorialManager>.instance.isTutorialStarted)
		{
			// just add a counter to keep track
			Singleton<GameValueManager>.instance.AddValue(GameValueManager.GameValueType.TUTORIAL_DEATHS, 1);
			GameRestart();
		}
		else
		{
			SetState(GameState.GameContinue);
		}
	}
	/// <summary>
	/// count is duration × 18 / 0.6 = duration × 30, so the wait is rnd / 30 s whatever the
	/// animation length. For example, frame 9 waits 0.3 s.
	/// </summary>
	IEnumerator DeathScreenshot()
	{
		var index = player.deathIndex;
		var count = player.spine.currentAnimation.duration * 18 / 0.60f;
		var rnd = PYUtil.RandomFromArray(dictionaryDeathScreens[index]);
		yield return new WaitForSeconds(player.spine.currentAnimation.duration / count * rnd);

		Camera uiCam = Singleton<GameLayerController>.instance.GetLayer(GameLayerController.GameLayerMask.UI).cam;
		Camera worldCam = Singleton<GameLayerController>.instance.GetLayer(GameLayerController.GameLayerMask.Default).cam;
		// The player's world position becomes a UI-space point. The clamps keep the 1120 × 912
		// capture rectangle inside half the screen size on each side of centre.
		var p = NGUIMath.WorldToLocalPoint(player.transform.position, worldCam, uiCam, uiCam.transform);
		var size = Singleton<GameLayerController>.instance.screenSize / 2;
		p.x = Mathf.Clamp(p.x, -size.x + ETCConstants.ScreenShotSize.x / 2, size.x - ETCConstants.ScreenShotSize.x / 2);
		p.y = Mathf.Clamp(p.y, -size.y + ETCConstants.ScreenShotSize.y / 2, size.y - ETCConstants.ScreenShotSize.y / 2);
		Singleton<PYScreenShotController>.instance.TakeScreenShot(worldCam, p, ETCConstants.ScreenShotSize);

	}

	void OnPlayerValueChanged(GameValueManager.GameValueType type, float value)
	{
		switch (type)
		{
		case GameValueManager.GameValueType.CHARACTER_INDEX:
			player.index = (int)value;
			break;
		}
	}
	/// <summary>
	/// Only during GamePlay: holding makes the player a Triangle, and releasing makes it a Square.
	/// </summary>
	void OnHoldChanged (bool isHold)
	{
		if (state == GameState.GamePlay)
		{
			player.type = isHold ? ETCConstants.ShapeType.Triangle : ETCConstants.ShapeType.Square;
		}
	}
	void OnHitCoin (bool isFail)
	{
		if (state == GameState.GamePlay)
		{
			if (!isFail)
			{
				Singleton<GameValueManager>.instance.AddValue(GameValueManager.GameValueType.CURRENT_COINS, 1);
			}
		}
	}
	/// <summary>
	/// Outside GamePlay, hits are ignored. A successful hit scores one point; a failed hit shakes
	/// root for 0.3 s and triggers Death.
	/// </summary>
	void OnHitShape (bool isFail, ETCShape shape)
	{
		if (state == GameState.GamePlay)
		{
			if (!isFail)
			{
				Singleton<GameValueManager>.instance.AddValue(GameValueManager.GameValueType.CURRENT_SCORE, 1);
			}
			else
			{
				Singleton<PYAnimationController>.instance.Shake(root, 2f, 0.3f);
				Death();
			}
		}
	}
	/// <summary>
	/// GameContinue keeps the current time scale, Paused freezes it at 0, and every other state
	/// sets it to 1. Main frames the gameplay planet with a small upward offset.
	/// </summary>
	void UpdateGameState()
	{
		switch (state) {
		case GameState.GameContinue:
			break;
		case GameState.Paused:
			Time.timeScale = 0;
			break;
		default:
			Time.timeScale = 1.0f;
			break;
		}
		switch (state) {
		case GameState.Main:
			camFollow.Move(Singleton<ETCPlanetController>.instance.planetLists[ETCPlanetController.PlanetState.GamePlay].planet.transform.position, new Vector3(0, 0.2f, 0));
			break;
		case GameState.GamePlay:
			camFollow.Move(Singleton<ETCPlanetController>.instance.planetLists[ETCPlanetController.PlanetState.GamePlay].planet.transform.position);
			break;
		case GameState.CharacterSelect:
			camFollow.Move(Singleton<ETCPlanetController>.instance.planetLists[ETCPlanetController.PlanetState.CharacterSelect].planet.transform.position);
			break;
		}
		switch (state) {
		case GameState.Main:
		case GameState.CharacterSelect:
		case GameState.GamePlay:
			camFollow.Zoom(-0.1f);
			break;
		default:
			camFollow.Zoom(-0.3f);
			break;
		}


		// A random track for the new state is picked, and every other non-null track in every
		// state fades out over 0.3 s. The local player here is that track, not the player field.
		if (bgmList.ContainsKey(state) && bgmList[state].Count > 0)
		{
			var player = PYUtil.RandomFromList(bgmList[state]);
			foreach (var item in bgmList.Values)
			{
				foreach (var subItem in item)
				{
					if (subItem != player && subItem != null)
					{
						subItem.Stop(0.3f);
					}
				}
			}
			if (player != null)
			{
				player.Play(0.3f);
			}
		}
	}

	/// <summary>
	/// A null root falls back to the controller's root. If instantiation yields null, nothing is
	/// positioned and null is returned.
	/// </summary>
	public GameObject DisplayParticle(string prefabName, GameObject root = null, Vector3 localPosition = default(Vector3), Vector3  localEulerAngles = default(Vector3))
	{
		var ps = Singleton<PYPrefabController>.instance.InstantiatePrefab("Particle/" + prefabName, root == null ? this.root : root);
		if (ps != null)
		{
			ps.transform.localPosition = localPosition;
			ps.transform.localEulerAngles = localEulerAngles;
		}
		return ps;
	}
	public GameObject DisplayParticle(string prefix, ETCObject obj)
	{
		// Prefix "hit", type Square and index 2 give "Particle/hit_square_2", placed at the
		// object's local position and rotation.
		return DisplayParticle(string.Format("{0}_{1}_{2}", prefix, obj.type.ToString().ToLower(), obj.index), root, obj.transform.localPosition, obj.transform.localEulerAngles);
	}

	string screenshotPath
	{
		get
		{
			return string.Format("{0}/screenshot.png", Application.persistentDataPath);
		}
	}
	/// <summary>
	/// The in-memory screenshot is preferred, with the file on disk as the fallback; if neither
	/// exists, nothing is shown.
	/// </summary>
	public void ShareLastScreenshot(string caption)
	{
		var screenshot = Singleton<PYScreenShotController>.instance.lastScreenshot;
		if (screenshot == null)
		{
			screenshot = Singleton<PYScreenShotController>.instance.GetScreenshot(screenshotPath);
		}
		if (screenshot != null)
		{
			var ui = Singleton<ETCUIController>.instance.Show<UIScreenShotResult>(null);
			ui.ShareImage(screenshot, screenshotPath, caption);
		}
	}
	void OnShowAd(bool watched)
	{
		if (OnShowAdCallback != null)
		{
			OnShowAdCallback(watched);
			OnShowAdCallback = null;
		}
	}
	/// <summary>
	/// When no ad is ready, this returns false and stores nothing. A second call before the ad ends
	/// replaces the stored callback.
	/// </summary>
	public bool ShowAd(FUAdManager.FUVideoAdEndedDelegate OnFUVideoAdEnded)
	{
		var hasAd = FUAdManager.Instance.IsReadyForAdRotation();
		if (hasAd)
		{
			OnShowAdCallback = OnFUVideoAdEnded;
			FUAdManager.Instance.ShowAdRoation();
		}
		return hasAd;
	}
}
