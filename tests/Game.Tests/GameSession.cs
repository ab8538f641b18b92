// Boots the game in-process through the host, as `dotnet run --project host` does, each session in a data
// folder of its own, and drives it with the host's typed commands.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Host;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class GameSession : IDisposable
	{
		public readonly string DataDir;
		readonly string scene;

		public GameSession(string scene = "Main", string dataDir = null)
		{
			this.scene = scene;
			DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Boot();
		}

		void Boot()
		{
			// Without a server of the test's own, the code's server addresses point at a closed port of this
			// machine, so that a network that happens to be reachable changes nothing.
			if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null)
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9/");
			Engine.Shutdown();
			ResetStatics();
			Engine.EchoLog = false;
			Engine.PersistentDataPath = DataDir;
			GameHost.Boot(scene);
		}

		/// <summary>Runs typed commands, one a line, and returns everything they printed.</summary>
		public string Run(params string[] commands)
		{
			return string.Join("\n", commands.Select(GameHost.Execute));
		}

		/// <summary>Quits the app and starts it again on the same data folder.</summary>
		public void Restart()
		{
			Run("quit");
			Boot();
		}

		/// <summary>Runs the test against a leaderboard server stand-in of its own, on a free port the game is pointed at.</summary>
		public static void WithServer(Action<int> test)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			// The server shares this process's thread pool with the game's blocking web requests.
			System.Threading.ThreadPool.SetMinThreads(16, 16);
			var server = new LeaderboardServer();
			server.Start(port);
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/");
			try { test(port); }
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
				server.Stop();
			}
		}

		public void Dispose()
		{
			Engine.Shutdown();
			ResetStatics();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}

		// What a fresh process starts without: the game's lazily made managers, every static event and
		// the services' kept records.
		static void ResetStatics()
		{
			var assemblies = new[] { typeof(DataController).Assembly, typeof(Engine).Assembly };
			foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters && t.Namespace != "UnityEngine.StandIn" && t.Name != "Localization"))
				foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (field.IsLiteral)
						continue;
					if (!field.IsInitOnly && (typeof(Delegate).IsAssignableFrom(field.FieldType) || field.FieldType == type))
						field.SetValue(null, null);
					else if (field.IsInitOnly && field.GetValue(null) is IEnumerable && field.FieldType.GetMethod("Clear", Type.EmptyTypes) != null)
						field.FieldType.GetMethod("Clear", Type.EmptyTypes).Invoke(field.GetValue(null), null);
				}
		}
	}
}
