/*
 * Checks the master data tables that Load fills from the shipped XML files, and that every shipped
 * stage refers only to known enemies and attacks. It also covers the extra wave added by
 * UpdateEnemyWave and a new save built from the loaded map. A final test unpacks the patch zip
 * with UnZipThreadManager and shows that an encrypted copy in the download folder takes the place
 * of the Resources file. The constructor attaches every data component to one XmlLoader child, and
 * each test calls Load before reading the tables.
 */
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The master data components on RootController's XmlLoader child, loaded the way
	/// RootController.Load and Init load them.
	/// </summary>
	public class MasterDataTests : GameTest
	{
		readonly GameObject loader;

		public MasterDataTests()
		{
			loader = new GameObject("XmlLoader");
			loader.transform.SetParent(new GameObject("RootController").transform);
			loader.AddComponent<MapData>();
			loader.AddComponent<DiversData>();
			loader.AddComponent<EnemiesData>();
			loader.AddComponent<AttacksData>();
			loader.AddComponent<GameSystemData>();
			loader.AddComponent<GemStatusData>();
			loader.AddComponent<GoddessesData>();
		}

		/// <summary>
		/// Loads every table in one pass, with MapData's stage info, rewards and areas last; single
		/// stage files are loaded later by name through LoadFromName.
		/// </summary>
		void Load()
		{
			loader.GetComponent<DiversData>().Load();
			loader.GetComponent<EnemiesData>().Load();
			loader.GetComponent<AttacksData>().Load();
			loader.GetComponent<GameSystemData>().Load();
			loader.GetComponent<GemStatusData>().Load();
			loader.GetComponent<GoddessesData>().Load();
			loader.GetComponent<MapData>().LoadStageInfoReward();
			loader.GetComponent<MapData>().LoadArea();
		}

		[Fact]
		public void TheLoadFillsEachTableFromTheShippedFiles()
		{
			Load();
			MapData map = loader.GetComponent<MapData>();
			EnemiesData enemies = loader.GetComponent<EnemiesData>();
			AttacksData attacks = loader.GetComponent<AttacksData>();

			Assert.Equal(new[] { 1, 2 }, map.AreaSets.Keys.OrderBy(x => x));
			// The set field of stage info 2 names the stage file to load, and that file has two
			// waves whose second is a boss wave.
			map.LoadFromName(map.AreaStageInfoSets[2].set);
			Assert.Equal(2, map.WaveSets.Count);
			Assert.Equal("boss", map.WaveSets[1].type);
			Assert.Equal(EnemiesData.CATEGORY.BOSS, enemies.EnemySets[map.WaveSets[1].enemies[0].enemyID].Category);

			// Every shipped map: its enemies, their action tables and the attacks these name are all there.
			foreach (string file in Directory.GetFiles(Path.Combine(Engine.ResourcesPath, "xml"), "*stage_*.xml").Where(f => !f.EndsWith("_info.xml") && !f.EndsWith("_reward.xml")))
			{
				// The filter drops the _info and _reward files, so only stage maps are loaded
				// here, each by its file name without the extension.
				map.LoadFromName(Path.GetFileNameWithoutExtension(file));
				foreach (MapData.Enemy enemy in map.WaveSets.SelectMany(w => w.enemies))
				{
					Assert.True(enemies.EnemySets.ContainsKey(enemy.enemyID), file);
					// Only turns with a non-null action are checked, and actionName, when set, is
					// the attack key used in place of action.
					Assert.All(map.ActionTables[enemy.actionTableID].actionBlocks.SelectMany(b => b.turn).Where(t => t.action != null),
						t => Assert.True(attacks.Attacks.ContainsKey(t.actionName ?? t.action), file));
				}
			}

			DiversData.DiverData diver = loader.GetComponent<DiversData>().DiverSets[9];
			Assert.Equal(9, diver.skill_id);
			Assert.Equal(9, diver.skill_id_auto);
			Assert.Equal(new[] { 1, 5 }, diver.overdiveSkill.Select(s => s.skill_id));
			Assert.Equal(9, diver.image_id);
			Assert.Equal(18, loader.GetComponent<GameSystemData>().Goddess18Num);
			Assert.True(loader.GetComponent<GoddessesData>().GoddessDataSets.ContainsKey(99));
		}

		[Fact]
		public void AnExtraWaveComesOnlyWithAPriorityDrop()
		{
			Load();
			MapData map = loader.GetComponent<MapData>();
			map.LoadFromName("stage_001");
			Assert.Equal(2, map.WaveSets.Count);

			// Passing true appends an extra wave that repeats the number of wave 1, so the count
			// goes from 2 to 3.
			map.UpdateEnemyWave(true);
			Assert.Equal(3, map.WaveSets.Count);
			Assert.True(map.WaveSets[2].extra);
			Assert.Equal(map.WaveSets[1].no, map.WaveSets[2].no);
		}

		[Fact]
		public void ANewSaveHasTheAreasAndStagesOfTheMapWithTheFirstOpen()
		{
			Load();
			// Called after Load so the save is built from the loaded map: 6 stages, area 2 holding
			// 4, 5 and 6, and only stage 1 open.
			SaveData.CreateSaveFile();

			Assert.Equal(6, SaveData.GetStageMax());
			Assert.Equal(new[] { 4, 5, 6 }, SaveData.Area(2).Stage.Select(s => s.StageNo));
			Assert.True(SaveData.IsOpenStage(1));
			Assert.False(SaveData.IsOpenStage(2));
		}

		[Fact]
		public void ThePatchZipUnpacksIntoTheDownloadFolderAndItsTablesAreReadFirst()
		{
			byte[] zip = File.ReadAllBytes(Path.Combine(Scenes.Repo, "tools", "PatchBuilder", "bin", "patch", "patch_001.zip"));
			string dldata = ApplicationPath.PersistentPathPreferInternal("/dldata");
			bool? error = null;
			UnZipThreadManager unzip = new GameObject("AssetFileManager").AddComponent<UnZipThreadManager>();
			// The unzip runs off the main thread and reports through the callback, so error stays
			// null until it finishes. The loop steps the engine and sleeps 10 ms, up to 500 times.
			// If the unzip never reports, error.Value throws.
			unzip.Initialize(zip, dldata, e => error = e);
			for (int i = 0; i < 500 && error == null; i++)
			{
				Engine.Step();
				Thread.Sleep(10);
			}
			Assert.False(error.Value);

			// The downloaded copy wins over the one in Resources.
			string text = File.ReadAllText(Path.Combine(Engine.ResourcesPath, "xml", "enemy_data.xml")).Replace("<enemyLife>400<", "<enemyLife>401<");
			// The copy is encrypted with DCrypt and named xml_enemy_data.dat in the download
			// folder; Load reads it in place of Resources, so enemy 1 reads 401.
			File.WriteAllText(Path.Combine(dldata, "xml_enemy_data.dat"), DCrypt.Encrypt(text));
			Load();
			Assert.Equal(401, loader.GetComponent<EnemiesData>().EnemySets[1].enemyLife);
			Assert.Equal(10, loader.GetComponent<DiversData>().DiverSets.Count);
		}
	}
}
