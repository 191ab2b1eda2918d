/*
 * Round-trips the save through Save and Load, and checks that party slots still name the same
 * divers after one is deleted. Each test begins with CreateSaveFile on its own data folder.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SaveDataTests : GameTest
	{
		[Fact]
		public void SavedDataComesBackThroughLoad()
		{
			SaveData.CreateSaveFile();
			SaveData.AddDiver(new SaveData.DiverInfo { DiverID = 12, InventoryDID = 345, Level = 7, CreatedAt = 1700000000123L, bLock = true });
			// A party slot holds an index into the diver list, so inventory ID 345 is turned into
			// its index first.
			SaveData.SetPartySetsIndex(0, 1, SaveData.DiverInventoryIDToIndex(345));
			SaveData.AddItem(1001, 3);
			SaveData.SetFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);
			SaveData.Data.ap_recovery_at = 1700000000456L;
			SaveData.Data.UserName = "Mio";
			SaveData.Data.patchFileList.Add("patch_001");
			SaveData.Save();

			// Replacing Data before Load makes every assertion below read values that came back
			// from the file, not from memory.
			SaveData.Data = new SaveData.GameData();
			SaveData.Load();

			SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(0, 1));
			Assert.Equal(12, diver.DiverID);
			Assert.Equal(7, diver.Level);
			Assert.Equal(1700000000123L, diver.CreatedAt);
			Assert.True(diver.bLock);
			Assert.Equal(3, SaveData.FindItem(1001).ItemNum);
			Assert.True(SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB));
			Assert.False(SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC));
			Assert.Equal(1700000000456L, SaveData.Data.ap_recovery_at);
			Assert.Equal("Mio", SaveData.Data.UserName);
			Assert.Equal(new[] { "patch_001" }, SaveData.Data.patchFileList);
		}

		[Fact]
		public void DeletingADiverKeepsThePartyPointingAtTheSameDivers()
		{
			SaveData.CreateSaveFile();
			SaveData.AddDiver(new SaveData.DiverInfo { DiverID = 1, InventoryDID = 10 });
			SaveData.AddDiver(new SaveData.DiverInfo { DiverID = 2, InventoryDID = 20 });
			SaveData.AddDiver(new SaveData.DiverInfo { DiverID = 3, InventoryDID = 30 });
			SaveData.SetPartySetsIndex(0, 0, 1);
			SaveData.SetPartySetsIndex(0, 1, 3);

			// Slot (0,0) held index 1 and reads 0 once that diver is gone. Slot (0,1) held index
			// 3, whose diver moves down the list; the slot must follow it so it still resolves to
			// inventory ID 30.
			SaveData.DeleteDiverIndex(1);

			Assert.Equal(0, SaveData.GetPartySetsIndex(0, 0));
			Assert.Equal(30, SaveData.DiverIndexToInventoryID(SaveData.GetPartySetsIndex(0, 1)));
		}
	}
}
