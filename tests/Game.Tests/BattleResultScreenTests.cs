using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 22: the result screen of scene MpResult and its panel swaps.</summary>
	public class BattleResultScreenTests : GameTest
	{
		[Fact]
		public void TheResultScreenOpensOnTheReportAndSwapsPanelsAfterTheirAnimations()
		{
			GameObject root = Engine.CreateSceneObject("ResultRoot");
			ResultRoot result = root.AddComponent<ResultRoot>();
			Engine.Step();

			Assert.Same(result, ResultRoot.Instance);
			Assert.Equal(0, result.Tab);
			Assert.Equal("result_report(Clone)", result.ResultList.Single().name);
			GameObject report = result.ResultList[0];

			result.ChangeResult(1);
			Assert.True(result.IsMoveResult());
			Engine.Run(30);
			Assert.Equal(1, result.Tab);
			Assert.Equal("result_diver_lv(Clone)", result.ResultList.Single().name);
			Assert.True(report == null);
			Assert.True(result.IsMoveResult());
			Engine.Run(31);
			Assert.False(result.IsMoveResult());
			Assert.Equal(-1, result.ChangeTab);
		}
	}
}
