using System.Linq;
using System.Reflection;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Present box, missions, point exchange and the option screen against the game-server stand-in.</summary>
	public class BoxesTests : ServerTest
	{
		[Fact]
		public void AcquiringAllPresentsMovesThemIntoTheItemsAndDivers()
		{
			GameServer.Player player = Login();
			int divers = SaveData.Data.diverList.Count(x => x.DiverID > 0);
			int items = SaveData.Data.itemList.Sum(x => x.ItemNum);
			int diverPresents = player.Presents.Count(x => x.Category == GameServer.CatDiver);
			int itemPresents = player.Presents.Where(x => x.Category == GameServer.CatItem).Sum(x => x.Amount);
			Assert.True(diverPresents > 0 && itemPresents > 0);

			// MenuPresentBoxRoot の全受取と、そのあとに取り直すもの
			client.Request(ServerClient.SEQ.PRESENTBOX_ACQUIRE_ALL);
			client.Request(ServerClient.SEQ.PRESENTBOX_LIST);
			client.Request(ServerClient.SEQ.DIVER_LIST);
			client.Request(ServerClient.SEQ.DIVER_HISTORY);
			client.Request(ServerClient.SEQ.USER_ITEM_LIST);
			Run();

			Assert.Equal(0, SaveData.GetPresentInfoMax());
			Assert.Equal(divers + diverPresents, SaveData.Data.diverList.Count(x => x.DiverID > 0));
			Assert.Equal(items + itemPresents, SaveData.Data.itemList.Sum(x => x.ItemNum));
		}

		[Fact]
		public void AMissionRewardIsClaimedOnce()
		{
			GameServer.Player player = Login();
			player.StageClear = 1;
			client.Request(ServerClient.SEQ.MISSION_LIST_NORMAL);
			client.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
			Run();
			MissionInfo mission = SCAPI_MissionList_Normal.Data.USER_MISSION_LIST.Single(x => x.status == MissionInfo.Status.Cleared);
			Assert.Equal(MissionInfo.Kind.StageCleared, mission.missionKind);
			Assert.Equal(GameServer.CatGem, (int)mission.rewardList[0].reward_category);
			Assert.True(SCAPI_MissionList_Normal.IsShowBadge());
			int presents = player.Presents.Count;

			client.Request(ServerClient.SEQ.MISSION_ACIRE_NORMAL, mission.missionId);
			client.Request(ServerClient.SEQ.MISSION_LIST_NORMAL);
			client.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
			Run();
			Assert.Equal(presents + 1, player.Presents.Count);
			Assert.Contains(SCAPI_MissionList_Normal.Data.RECEIVED_USER_MISSION_LIST, x => x.missionId == mission.missionId && x.status == MissionInfo.Status.Recieved);
			Assert.False(SCAPI_MissionList_Normal.IsShowBadge());

			client.Request(ServerClient.SEQ.MISSION_ACIRE_NORMAL, mission.missionId);
			Assert.True(Engine.RunUntil(() => client.IsError(), 600));
			Assert.Equal(presents + 1, player.Presents.Count);
		}

		/// <summary>PopupExchange's count after pressing plus until it stops, for an offer of the list.</summary>
		static string ExchangeCount(ExchangeItemInfo info)
		{
			// 品目アイコンのプレハブ (ボタン付き)
			GameObject icon = Engine.CreateSceneObject("SimpleItemForMenu");
			icon.SetActive(false);
			icon.AddComponent<SimpleItemForMenu>().m_button = icon.AddComponent<ButtonObject>();
			icon.SetActive(true);
			PopupExchange popup = Engine.CreateSceneObject("exchange_popup").AddComponent<PopupExchange>();
			typeof(PopupExchange).GetField("_simpleIconObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(popup, icon);
			popup.initData(info);
			for (int i = 0; i < 12; i++)
			{
				popup.onButtonPlus();
			}
			return popup.transform.Find("_lblCount").GetComponent<UILabel>().text;
		}

		[Fact]
		public void AnExchangeBeyondThePointsIsCappedByThePopupAndBoughtAtThatCount()
		{
			GameServer.Player player = Login();
			player.ExchangePoints = 250;
			client.Request(ServerClient.SEQ.EXCHANGE_ITEM_LIST);
			Run();
			ExchangeItemInfo gems = SaveData.Data.ExchangeItemList.Single(x => x.itemID == 3);
			ExchangeItemInfo diver = SaveData.Data.ExchangeItemList.Single(x => x.itemID == 1);

			// 250 ポイントで 50 ポイントの品は 5 個まで、残り 1 つの品は 1 個まで
			Assert.Equal("5個", ExchangeCount(gems));
			Assert.Equal("1個", ExchangeCount(diver));

			int presents = player.Presents.Count;
			client.Request(ServerClient.SEQ.EXCHANGE_ITEM_PURCHASE, string.Format("{0}/{1}/{2}", gems.itemID, 5, gems.sale));
			client.Request(ServerClient.SEQ.EXCHANGE_ITEM_LIST);
			Run();
			Assert.Equal(0, SaveData.Data.ExChangePoint);
			Assert.Equal(presents + 5, player.Presents.Count);
		}

		[Fact]
		public void AnOptionChangedOnTheOptionScreenIsKeptInTheSaveData()
		{
			Engine.CreateSceneObject("MenuSystem").AddComponent<MenuSystem>();
			GameObject screen = Engine.CreateSceneObject("option_root");
			MenuOption option = screen.AddComponent<MenuOption>();
			Engine.Step();
			bool hidden = SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);

			// ATB 表示スイッチのタップと BGM のスライダー
			option.OnButtonATB();
			screen.transform.Find("pos/music/volume_slider/Slider").GetComponent<UISlider>().value = 0.25f;
			Engine.Step();
			SaveData.Save();
			SaveData.Data = new SaveData.GameData();
			SaveData.Load();

			Assert.Equal(!hidden, SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB));
			int full = (int)(SingletonMonoBehaviour<SoundManager>.Instance.GetVolumeDefault(SaveData.VOLUME_ID.VOLUME_BGM) * 2.0f * 100.0f);
			Assert.Equal(full / 4, SaveData.GetVolume(SaveData.VOLUME_ID.VOLUME_BGM));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
