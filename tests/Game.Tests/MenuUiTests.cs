using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MenuUiTests : GameTest
	{
		[Fact]
		public void ChangeSceneHandsTheSceneToTheLoaderAfterTheFade()
		{
			List<string> loaded = new List<string>();
			Engine.SceneLoader = loaded.Add;
			Engine.CreateSceneObject("RootViewController").AddComponent<RootViewController>();

			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpMenu");
			Engine.Step();
			Assert.Empty(loaded);

			Assert.True(Engine.RunUntil(() => loaded.Count > 0, 30));
			Assert.Equal(new[] { "MpMenu" }, loaded);
			Engine.SceneLoader = null;
		}

		[Fact]
		public void ListIsBuiltOverFramesAndReportsWhenDone()
		{
			GameObject scroll = Engine.CreateSceneObject("scroll");
			ScrollViewController list = scroll.AddComponent<ScrollViewController>();
			list.firstSetNum = 2;
			list.CreateListStart(scroll, 5, (parent, index) => new GameObject("item" + index), index => new Vector3(0f, -100f * index, 0f));
			bool finished = false;
			list.OnCreateFinished = () => finished = true;

			Assert.False(list.IsMakeListComplete());
			Assert.True(Engine.RunUntil(() => finished, 5));
			Assert.Equal(-400f, GameObject.Find("item4").transform.localPosition.y);
		}
	}
}
