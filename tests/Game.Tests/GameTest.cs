using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Each test starts on an empty engine with its own data folder.</summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

		protected GameTest()
		{
			Engine.Reset();
			Engine.PersistentDataPath = DataPath;
			Engine.ResourcesPath = Path.Combine(Scenes.Repo, "002_WELNORO", "Resources");
			Debug.unityLogger.logEnabled = Environment.GetEnvironmentVariable("GAME_TEST_LOG") != null;
			WWW.HostMap.Clear();
			// a new process: no URL-scheme link seen yet
			typeof(UrlSchemeManager).GetField("lastScheme", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "");
			Engine.PrefabLoader = Scenes.Dress;
			// Scene MpLogo's parameter holder, kept through every scene.
			Engine.CreateSceneObject("GlobalParamObject").AddComponent<GlobalParamObject>();
		}

		/// <summary>
		/// Builds the scene from its root scripts as the host does (Scenes), without the scripts
		/// named (a part the test drives itself); the scenes the code changes to are built the same way.
		/// </summary>
		protected void Scene(string name, params string[] without)
		{
			Engine.SceneLoader = scene => Scenes.Build(scene, scene == name ? without : new string[0]);
			Engine.LoadScene(name);
			Engine.Step();
		}

		public virtual void Dispose()
		{
			Engine.Reset();
		}
	}
}
