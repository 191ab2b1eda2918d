/*
 * Runs the stage's turn gimmicks: the moving floor, cannons and black holes. Turn flags mark which
 * gimmicks are still due, and each RunX is called every frame until its shared 0.5-second timer
 * ends. At that point the callback fires and the gimmick acts on the gem grid. Cannon and
 * black-hole state is copied into and out of the resume data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stage gimmicks of the stage's map that act once per player turn, before input: the moving floor
/// (the gems on its cells slide one floor cell to the right), cannons and black holes.
/// </summary>
public class GameFieldStageGimmickManager : GameFieldManager<GameFieldStageGimmickManager>
{
	/// <summary>
	/// One timer is shared by all three gimmicks, so only one can be running at a time and the
	/// caller must run them one after another.
	/// </summary>
	const float c_runTime = 0.5f;	//!< 演出の秒数

	[SerializeField] private GameObject moveFieldRoot;	//!< 動く床の表示

	public bool isTurnOnceMoveField { get; private set; }
	public bool isTurnOnceCannon { get; private set; }
	public bool isTurnOnceBlackHole { get; private set; }

	Cannons cannons = new Cannons();
	BlackHole blackHole = new BlackHole();
	float runTime = -1f;

	/// <summary>
	/// ステージ開始時. マップの大砲とブラックホールを置く (中断からの復帰は OnRestoreData で置き直す).
	/// </summary>
	public void Initialize()
	{
		isTurnOnceMoveField = false;
		isTurnOnceCannon = false;
		isTurnOnceBlackHole = false;
		MapData map = SingletonMonoBehaviour<RootController>.Instance.mapData;
		// Each map entry is wrapped in a new Cannon or BlackHoleInfo, so firing does not change
		// the map's lists.
		cannons.list = map.CannonList.ConvertAll(cannon => new Cannons.Cannon(cannon));
		blackHole.list = map.BlackHoleList.ConvertAll(info => new BlackHole.BlackHoleInfo(info));
		runTime = -1f;
	}

	public void WaveStart()
	{
		TurnOnceReset();
	}

	/// <summary>
	/// プレイヤーが繋げたので, 次の入力前に仕掛けを１回ずつ動かす.
	/// </summary>
	public void TurnOnceReset()
	{
		isTurnOnceMoveField = true;
		// The moving floor is always flagged; SlideRows does nothing on a map with no floor cells.
		// Cannons and black holes are flagged only when the stage has any.
		isTurnOnceCannon = cannons.list.Count > 0;
		isTurnOnceBlackHole = blackHole.list.Count > 0;
	}

	public void VisibleMoveField()
	{
		moveFieldRoot.SetActive(0 < SingletonMonoBehaviour<GameSystem>.Instance.mapData.MoveFloorList.Count);
	}

	public void DrawUpdateMoveField()
	{
		// runTime is at 0 or more only while a Run is in progress, so "move" is triggered every
		// frame during any gimmick's animation.
		if (runTime >= 0f)
		{
			MenuUtil.SetTrigger(moveFieldRoot, null, "move");
		}
	}

	/// <summary>
	/// 動く床. 毎フレーム呼ばれ, 演出が終わったら１度だけ callback を呼ぶ.
	/// </summary>
	public void RunMoveField(System.Action callback)
	{
		// Run returns true once per run. The callback has already been called inside Run before
		// the flag is cleared and the rows slide.
		if (Run(callback))
		{
			isTurnOnceMoveField = false;
			SlideRows();
		}
	}

	/// <summary>
	/// 大砲. 撃つ番の大砲が列の宝石を壊す.
	/// </summary>
	public void RunCannon(System.Action callback)
	{
		if (Run(callback))
		{
			isTurnOnceCannon = false;
			GameFieldGemManager gem = SingletonMonoBehaviour<GameFieldGemManager>.Instance;
			foreach (int x in cannons.Fire())
			{
				// Each column returned by Fire is cleared from the lowest valid row up to row 7.
				for (int y = SingletonMonoBehaviour<GameFieldObject>.Instance.GetValidBottomIndex(); y < 8; y++)
				{
					BreakBlock(gem, x, y);
				}
			}
		}
	}

	/// <summary>
	/// ブラックホール. 吸い込む番のものが周りの宝石を吸い込む.
	/// </summary>
	public void RunBlackHole(System.Action callback)
	{
		if (Run(callback))
		{
			isTurnOnceBlackHole = false;
			GameFieldGemManager gem = SingletonMonoBehaviour<GameFieldGemManager>.Instance;
			foreach (BlackHole.BlackHoleInfo info in blackHole.Swallow())
			{
				// The 3×3 block around the hole is hit, and IsRange drops cells off the board, so
				// a hole at (0,0) reaches only 4 cells.
				for (int y = info.y - 1; y <= info.y + 1; y++)
				{
					for (int x = info.x - 1; x <= info.x + 1; x++)
					{
						if (SingletonMonoBehaviour<GameFieldObject>.Instance.IsRange(x, y))
						{
							BreakBlock(gem, x, y);
						}
					}
				}
			}
		}
	}

	public override void OnWriteData(PlayData data)
	{
		// New objects are stored, so later firing or swallowing does not change the saved resume
		// data.
		data.RESUME_INFO.SG_CANNON_INFO = new List<Cannons.Cannon>();
		foreach (Cannons.Cannon cannon in cannons.list)
		{
			data.RESUME_INFO.SG_CANNON_INFO.Add(new Cannons.Cannon(cannon));
		}
		data.RESUME_INFO.SG_BLACKHOLE_INFO = new List<BlackHole.BlackHoleInfo>();
		foreach (BlackHole.BlackHoleInfo info in blackHole.list)
		{
			data.RESUME_INFO.SG_BLACKHOLE_INFO.Add(new BlackHole.BlackHoleInfo(info));
		}
	}

	public override void OnRestoreData(PlayData data)
	{
		// A null list keeps what Initialize set from the map.
		if (data.RESUME_INFO.SG_CANNON_INFO != null)
		{
			cannons.list = data.RESUME_INFO.SG_CANNON_INFO;
		}
		if (data.RESUME_INFO.SG_BLACKHOLE_INFO != null)
		{
			blackHole.list = data.RESUME_INFO.SG_BLACKHOLE_INFO;
		}
	}

	/// <summary>
	/// 演出の時間を進める. 終わったフレームに callback を呼んで true を返す.
	/// </summary>
	bool Run(System.Action callback)
	{
		// The first call of a run starts the timer; later calls add frame time until 0.5 seconds
		// pass, about 30 frames at 60 fps.
		if (runTime < 0f)
		{
			runTime = 0f;
		}
		runTime += Time.deltaTime;
		if (runTime < c_runTime)
		{
			return false;
		}
		runTime = -1f;
		callback();
		return true;
	}

	/// <summary>
	/// 動く床 (MoveFloorList のマス) の普通の宝石を, 行ごとに次の床のマスへ右へずらす. 右端の床の宝石は左端の床へ回る.
	/// 普通の宝石でないマスは動かない.
	/// </summary>
	void SlideRows()
	{
		GameFieldGemManager gem = SingletonMonoBehaviour<GameFieldGemManager>.Instance;
		List<MapData.Position> floor = SingletonMonoBehaviour<RootController>.Instance.mapData.MoveFloorList;
		for (int y = SingletonMonoBehaviour<GameFieldObject>.Instance.GetValidBottomIndex(); y < 8; y++)
		{
			List<BlockObject> row = new List<BlockObject>();
			for (int x = 0; x < GameFieldParam.PUZZLE_GRID_MAX_X; x++)
			{
				BlockObject block = gem.fieldBlocks[x, y];
				// Only cells on a floor square that hold a normal, non-multi gem take part; other
				// cells on the row keep their gems.
				if (floor.Exists(pos => pos.x == x && pos.y == y) && block.IsNormal() && !block.Equal(ELEMENT.MULTI))
				{
					row.Add(block);
				}
			}
			// With fewer than two such gems there is nothing to rotate.
			if (row.Count < 2)
			{
				continue;
			}
			// Colours move one place right and the last wraps to the first, so R, G, B becomes B,
			// R, G.
			ELEMENT last = row[row.Count - 1].getElement();
			for (int i = row.Count - 1; i > 0; i--)
			{
				row[i].setElement(row[i - 1].getElement());
			}
			row[0].setElement(last);
		}
	}

	void BreakBlock(GameFieldGemManager gem, int x, int y)
	{
		// Only normal gems are broken and released; other blocks in the path are left alone.
		if (gem.fieldBlocks[x, y].IsNormal())
		{
			gem.BreakGem(x, y, true);
			gem.ReleaseBlockObject(x, y);
		}
	}
}
