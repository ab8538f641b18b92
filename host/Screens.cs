// The host's view of what is shown: screens (PYUIObject roots) in show order, name lookup for clicks, the `screen` print.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
	public static class Screens
	{
		// When each shown screen appeared (checked after every frame); a later one lies on top within its panel.
		static readonly Dictionary<PYUIObject, int> shownAt = new Dictionary<PYUIObject, int>();
		static int counter;

		public static void Reset()
		{
			shownAt.Clear();
			counter = 0;
		}

		static IEnumerable<T> Active<T>() where T : Component
		{
			foreach (var root in Engine.SceneRoots.ToList())
			{
				if (root == null || !root.activeInHierarchy)
					continue;
				foreach (var c in root.GetComponentsInChildren<T>())
					if (c != null && c.gameObject.activeInHierarchy)
						yield return c;
			}
		}

		// The outermost PYUIObject holding this object, or null.
		public static PYUIObject ScreenOf(GameObject go)
		{
			PYUIObject screen = null;
			for (var t = go.transform; t != null; t = t.parent)
			{
				var ui = t.GetComponent<PYUIObject>();
				if (ui != null)
					screen = ui;
			}
			return screen;
		}

		public static void Track()
		{
			var now = Active<PYUIObject>().Where(ui => ScreenOf(ui.gameObject) == ui).ToList();
			foreach (var gone in shownAt.Keys.Where(s => !now.Contains(s)).ToList())
				shownAt.Remove(gone);
			foreach (var s in now)
				if (!shownAt.ContainsKey(s))
					shownAt[s] = ++counter;
		}

		static int PanelDepth(GameObject go)
		{
			var panel = NGUITools.FindInParents<UIPanel>(go.transform);
			return panel != null ? panel.depth : -1;
		}

		// Higher is further on top: the panel's depth first, then the later shown screen.
		static long Rank(GameObject go)
		{
			var screen = ScreenOf(go);
			int order;
			if (screen == null || !shownAt.TryGetValue(screen, out order))
				order = 0;
			return (long)PanelDepth(screen != null ? screen.gameObject : go) * 1000000 + order;
		}

		public static string Name(PYUIObject screen)
		{
			return screen.GetType().Name;
		}

		// NGUI delivers input to an object only when its layer's camera has an enabled UICamera.
		public static bool TakesInput(GameObject go)
		{
			if (!go.activeInHierarchy)
				return false;
			var cam = NGUITools.FindCameraForLayer(go.layer);
			if (cam == null)
				return false;
			var uiCamera = cam.GetComponent<UICamera>();
			return uiCamera != null && uiCamera.enabled;
		}

		// The shown object a click on NAME (or SCREEN/NAME) reaches; null when nothing shown has that name.
		public static GameObject Find(string spec)
		{
			string screenName = null, name = spec;
			int slash = spec.LastIndexOf('/');
			if (slash >= 0)
			{
				screenName = spec.Substring(0, slash);
				name = spec.Substring(slash + 1);
			}
			var found = Active<Transform>()
				.Select(t => t.gameObject)
				.Where(go => string.Equals(go.name.Replace("(Clone)", ""), name.Replace("(Clone)", ""), StringComparison.OrdinalIgnoreCase) && TakesInput(go))
				.Where(go => screenName == null || MatchesScreen(ScreenOf(go), screenName))
				.ToList();
			// NGUI hits colliders; an object without one is only taken when nothing with one matches.
			var withCollider = found.Where(go => { var c = go.GetComponent<Collider>(); return c != null && c.enabled; }).ToList();
			if (withCollider.Count > 0)
				found = withCollider;
			return found.OrderByDescending(Rank).FirstOrDefault();
		}

		static bool MatchesScreen(PYUIObject screen, string screenName)
		{
			if (screen == null)
				return false;
			return string.Equals(Name(screen), screenName, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(screen.name.Replace("(Clone)", ""), screenName, StringComparison.OrdinalIgnoreCase);
		}

		// A shown TouchBlocker with its collider on takes every touch (it lies on the top-most panel).
		public static TouchBlocker Blocker()
		{
			return Active<TouchBlocker>().FirstOrDefault(b => b.theCollider != null && b.theCollider.enabled && TakesInput(b.gameObject));
		}

		public static string Describe()
		{
			var sb = new StringBuilder();
			var game = ETCGameController.instance;
			if (game != null)
			{
				var values = GameValueManager.instance;
				sb.Append("state: ").Append(game.state);
				if (values != null)
				{
					sb.Append(" | score: ").Append(values.GetInt(GameValueManager.GameValueType.CURRENT_SCORE));
					sb.Append(" | best: ").Append(values.GetInt(GameValueManager.GameValueType.STATS_BEST_SCORE));
					sb.Append(" | run coins: ").Append(values.GetInt(GameValueManager.GameValueType.CURRENT_COINS));
				}
				var currency = CurrencyManager.instance;
				if (currency != null)
				{
					try { sb.Append(" | coins: ").Append(currency.GetCurrency(CurrencyManager.CurrencyType.COIN)); }
					catch (KeyNotFoundException) { sb.Append("?"); }
				}
				sb.AppendLine();
				// While a run is on: the player's shape and the shapes ahead on the planet, nearest first.
				if (game.state == ETCGameController.GameState.GamePlay && game.player != null && game.planet != null)
				{
					var ahead = game.planet.spawner.shapes.Where(s => s.gameObject.activeSelf && !s.didHit)
						.Select(s => new { shape = s, degrees = Mathf.Repeat(s.angle - game.player.angle, 360f) }).OrderBy(a => a.degrees)
						.Select(a => a.shape.type.ToString().ToLowerInvariant() + (a.shape.isCoin ? "+coin " : " ") + Mathf.RoundToInt(a.degrees) + "°");
					sb.Append("player: ").Append(game.player.type.ToString().ToLowerInvariant()).Append(" | ahead: ").AppendLine(string.Join(", ", ahead));
				}
			}
			else
			{
				sb.AppendLine("scene: " + Scenes.Names[Math.Max(0, Math.Min(Scenes.Names.Length - 1, Application.loadedLevel))]);
			}
			Track();
			foreach (var screen in shownAt.Keys.OrderByDescending(s => Rank(s.gameObject)))
			{
				sb.AppendLine("[" + Name(screen) + "]");
				AppendContent(sb, screen.gameObject, null);
			}
			// Labels, buttons and texts of the scene outside every screen (the cheat toggle, the test scenes).
			var loose = new StringBuilder();
			foreach (var root in Engine.SceneRoots.ToList())
				if (root != null && root.activeInHierarchy && root.GetComponent<PYUIObject>() == null)
					AppendContent(loose, root, go => ScreenOf(go) == null);
			if (loose.Length > 0)
				sb.AppendLine("[scene]").Append(loose);
			return sb.ToString().TrimEnd('\n', '\r');
		}

		static void AppendContent(StringBuilder sb, GameObject root, Func<GameObject, bool> filter)
		{
			foreach (var t in root.GetComponentsInChildren<Transform>())
			{
				var go = t.gameObject;
				if (!go.activeInHierarchy || (filter != null && !filter(go)))
					continue;
				var button = go.GetComponent<UIButton>();
				if (button != null && button.enabled)
					sb.AppendLine("  " + go.name + (button.isEnabled ? " [enabled]" : " [disabled]"));
				else if (go.GetComponent<SceneButton>() != null)
					sb.AppendLine("  " + go.name + " [enabled]");
				var label = go.GetComponent<UILabel>();
				if (label != null && label.enabled && label.finalAlpha > 0.01f && !string.IsNullOrEmpty(label.text))
					sb.AppendLine("  " + go.name + ": " + label.text);
				var text = go.GetComponent<Text>();
				if (text != null && !string.IsNullOrEmpty(text.text))
					sb.AppendLine("  " + go.name + ": " + text.text);
			}
		}
	}
}
