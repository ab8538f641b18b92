using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Countdown through spawnTimes (seconds, real time). When the current entry runs out OnSpawn fires
/// once and the spawner waits at zero until Next() starts the next entry; the last entry repeats.
/// </summary>
public class PYSpawner : MonoBehaviour {
	public delegate void delegateOnSpawn(PYSpawner spawner);
	public delegateOnSpawn OnSpawn;

	public List<float> spawnTimes = new List<float>();

	[SerializeField]
	int index;
	[SerializeField]
	float time;
	bool didSpawn;
	// Until Reset, Next or RestoreSpawner sets a time, the first Update starts the first entry.
	bool isSet;

	/// <summary> Whole seconds left, rounded up. </summary>
	public int counter {
		get {
			return Mathf.CeilToInt(time);
		}
	}

	void Begin() {
		if (!isSet)
			Reset();
	}

	void Update() {
		Begin();
		time = Mathf.Max(0f, time - Time.unscaledDeltaTime);
		if (time <= 0f && !didSpawn) {
			didSpawn = true;
			if (OnSpawn != null)
				OnSpawn(this);
		}
	}

	void SetEntry(int i, float seconds) {
		index = Mathf.Clamp(i, 0, Mathf.Max(0, spawnTimes.Count - 1));
		time = seconds;
		didSpawn = false;
		isSet = true;
	}

	float EntryTime(int i) {
		return spawnTimes.Count > 0 ? spawnTimes[Mathf.Clamp(i, 0, spawnTimes.Count - 1)] : 0f;
	}

	public void Reset() {
		SetEntry(0, EntryTime(0));
	}

	public void Next() {
		SetEntry(index + 1, EntryTime(index + 1));
	}

	/// <summary> Takes time off the current entry (offline time); it stops at zero. </summary>
	public void SubtractTime(float seconds) {
		Begin();
		time = Mathf.Max(0f, time - seconds);
	}

	public JSONNode SaveSpawner() {
		Begin();
		JSONClass node = new JSONClass();
		node["INDEX"] = index.ToString();
		node["TIME"] = time.ToString();
		return node;
	}

	/// <summary> A missing node (first run) leaves the spawner to start at the first entry. </summary>
	public void RestoreSpawner(JSONNode node) {
		if (node == null)
			return;
		SetEntry(node["INDEX"].AsInt, node["TIME"].AsFloat);
	}
}
