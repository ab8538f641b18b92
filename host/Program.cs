// The start of the built game: boots a scene on the engine stand-in and turns typed commands into frames, touches and clicks.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
	public static class GameHost
	{
		const int CommandFrames = 6;   // frames each command other than wait runs, so its effects land
		const int GestureFrames = 10;  // frames a drag or pinch moves over
		// Touches on empty space land in the middle of the screen.
		static float CentreX { get { return Engine.ScreenWidth / 2f; } }
		static float CentreY { get { return Engine.ScreenHeight / 2f; } }

		/// <summary>
		/// Only non-null while Execute runs a command; Print and the log hook append only then, so
		/// lines logged outside a command, such as during Boot, are dropped.
		/// </summary>
		static StringBuilder output;
		// The game also logs from other threads (its web requests).
		static readonly object outputLock = new object();
		/// <summary>
		/// Boot can run more than once; this flag keeps a second Logged handler from being added,
		/// which would copy every log line twice.
		/// </summary>
		static bool hooked;
		static readonly string engineDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");  // the engine's default
		/// <summary>
		/// Remembers the folder Boot chose, so a later Boot treats its own earlier choice as
		/// replaceable rather than as a test's override.
		/// </summary>
		static string hostDataPath;
		public static bool QuitRequested { get; private set; }

		public static int Main(string[] args)
		{
			string scene = "Main", file = null;
			for (int i = 0; i < args.Length; i++)
			{
				// "--scene X" picks the scene; any other argument is taken as the command file,
				// the last one winning; a trailing "--scene" with no value becomes the file name.
				if (args[i] == "--scene" && i + 1 < args.Length)
					scene = args[++i];
				else
					file = args[i];
			}
			Boot(scene);
			TextReader reader = file != null ? File.OpenText(file) : Console.In;
			// Commands from a file or piped input are echoed with "> " so each one appears before
			// its results; typed commands are not echoed.
			bool echo = file != null || Console.IsInputRedirected;
			string line;
			// Reading stops at end of input or once a quit command has set QuitRequested.
			while (!QuitRequested && (line = reader.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				if (echo)
					Console.WriteLine("> " + line);
				// The text Execute returns is not used here; only what Print echoes while
				// Engine.EchoLog is set reaches the console.
				Execute(line);
			}
			return 0;
		}

		public static void Boot(string scene = "Main")
		{
			foreach (var layer in Scenes.LayerNames)
				Engine.RegisterLayer(layer.Key, layer.Value);
			// The data folder comes from the setting, unless a test set the engine's path itself.
			if (string.IsNullOrEmpty(Engine.PersistentDataPath) || Engine.PersistentDataPath == engineDataPath || Engine.PersistentDataPath == hostDataPath)
			{
				var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				Engine.PersistentDataPath = hostDataPath = dir;
			}
			Directory.CreateDirectory(Engine.PersistentDataPath);
			Engine.SceneNames = Scenes.Names;
			Engine.SceneBuilder = Scenes.Build;
			// DataController.Start loads and restores the data the other Starts read.
			Engine.SetExecutionOrder(typeof(DataController), -100);
			// FUUtilityManager.Start reads the OS version that ETCGameController.Start asks for.
			Engine.SetExecutionOrder(typeof(FUUtilityManager), -50);
			if (!hooked)
			{
				Engine.Logged += line => { lock (outputLock) if (output != null) output.AppendLine(line); };
				hooked = true;
			}
			Screens.Reset();
			QuitRequested = false;
			// The scene name matches without regard to case, so "main" loads "Main"; an unknown
			// name throws, listing the valid ones.
			string name = Array.Find(Scenes.Names, n => string.Equals(n, scene, StringComparison.OrdinalIgnoreCase));
			if (name == null)
				throw new ArgumentException("unknown scene " + scene + "; scenes: " + string.Join(", ", Scenes.Names));
			Engine.LoadScene(name);
			// One frame runs so the scene has updated once before the first command.
			Step(1);
		}

		// Runs one typed command and returns what it printed (log lines included).
		public static string Execute(string commandLine)
		{
			output = new StringBuilder();
			try
			{
				Run(commandLine.Trim());
			}
			catch (Exception e)
			{
				// Exceptions thrown inside calls made through reflection arrive wrapped;
				// unwrapping reports the game's own exception.
				while (e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				Print("ERROR: " + e);
			}
			lock (outputLock)
			{
				var text = output.ToString().TrimEnd('\n', '\r');
				// Cleared under the lock, so a log line from another thread after this point is
				// dropped instead of landing in a finished buffer.
				output = null;
				return text;
			}
		}

		static void Print(string line)
		{
			lock (outputLock)
				if (output != null)
					output.AppendLine(line);
			if (Engine.EchoLog)
				Console.WriteLine(line);
		}

		static void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Engine.Frame();
				// Tracking after each frame gives every newly shown screen its show order frame by
				// frame.
				Screens.Track();
			}
		}

		static float Number(string[] parts, int index)
		{
			float value;
			// Invariant culture makes "0.5" parse the same on any locale; index is the argument's
			// position, named in the error.
			if (index >= parts.Length || !float.TryParse(parts[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				throw new FormatException("'" + parts[0] + "' needs a number as argument " + index);
			return value;
		}

		static void Run(string line)
		{
			// A null separator list splits on any whitespace.
			var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#"))
				return;
			switch (parts[0].ToLowerInvariant())
			{
			case "wait":
				// Seconds become whole frames: with a FrameStep of 0.02, "wait 1" runs 50 frames;
				// zero or negative seconds run none.
				Step((int)Math.Round(Number(parts, 1) / Engine.FrameStep));
				break;
			case "click":
				if (parts.Length < 2)
					Print("usage: click NAME | click SCREEN/NAME");
				else
					Click(parts[1]);
				break;
			case "press":
				TouchEmpty(true);
				break;
			case "release":
				TouchEmpty(false);
				break;
			case "drag":
				if (parts.Length < 4)
					Print("usage: drag NAME|- DX DY");
				else
					Drag(parts[1], Number(parts, 2), Number(parts, 3));
				break;
			case "pinch":
				Pinch(Number(parts, 1));
				break;
			case "screen":
				Print(Screens.Describe());
				break;
			case "pause":
				// The app goes to the background: no frames run until resume.
				Engine.ApplicationFocus(false);
				Engine.ApplicationPause(true);
				break;
			case "resume":
				Engine.ApplicationPause(false);
				Engine.ApplicationFocus(true);
				Step(CommandFrames);
				break;
			case "quit":
				Engine.ApplicationQuit();
				QuitRequested = true;
				break;
			default:
				Print("unknown command '" + parts[0] + "' (wait, click, press, release, drag, pinch, screen, pause, resume, quit)");
				break;
			}
		}

		static void Send(GameObject target, string message, object argument = null)
		{
			if (target == null)
				return;
			// A null argument picks the overload without one, so null itself can never be sent as
			// an argument.
			if (argument == null)
				target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			else
				target.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
		}

		// What a touch on target reaches: a shown touch blocker takes every touch.
		static GameObject Hit(GameObject target)
		{
			var blocker = Screens.Blocker();
			// A touch aimed at the blocker itself passes through as normal.
			if (blocker != null && blocker.gameObject != target)
			{
				Print("(touch blocked by " + blocker.name + ")");
				return blocker.gameObject;
			}
			return target;
		}

		static UnityEngine.Touch MakeTouch(float x, float y, float dx, float dy, int finger = 0)
		{
			var touch = new UnityEngine.Touch();
			touch.position = new Vector2(x, y);
			touch.deltaPosition = new Vector2(dx, dy);
			touch.fingerId = finger;
			return touch;
		}

		static void Click(string spec)
		{
			var target = Screens.Find(spec);
			if (target == null)
			{
				Print("nothing shown named " + spec);
				return;
			}
			target = Hit(target);
			var button = target.GetComponent<UIButton>();
			// A disabled button still gets its messages; only a note is printed.
			if (button != null && !button.isEnabled)
				Print("(" + target.name + " is disabled)");
			Send(target, "OnPress", true);
			Step(1);
			Send(target, "OnPress", false);
			Send(target, "OnClick");
			Step(CommandFrames);
		}

		// press / release on empty space: NGUI sends it to UICamera.fallThrough, and Input polling sees the touch.
		static void TouchEmpty(bool down)
		{
			var target = Hit(UICamera.fallThrough);
			// When there is no fall-through object and no blocker, target and fall-through are
			// both null, so the Input touch is still set and Send ignores the null target.
			bool empty = target == UICamera.fallThrough;
			if (target == null)
				Print("(no object takes touches on empty space)");
			if (empty)
			{
				if (down)
					Engine.SetTouches(MakeTouch(CentreX, CentreY, 0f, 0f));
				else
					Engine.SetTouches();
			}
			Send(target, "OnPress", down);
			// Releasing on empty space counts as a click as well.
			if (!down)
				Send(target, "OnClick");
			Step(CommandFrames);
		}

		static void Drag(string name, float dx, float dy)
		{
			GameObject target = name == "-" ? UICamera.fallThrough : Screens.Find(name);
			if (target == null)
			{
				Print(name == "-" ? "(no object takes touches on empty space)" : "nothing shown named " + name);
				return;
			}
			target = Hit(target);
			bool empty = target == UICamera.fallThrough;
			float x = CentreX, y = CentreY;
			// The drag is spread evenly over GestureFrames: "drag - 100 0" moves 10 pixels a
			// frame, taking the touch from the centre to 100 pixels right of it.
			var step = new Vector2(dx / GestureFrames, dy / GestureFrames);
			Send(target, "OnPress", true);
			if (empty)
				Engine.SetTouches(MakeTouch(x, y, 0f, 0f));
			// One frame passes between the press and the drag start.
			Step(1);
			Send(target, "OnDragStart");
			for (int i = 0; i < GestureFrames; i++)
			{
				x += step.x;
				y += step.y;
				Send(target, "OnDrag", step);
				if (empty)
					Engine.SetTouches(MakeTouch(x, y, step.x, step.y));
				Step(1);
			}
			Send(target, "OnDragEnd");
			Send(target, "OnPress", false);
			if (empty)
				Engine.SetTouches();
			Step(CommandFrames);
		}

		// Two fingers on empty space: a positive amount brings them together (PYTapController's pinchAmount grows by it).
		static void Pinch(float amount)
		{
			// The gap keeps the fingers from crossing: amount 200 gives max(400, 500) = 500, the
			// fingers start at centre ± 250 and move 20 each a frame to end 100 apart; amount -200
			// spreads them to 900 apart.
			float gap = Math.Max(400f, 2f * Math.Abs(amount) + 100f);
			float left = CentreX - gap / 2f, right = CentreX + gap / 2f, step = amount / GestureFrames;
			// Finger ids 0 and 1 tell the two touches apart; both rest still for one frame before
			// moving.
			Engine.SetTouches(MakeTouch(left, CentreY, 0f, 0f, 0), MakeTouch(right, CentreY, 0f, 0f, 1));
			Step(1);
			for (int i = 0; i < GestureFrames; i++)
			{
				left += step;
				right -= step;
				Engine.SetTouches(MakeTouch(left, CentreY, step, 0f, 0), MakeTouch(right, CentreY, -step, 0f, 1));
				Step(1);
			}
			// Clearing the touches lifts both fingers at once.
			Engine.SetTouches();
			Step(CommandFrames);
		}
	}
}
