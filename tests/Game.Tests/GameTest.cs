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
			Debug.unityLogger.logEnabled = Environment.GetEnvironmentVariable("GAME_TEST_LOG") != null;
			WWW.HostMap.Clear();
			// Scene MpLogo's parameter holder, kept through every scene.
			Engine.CreateSceneObject("GlobalParamObject").AddComponent<GlobalParamObject>();
		}

		public virtual void Dispose()
		{
			Engine.Reset();
		}
	}
}
