using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary> Component, enum, timing and random helpers </summary>
public static class PYUtil {
	#region COMPONENTS =======================================================================
	/// <summary> The component on the object itself, else the first one in its children. </summary>
	public static T GetComponent<T>(GameObject obj, bool includeInactive) where T : Component {
		T component = obj.GetComponent<T>();
		if (component == null) {
			T[] components = obj.GetComponentsInChildren<T>(includeInactive);
			if (components.Length > 0)
				component = components[0];
		}
		return component;
	}

	/// <summary> The object's components and all its children's, inactive ones included (screens look up children that start hidden). </summary>
	public static T[] GetComponents<T>(GameObject obj) where T : Component {
		return obj.GetComponentsInChildren<T>(true);
	}
	#endregion

	#region ENUMS ============================================================================
	public static List<T> GetEnumArray<T>() {
		return new List<T>((T[])Enum.GetValues(typeof(T)));
	}
	#endregion

	#region TIMING ===========================================================================
	/// <summary> Runs action after delay seconds (scaled time), then every repeat seconds when repeat > 0; stops with the behaviour's coroutines. </summary>
	public static Coroutine Invoke(MonoBehaviour behaviour, Action action, float delay, float repeat = 0f) {
		return behaviour.StartCoroutine(InvokeHelper(action, delay, repeat));
	}

	static IEnumerator InvokeHelper(Action action, float delay, float repeat) {
		yield return new WaitForSeconds(delay);
		action();
		while (repeat > 0f) {
			yield return new WaitForSeconds(repeat);
			action();
		}
	}
	#endregion

	#region RANDOM ===========================================================================
	public static T RandomFromArray<T>(T[] array) {
		return array[UnityEngine.Random.Range(0, array.Length)];
	}

	public static T RandomFromList<T>(List<T> list) {
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static void ShuffleArray<T>(T[] array) {
		Shuffle(array);
	}

	public static void ShuffleList<T>(List<T> list) {
		Shuffle(list);
	}

	static void Shuffle<T>(IList<T> items) {
		// Fisher-Yates: each position swaps with a random one at or before it.
		for (int i = items.Count - 1; i > 0; i--) {
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = items[i];
			items[i] = items[j];
			items[j] = tmp;
		}
	}
	#endregion
}
