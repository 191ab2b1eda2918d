using System.Collections.Generic;
using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The diver menus' server calls against the game-server stand-in, with the rules the screens
	/// run on them: power-up estimate, evolve, party formation with the list's sort and filter,
	/// selling from the diver box.
	/// </summary>
	public class DiverMenuTests : ServerTest
	{
		readonly ServerClientDB db;
		readonly MenuDiverInventory inventory;
		readonly GameServer.Player player;

		public DiverMenuTests()
		{
			db = SingletonMonoBehaviour<ServerClientDB>.Instance;
			inventory = UnityEngine.Object.FindObjectOfType<MenuDiverInventory>();
			player = Login();
			client.Request(ServerClient.SEQ.PLAYER_INFO);
			Run();
		}

		/// <summary>Adds divers through the debug call and reloads the list; gives their list indexes.</summary>
		List<int> AddDivers(params int[] masterIds)
		{
			foreach (int id in masterIds)
			{
				client.Request(ServerClient.SEQ.DIVER_ADD, id);
			}
			client.Request(ServerClient.SEQ.DIVER_LIST);
			Run();
			return player.Divers.Skip(player.Divers.Count - masterIds.Length).Select(d => SaveData.DiverInventoryIDToIndex(d.Id)).ToList();
		}

		int PartyDiver(int slot)
		{
			return SaveData.GetPartySetsIndex(0, slot);
		}

		[Fact]
		public void APowerUpWithMaterialsRaisesTheBaseAsEstimatedAndUsesTheMaterials()
		{
			int baseIndex = PartyDiver(0);
			List<int> materials = AddDivers(1, 10);
			int baseInventory = SaveData.DiverIndexToInventoryID(baseIndex);
			List<int> materialInventory = materials.Select(SaveData.DiverIndexToInventoryID).ToList();

			// 確認画面の見積もり
			int exp = 0;
			int price = 0;
			foreach (int id in materialInventory)
			{
				db.EStimateExpRainforceInventoryId(baseInventory, id);
				exp += db.ExpResult.result;
				price += db.ExpResult.price;
			}
			db.EstimateExpRainforceBonusInventoryId(baseInventory, materialInventory);
			Assert.True(db.ExpResultSp.incID);
			db.PostDiver_ExpEstimate(baseIndex, (int)(exp * db.ExpResultSp.rate));
			int money = SaveData.Data.Money;

			client.Request(ServerClient.SEQ.DIVER_REINFORCE, baseInventory, materialInventory);
			client.Request(ServerClient.SEQ.DIVER_LIST);
			Run();

			SaveData.DiverInfo after = SaveData.GetDiverInfoDiverInventoryId(baseInventory);
			Assert.Equal(db.ExpResult.level, after.Level);
			Assert.True(after.Level > 1);
			Assert.Equal(db.ExpResult.infoEstimate.hp, after.hp);
			Assert.Equal(money - price, SaveData.Data.Money);
			Assert.All(materialInventory, id => Assert.Equal(0, SaveData.DiverInventoryIDToIndex(id)));
		}

		[Fact]
		public void AnEvolveReplacesTheDiverWithItsEvolvedForm()
		{
			int baseIndex = PartyDiver(0);
			int material = AddDivers(10)[0];
			int baseInventory = SaveData.DiverIndexToInventoryID(baseIndex);
			DiversData.DiverData before = MenuUtil.GetDiverData(baseIndex);
			Assert.True(MenuUtil.IsEvolve(baseIndex));

			client.Request(ServerClient.SEQ.DIVER_EVOLVE, baseInventory, new List<int> { SaveData.DiverIndexToInventoryID(material) });
			client.Request(ServerClient.SEQ.DIVER_LIST, 0);
			Run();

			SaveData.DiverInfo after = SaveData.GetDiverInfoDiverInventoryId(baseInventory);
			Assert.Equal(before.evolve_id, after.DiverID);
			Assert.Equal(before.evolve_id, player.Divers.Single(d => d.Id == baseInventory).MasterId);
			Assert.False(MenuUtil.IsEvolve(SaveData.DiverInventoryIDToIndex(baseInventory)));
		}

		[Fact]
		public void APartyChangeIsSentAndReadBackWithTheListSortedAndFiltered()
		{
			List<int> added = AddDivers(1, 3, 1);
			player.Divers.Last().Level = 5;
			client.Request(ServerClient.SEQ.DIVER_LIST);
			Run();

			// 編成のダイバー一覧: 赤 (属性ボタン 3) だけをレベルの高い順に
			inventory.SortCategory = SORT_CATEGORY.DIVER;
			inventory.ElementSortFilter = "3";
			inventory.SortType = SORT_TYPE.LEVEL;
			inventory.bSortOrder = false;
			List<int> list = new List<int>();
			MenuDiverSort.SortDivers((int)inventory.SortType, list);
			Assert.Equal(3, list.Count);
			Assert.All(list, i => Assert.Equal(1, MenuUtil.GetDiverData(i).attribution));
			Assert.Equal(added[2], list[0]);
			Assert.Equal(list.Select(i => SaveData.GetDiverInfoIndex(i).Level).OrderByDescending(x => x), list.Select(i => SaveData.GetDiverInfoIndex(i).Level));

			SaveData.SetPartySetsIndex(0, 3, list[0]);
			SaveData.RequestPartyAllUpdate();
			Run();
			Assert.Equal(SaveData.DiverIndexToInventoryID(list[0]), player.Parties[0][3]);

			SaveData.SetPartySetsIndex(0, 3, 0);
			client.Request(ServerClient.SEQ.PARTY_LIST);
			Run();
			Assert.Equal(list[0], PartyDiver(3));
		}

		[Fact]
		public void APartyDiverCannotBeSoldAndSellingAFreeOneAddsTheCoins()
		{
			int free = AddDivers(7)[0];
			GameObject go = new GameObject("diverlist");
			go.SetActive(false);
			MenuDiversViewRoot view = go.AddComponent<MenuDiversViewRoot>();
			Assert.True(view.isSetBlack(PartyDiver(0)));
			Assert.False(view.isSetBlack(free));

			int money = SaveData.Data.Money;
			int coins = db.GetPriceDiver(free);
			client.Request(ServerClient.SEQ.DIVER_SELL, new List<int> { SaveData.DiverIndexToInventoryID(free) }, new List<int>());
			Run();

			Assert.Equal(money + coins, SaveData.Data.Money);
			Assert.Equal(player.Coins, SaveData.Data.Money);
			Assert.Equal(db.GetDiverPoint(free), SaveData.Data.ExChangePoint);
		}
	}
}
