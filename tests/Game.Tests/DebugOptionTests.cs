using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The debug option screen (scene MpDebugOption) changing the player through the server.</summary>
	public class DebugOptionTests : LaunchTest
	{
		[Fact]
		public void TheRankButtonRaisesThePlayersRankOnTheServer()
		{
			LaunchToTitle();
			Servers.Game.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id).Rank = 3;
			SaveData.Data.playerRank = 3;
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpDebugOption");
			RunTo("MpDebugOption");
			Engine.Step();

			GameObject.Find("DebugOption").GetComponent<ButtonsObject>().callBack(11, 1);
			Assert.True(Engine.RunUntil(() => !Client.IsBusy(), 600));

			Assert.Equal(8, Servers.Game.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id).Rank);
			Assert.Equal(8, SaveData.Data.playerRank);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
