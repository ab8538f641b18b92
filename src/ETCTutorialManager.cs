/*
 * Loads tutorial rows from the "Tutorial" CSV and adds an action component to each row's object.
 * StartTutorial shows the tutorial panel, gives the rows to the spawner and sets the index to 0,
 * which loads and executes the first step. Later steps run when NextTutorial advances the index.
 * Once the index reaches the last row, the next successful shape hit completes the tutorial: it
 * sets the persistent flag, hides the panel, destroys the collider and raises OnTutorialComplete.
 */
using System.Collections.Generic;
using UnityEngine;

public class ETCTutorialManager : ETCDataManager<ETCTutorialManager, ETCTutorialData>
{
	public delegate void delegateOnTutorialInit();
	public delegate void delegateOnTutorialStart();
	public delegate void delegateOnTutorialComplete();
	public delegateOnTutorialInit OnTutorialInit;
	public delegateOnTutorialStart OnTutorialStart;
	public delegateOnTutorialComplete OnTutorialComplete;

	// -1 = not started
	int _tutorialIndex = -1;
	List<ETCTutorialData> tutorialData = new List<ETCTutorialData>();

	protected override void OnLoadCSV()
	{
		csvFilename = "Tutorial";
	}

	/// <summary>
	/// Rows are appended in load order, which is the order the steps run in.
	/// </summary>
	protected override void OnAddItem(System.Collections.Generic.Dictionary<string, string> data, ETCTutorialData item)
	{
		var _item = item;
		_item.type = GetTypeData<ETCConstants.ShapeType>(data, DataConstants.DataType.TYPE.ToString());
		_item.action = _item.gameObject.AddComponent<ETCTutorialAction>();
		_item.action.type = GetTypeData<ETCTutorialAction.ETCTutorialActionType>(data, "ACTION");
		_item.isHandEnabled = GetBool(data, "HAND");
		_item.handText = GetString(data, "HAND_TEXT");
		tutorialData.Add(_item);
	}

	public bool isTutorialStarted;
	UITutorial ui;
	int tutorialIndex
	{
		get
		{
			return _tutorialIndex;
		}
		set
		{
			_tutorialIndex = value;
			// Only indices 0 to Count − 2 load a step. With 4 rows, steps 0–2 run; index 3 is only
			// stored, and the next successful hit then completes the tutorial. OnComplete is
			// assigned after Execute, which is safe because the step's method runs only after a
			// delay.
			if (_tutorialIndex >= 0 && _tutorialIndex < tutorialData.Count - 1)
			{
				var data = tutorialData[tutorialIndex];
				// load tutorial
				ui.LoadTutorial(data);
				// execute action
				data.action.Execute(ui);
				// callback
				data.action.OnComplete = delegate(ETCTutorialAction action)
				{
					ui.CompleteTutorial();
				};
			}
		}
	}

	/// <summary>
	/// Returns false once the tutorial is marked complete, so GameRestart begins normal play. The
	/// collider and hit subscription are created only on the first start and are reused on restarts
	/// after a death.
	/// </summary>
	public bool StartTutorial(ETCPlanet planet)
	{
		if (Singleton<GameValueManager>.instance.GetBool(GameValueManager.GameValueType.IS_TUTORIAL_COMPLETE))
		{
			return false;
		}
		if (!isTutorialStarted)
		{
			InitializeTutorial(planet);
		}
		// show ui
		ui = Singleton<ETCUIController>.instance.Show<UITutorial>("UITutorial");
		// Clears any 0.01 slowdown left by an unfinished hold or let-go step.
		Time.timeScale = 1.0f;
		print("Start Tutorial");
		// spawner
		planet.spawner.InitializeTutorial(tutorialData);
		ui.ResetTutorial();
		tutorialIndex = 0;
		isTutorialStarted = true;
		if (OnTutorialInit != null)
		{
			OnTutorialInit();
		}
		// After the 3-count countdown, OnTutorialStart fires, and the game controller uses it to
		// begin play.
		ui.Countdown(3, delegate()
		{
			if (OnTutorialStart != null)
			{
				OnTutorialStart();
			}
		});
		return true;
	}

	ETCTutorialCollider col;
	void InitializeTutorial(ETCPlanet planet)
	{
		col = Singleton<PYPrefabController>.instance.InstantiatePrefab("Gameplay/ETCTutorialCollider", Singleton<ETCGameController>.instance.player.gameObject).GetComponent<ETCTutorialCollider>();
		Singleton<ETCGameController>.instance.player.OnHitShape += OnHitShape;
		shapesHit = 0;
	}

	int shapesHit;
	/// <summary>
	/// Completion needs a successful hit while the index is at or past the last row; failed hits
	/// are left to the game controller's Death.
	/// </summary>
	void OnHitShape(bool isFail ,ETCShape shape)
	{
		if (isTutorialStarted)
			if (!isFail)
			{
				shapesHit++;
				if (_tutorialIndex >= tutorialData.Count - 1)
				{
					CompleteTutorial();
				}
			}
	}

	public void NextTutorial()
	{
		if (isTutorialStarted)
		{
			print("Next Tutorial");
			tutorialIndex++;
		}
	}

	/// <summary>
	/// The started flag is cleared first, so repeated calls do nothing. The hit handler is removed
	/// last, after listeners have restarted play.
	/// </summary>
	public void CompleteTutorial()
	{
		if (isTutorialStarted)
		{
			print("Complete Tutorial");
			isTutorialStarted = false;
			Singleton<GameValueManager>.instance.SetBool(GameValueManager.GameValueType.IS_TUTORIAL_COMPLETE, true);
			Singleton<ETCUIController>.instance.Hide<UITutorial>();
			ui = null;
			GameObject.Destroy(col.gameObject);
			if (OnTutorialComplete != null)
			{
				OnTutorialComplete();
			}
			Singleton<ETCGameController>.instance.player.OnHitShape -= OnHitShape;
		}
	}
}
