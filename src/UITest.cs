/*
 * Cheat panel for testing. A separate toggle button shows and hides the panel. The other buttons
 * wipe saved preferences and reload the splash scene, grant coins, flip the particle and music
 * flags, unlock every character, and select a fixed character. They also step the planet spawner's
 * speed, spawn angle speed and start angle, refreshing the labels after each flag or spawner
 * change.
 */
using UnityEngine;

public class UITest : ETCUIObject {

	public UIButton toggle;

	protected override void OnPreload () {
		base.OnPreload();
		// The label is set after SetActive, so it reads TOGGLE CHEATS when the panel has just been
		// shown and is empty when it has just been hidden.
		EventDelegate.Add(toggle.onClick, delegate {
			gameObject.SetActive(!gameObject.activeSelf);
			toggle.GetComponentInChildren<UILabel>().text = gameObject.activeSelf ? "TOGGLE CHEATS" : string.Empty;
		});
	}

	public void OnButtonReset () {
		// Clearing every PlayerPrefs key and reloading the splash scene restarts the game from a
		// fresh save.
		PlayerPrefs.DeleteAll();
		Application.LoadLevel("Splash");
	}

	public void OnButtonCoin () {
		Singleton<CurrencyManager>.instance.GainCurrency(CurrencyManager.CurrencyType.COIN, 250);
	}

	public void OnButtonParticles () {
		Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_PARTICLE_ENABLED, !Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_PARTICLE_ENABLED));
		UpdateLabels();
	}

	public void OnButtonMusicToggle () {
		Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.MUSIC_VOLUME, !Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.MUSIC_VOLUME));
		UpdateLabels();
	}

	public void OnButtonUnlockAll () {
		foreach(ETCCharacterData c in Singleton<ETCCharacterManager>.instance.characterList) {
			c.Unlock();
		}
	}

	public void OnButtonOptimizeShape () {
		Singleton<GameValueManager>.instance.SelectCharacter(6);
	}

	public void OnButtonToggleSpeed () {
		// Steps by 5 and wraps past 150 back to 120; for example 150 becomes 155, which then
		// resets to 120.
		Singleton<ETCGameController>.instance.planet.spawner.speed += 5f;
		if (Singleton<ETCGameController>.instance.planet.spawner.speed > 150f) {
			Singleton<ETCGameController>.instance.planet.spawner.speed = 120f;
		}
		UpdateLabels();
	}

	public void OnButtonToggleSpawnSpeed () {
		// Steps by 5; once the value passes 150 it falls back to 100.
		Singleton<ETCGameController>.instance.planet.spawner.spawnAngleSpeed += 5f;
		if (Singleton<ETCGameController>.instance.planet.spawner.spawnAngleSpeed > 150f) {
			Singleton<ETCGameController>.instance.planet.spawner.spawnAngleSpeed = 100f;
		}
		UpdateLabels();
	}

	public void OnButtonToggleSpawnStartAngle() {
		// Steps by 5 and resets past 120 to 45; for example 120 becomes 125, which then resets to
		// 45.
		Singleton<ETCGameController>.instance.planet.spawner.startAngle += 5f;
		if (Singleton<ETCGameController>.instance.planet.spawner.startAngle > 120f) {
			Singleton<ETCGameController>.instance.planet.spawner.startAngle = 45f;
		}
		UpdateLabels();
	}

	public void OnButtonTouchBlocker () {
		Singleton<GameLayerController>.instance.GetLayer(GameLayerController.GameLayerMask.TouchBlocker).gameObject.GetComponentInChildren<TouchBlocker>().Show(3f, true);
	}

	public void OnButtonToggleLanguage () {
		// Switches only between en and hans; any other current language changes to en.
		Localization.language = (Localization.language == "en") ? "hans" : "en";
	}

	private void UpdateLabels () {
		GetButton("ButtonParticles").label.text = "Particles " + (Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_PARTICLE_ENABLED) ? "ON" : "OFF");
		GetButton("ButtonMusicToggle").label.text = "Music " + (Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.MUSIC_VOLUME) ? "ON" : "OFF");
		GetButton("ButtonToggleSpeed").label.text = "Speed " + Singleton<ETCGameController>.instance.planet.spawner.speed;
		GetButton("ButtonToggleSpawnSpeed").label.text = "Spawn Speed " + Singleton<ETCGameController>.instance.planet.spawner.spawnAngleSpeed;
		GetButton("ButtonToggleSpawnStartAngle").label.text = "Spawn Angle " + Singleton<ETCGameController>.instance.planet.spawner.startAngle;
	}
}
