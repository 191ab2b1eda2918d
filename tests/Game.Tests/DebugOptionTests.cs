using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The debug option screen (scene MpDebugOption), reached from the home of a build on the SandBox settings.</summary>
	public class DebugOptionTests : MenuScreenTest
	{
		public override void Dispose()
		{
			ServerClient.serverEnvironment = "Product";
			base.Dispose();
		}

		[Fact]
		public void TheHomeOfTheSandBoxBuildOpensItAndItsRankButtonRaisesTheRankOnTheServer()
		{
			ServerClient.serverEnvironment = "SandBox";
			Start();
			Tap("btn_debug");
			RunTo("MpDebugOption", 300);
			Engine.Run(35);
			Assert.Equal("伺服器端提升玩家階級:1", Text("Grid/btn_11/Label_11"));
			Tap("btn_11");
			Until(() => !Client.IsBusy());

			Assert.Equal(6, Player.Rank);
			Assert.Equal("伺服器端提升玩家階級:6", Text("Grid/btn_11/Label_11"));
			Assert.Equal(6, SCAPI_UserProfile.Data.USER_PROFILE.rank);
		}
	}
}
