using System;
using System.Collections.Generic;
using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A battle as the game reaches it: the objects that scene MpLogo keeps alive, a player signed in
	/// to the game-server stand-in, the stage chosen and started (GAME_START), then scene MpStage
	/// built from the host's scene table (Scenes). Touches go through UnityEngine.Input at
	/// the screen positions of the gem cells.
	/// </summary>
	public sealed class BattleFixture : BattleBoard, IDisposable
	{
		public readonly GameServer Server = new GameServer();
		public readonly ServerClient Client;

		public BattleFixture()
		{
			Server.Start();
			WWW.HostMap["g18-api.backend.example"] = "127.0.0.1:" + Server.Port;
			WWW.HostMap["g18-zero.backend.example"] = "127.0.0.1:" + Server.Port;
			Engine.SceneLoader = scene => Scenes.Build(scene);

			// What scene MpLogo leaves alive for the rest of the game; the test signs in itself.
			Scenes.Build("MpLogo", "Logo");
			Client = SingletonMonoBehaviour<ServerClient>.Instance;
			SaveData.CreateSaveFile();
			Client.Init(true);
			Client.Request(ServerClient.SEQ.MAINTENANCE);
			Client.Request(ServerClient.SEQ.VERSION_CHECK);
			Client.Request(ServerClient.SEQ.CONFIG);
			WaitServer();
			RootController root = SingletonMonoBehaviour<RootController>.Instance;
			root.Load();
			root.mapData.LoadStageInfoReward();
			root.mapData.LoadArea();
			// The party of set 0: a red, a blue, a green and a white diver.
			int slot = 0;
			foreach (int diverId in new[] { 1, 3, 5, 7 })
			{
				SaveData.AddDiver(diverId);
				SaveData.SetPartySetsIndex(0, slot++, SaveData.Data.diverList.Count - 1);
			}
			SaveData.Data.bTutorialEnd = true;
			SaveData.Data.bFirstTutorialEnd = true;
			SaveData.Save();
		}

		/// <summary>
		/// Chooses stage stageNo with party 0, starts it on the server and plays into the first
		/// player turn.
		/// </summary>
		public void Start(int stageNo)
		{
			GlobalParamObject global = SingletonMonoBehaviour<GlobalParamObject>.Instance;
			global.stageNo = stageNo;
			global.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaStageInfoSets[stageNo];
			global.divers.Clear();
			for (int i = 0; i < 4; i++)
			{
				if (SaveData.GetPartySetsIndex(0, i) > 0)
				{
					global.divers.Add(SaveData.GetPartySetsIndex(0, i));
				}
			}
			SCAPI_GameStart.MakeScoreString(0, 0, 0, null);
			Client.Request(ServerClient.SEQ.GAME_START, stageNo, 0, 0, 0, 0, 0);
			WaitServer();
			Engine.LoadScene("MpStage");
			Engine.Step();
			WaitInput();
		}

		public void WaitServer()
		{
			Assert.True(Engine.RunUntil(() => !Client.IsBusy(), 900), "server: " + Client.ErrorCode);
			Assert.Empty(Engine.Exceptions);
		}

		public void Dispose()
		{
			Engine.SceneLoader = null;
			Server.Dispose();
		}
	}

	/// <summary>The battle's board, its enemies and divers, as a player touches them in scene MpStage.</summary>
	public class BattleBoard
	{
		public GameFieldObject Field
		{
			get { return SingletonMonoBehaviour<GameFieldObject>.Instance; }
		}

		public GameFieldGemManager Gems
		{
			get { return SingletonMonoBehaviour<GameFieldGemManager>.Instance; }
		}

		public EnemyManager Enemies
		{
			get { return Field.enemy_manager; }
		}

		public DiverManager Divers
		{
			get { return SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager; }
		}

		/// <summary>
		/// Runs frames until the field waits for the player's touch.
		/// </summary>
		public void WaitInput(int frames = 3000)
		{
			Assert.True(Engine.RunUntil(() => Field != null && Field.GameStatus == GameFieldObject.GAME_STATUS.INPUT, frames), "status " + (Field != null ? Field.GameStatus.ToString() : "no field") + " " + string.Join("\n", Engine.Exceptions.Take(2)));
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>
		/// Plays turns until the last wave falls: before each link every living enemy is left one
		/// life, so one hit of a diver's element fells it.
		/// </summary>
		public void PlayToWin()
		{
			for (int turn = 0; turn < 40 && Field.GameStatus != GameFieldObject.GAME_STATUS.END; turn++)
			{
				foreach (EnemyObject enemy in Enemies.enemy_list.Where(e => 0 < e.Hitpoint))
				{
					enemy.Hitpoint = 1;
				}
				(int x, int y)[] chain = Enumerable.Range(0, Divers.GetDiverNum()).Select(i => FindChain(Divers.Diver(i).Element)).FirstOrDefault(c => c != null);
				Link(chain ?? FindChain(ELEMENT.NONE));
				Assert.True(Engine.RunUntil(() => Field.GameStatus == GameFieldObject.GAME_STATUS.INPUT || Field.GameStatus == GameFieldObject.GAME_STATUS.END, 3000), "status " + Field.GameStatus + " " + string.Join("\n", Engine.Exceptions.Take(1)));
				Assert.Empty(Engine.Exceptions);
			}
			Assert.Equal(GameFieldObject.GAME_STATUS.END, Field.GameStatus);
		}

		/// <summary>
		/// Sends a click to the active object of that name, as the host's tap does.
		/// </summary>
		public static void Tap(string name)
		{
			Assert.True(Scenes.Tap(name), "no " + name);
			Engine.Step();
		}

		/// <summary>
		/// The screen position of the centre of cell (x, y), as GameFieldInputManager reads it.
		/// </summary>
		public static Vector2 Screen(int x, int y)
		{
			GameFieldParam p = SingletonMonoBehaviour<GameFieldParam>.Instance;
			return p.getBlockPos(x, y);
		}

		/// <summary>
		/// Slides the finger over the cells in order and lifts it.
		/// </summary>
		public void Link(params (int x, int y)[] cells)
		{
			Vector2 pos = Screen(cells[0].x, cells[0].y);
			Input.Press(pos.x, pos.y);
			Engine.Step();
			Engine.Step();
			// The finger slides from centre to centre, a frame at each quarter of the way.
			foreach ((int x, int y) cell in cells.Skip(1))
			{
				Vector2 from = pos;
				pos = Screen(cell.x, cell.y);
				for (int i = 1; i <= 4; i++)
				{
					Vector2 at = Vector2.Lerp(from, pos, i / 4f);
					Input.Move(at.x, at.y);
					Engine.Step();
				}
			}
			Input.Release();
			Engine.Step();
		}

		/// <summary>
		/// A chain of three neighbouring gems of one colour on the board, found by search; null
		/// when the board holds none of that colour (element NONE: any colour).
		/// </summary>
		public (int x, int y)[] FindChain(ELEMENT element, int length = 3)
		{
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 7; x++)
				{
					List<(int x, int y)> path = new List<(int x, int y)>();
					if (Extend(path, x, y, element == ELEMENT.NONE ? Gems.fieldBlocks[x, y].getElement() : element, length))
					{
						return path.ToArray();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The cells holding multi gems.
		/// </summary>
		public (int x, int y)[] Multi()
		{
			return Enumerable.Range(0, 8).SelectMany(y => Enumerable.Range(0, 7).Select(x => (x, y)))
				.Where(c => Gems.fieldBlocks[c.Item1, c.Item2].getElement() == ELEMENT.MULTI).ToArray();
		}

		bool Extend(List<(int x, int y)> path, int x, int y, ELEMENT element, int length)
		{
			if (x < 0 || x >= 7 || y < 0 || y >= 8 || path.Contains((x, y)))
			{
				return false;
			}
			BlockObject block = Gems.fieldBlocks[x, y];
			if (!block.IsNormal() || block.getElement() != element || !element.IsNormal() || element == ELEMENT.MULTI)
			{
				return false;
			}
			path.Add((x, y));
			if (path.Count == length)
			{
				return true;
			}
			for (int dy = -1; dy <= 1; dy++)
			{
				for (int dx = -1; dx <= 1; dx++)
				{
					if (Extend(path, x + dx, y + dy, element, length))
					{
						return true;
					}
				}
			}
			path.RemoveAt(path.Count - 1);
			return false;
		}
	}
}
