using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Owns the 7x9 gem grid (columns x 0..6, rows y 0..8). Row 8 is the hidden spawn row above the
/// visible board, so matching, selection and drawing only look at rows 0..7.
/// </summary>
public class GameFieldGemManager : GameFieldManager<GameFieldGemManager>
{
	public BlockObject[,] fieldBlocks;
	public GameObject[] pfBlocks = new GameObject[10];
	public List<BlockObject.BLOCK_STATUS> bottomBlockStatus = new List<BlockObject.BLOCK_STATUS>();
	public List<ELEMENT> Gems = new List<ELEMENT>();
	[HideInInspector]
	public int blockUID;
	public bool fieldBlackMask;
	public Dictionary<int, int> forceGem = new Dictionary<int, int>();
	private bool enableGemBreakSE = true;
	private List<gem_2d_eff> gems_2de = new List<gem_2d_eff>();
	private float calc_aspect_gem;
	private float ancLB_x;
	private float ancLB_y;
	private float ancRT_x;
	private float ancRT_y;
	private float BlockFallGravity = 0.05f;
	private float BlockFallVelMax = 0.2f;
	private int BlockFallFlag;
	private int BlockSelectRot = 8;
	private float BlockBoundGravity = -0.5f;
	private float BlockBoundE = 0.3f;
	private float BlockBoundAdj = 0.2f;
	private int colorDropUpSurplusTurn;
	private int colorDropUpSurplusMaxTurn;
	private GameSystemData.GemElementRate colorDropUpRateData;
	private List<ELEMENT> colorDropUpResultElementList;
	private List<ELEMENT> colorDropUpTargetElementList;
	private float[] gemAppearRate = new float[7];
	private bool b_traverse_contain_multi = true;

	public int ColorDropUpSurplusTurn
	{
		get { return colorDropUpSurplusTurn; }
		set { colorDropUpSurplusTurn = value; }
	}

	public int ColorDropUpSurplusMaxTurn
	{
		get { return colorDropUpSurplusMaxTurn; }
		set { colorDropUpSurplusMaxTurn = value; }
	}

	public GameSystemData.GemElementRate ColorDropUpRateData
	{
		get { return colorDropUpRateData; }
		set { colorDropUpRateData = value; }
	}

	public float[] GemAppearRates
	{
		get { return gemAppearRate; }
		set { gemAppearRate = value; }
	}

	public List<ELEMENT> ColorDropUpResultElementList
	{
		get { return colorDropUpResultElementList; }
		set { colorDropUpResultElementList = value; }
	}

	public List<ELEMENT> ColorDropUpTargetElementList
	{
		get { return colorDropUpTargetElementList; }
		set { colorDropUpTargetElementList = value; }
	}

	public List<int> deleteGemCount { get; set; }

	public void Initialize()
	{
		// The grid is indexed [x, y] with y = 0 at the bottom. Gems fall toward lower y.
		fieldBlocks = new BlockObject[7, 9];
		for (int i = 0; i < 7; i++)
		{
			bottomBlockStatus.Add(BlockObject.BLOCK_STATUS.ZERO);
		}
		for (int j = 0; j < 7; j++)
		{
			for (int k = 0; k < 9; k++)
			{
				fieldBlocks[j, k] = new BlockObject();
				fieldBlocks[j, k].Init(new Vector2(j, k));
			}
		}
		deleteGemCount = new List<int>();
	}

	public void gemLoad()
	{
		GameObject gameObject;
		if (SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC))
		{
			gameObject = Object.Instantiate(Resources.Load("Gem2DEs") as GameObject);
			SingletonMonoBehaviour<GameSystem>.Instance.field.bgBloom.maskColor.a = 0f;
		}
		else
		{
			gameObject = Object.Instantiate(Resources.Load("Gem2DE") as GameObject);
		}
		gems_2de.Add(gameObject.transform.Find("white").GetComponent<gem_2d_eff>());
		gems_2de.Add(gameObject.transform.Find("red").GetComponent<gem_2d_eff>());
		gems_2de.Add(gameObject.transform.Find("blue").GetComponent<gem_2d_eff>());
		gems_2de.Add(gameObject.transform.Find("green").GetComponent<gem_2d_eff>());
		gems_2de.Add(gameObject.transform.Find("purple").GetComponent<gem_2d_eff>());
		gems_2de.Add(gameObject.transform.Find("life").GetComponent<gem_2d_eff>());
		gems_2de.Add(gameObject.transform.Find("multi").GetComponent<gem_2d_eff>());
		if (SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC))
		{
			pfBlocks[6] = Resources.Load("INGame/fx_gem_rainbow_eco") as GameObject;
			pfBlocks[7] = Resources.Load("INGame/fx_gem_rainbow_eco") as GameObject;

		}
		else
		{
			pfBlocks[6] = Resources.Load("INGame/fx_gem_rainbow") as GameObject;
			pfBlocks[7] = Resources.Load("INGame/fx_gem_rainbow_2") as GameObject;

		}
		SetGems(null);
	}

	public void CreateField()
	{
		short[,] fieldData = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.fieldData;
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				fieldBlocks[i, j].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NONE);
				fieldBlocks[i, j].setElement(ELEMENT.NONE);
			}
		}
		for (int k = 0; k < 7; k++)
		{
			for (int l = 0; l < 9; l++)
			{
				// The map data is stored [row, column] with row 0 at the top, so it is flipped on
				// read. For example, map row 0 becomes grid y = 8.
				if (fieldData[8 - l, k] == 1)
				{
					fieldBlocks[k, l].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
				}
			}
		}
		int count = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets.Count;
		for (int m = 0; m < count; m++)
		{
			int x = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[m].x;
			int y = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[m].y;
			int element = get_element();
			fieldBlocks[x, y].SetOffset(new Vector2(0f, 0f));
			fieldBlocks[x, y].setDir(0);
			fieldBlocks[x, y].vel = 0f;
			fieldBlocks[x, y].mov = 0f;
			fieldBlocks[x, y].setElement((ELEMENT)element);
			fieldBlocks[x, y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE);
			CreateBlockObject(x, y, element, new Vector2(0f, 0f));
		}
	}

	public BlockObject CreateBlockObject(int GridX, int GridY, int element, Vector2 distance, bool MultiGem2 = false)
	{
		int num = GridX;
		int num2 = GridY;
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		BlockObject blockObject = fieldBlocks[num, num2];
		blockObject.ReleaseBindObject();
		// A forceGem entry keyed by the next uid overrides the requested colour. Every path still
		// uses and advances blockUID, so uids stay unique and in step with the saved counter.
		if (forceGem.Count > 0)
		{
			if (forceGem.ContainsKey(blockUID))
			{
				// Only the stored element changes here. The effect prefab and the multi check
				// below still use the original element argument.
				blockObject.element = (ELEMENT)forceGem[blockUID];
			}
			else
			{
				blockObject.element = (ELEMENT)element;
			}
			blockObject.uid = blockUID++;
		}
		else
		{
			blockObject.uid = blockUID++;
			blockObject.element = (ELEMENT)element;
		}
		Vector2 vector = new Vector2(instance.offset_x + num * instance.bwidth + distance.x, instance.offset_y + num2 * instance.bheight + distance.y);
		blockObject.position2D = vector + new Vector2(0.5f * instance.bwidth, 0.5f * instance.bheight);
		blockObject.position3D = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(new Vector3(blockObject.position2D.x, blockObject.position2D.y, 0f));
		GameObject gameObject = null;
		// A multi gem (element 6) with MultiGem2 uses the second rainbow prefab plus an extra
		// effect. Every other case uses the per-element prefab, if one is loaded.
		if (element == 6 && MultiGem2)
		{
			gameObject = pfBlocks[7];
		}
		if (gameObject != null)
		{
			blockObject.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, gameObject);
			blockObject.gem_effect.transform.localPosition = instance.getLocalPosition(num, num2);
			GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, field.EffectManager.PfEffect[8]);
			obj.transform.localPosition = instance.getLocalPosition(num, num2);
		}
		else
		{
			if (pfBlocks[element] != null)
			{
				blockObject.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfBlocks[element]);
				blockObject.gem_effect.transform.localPosition = instance.getLocalPosition(num, num2);
			}
		}
		CheckCreateEffectMulti(num, num2, blockObject, (ELEMENT)element);
		return blockObject;
	}

	public override void OnRestoreData(PlayData data)
	{
		PlayData._PUZZLE_INFO pUZZLE_INFO = data.RESUME_INFO.PUZZLE_INFO;
		if (pUZZLE_INFO == null)
		{
			return;
		}
		if (pUZZLE_INFO.colorDropUpRateData != null)
		{
			colorDropUpSurplusTurn = pUZZLE_INFO.colorDropUpSurplusTurn;
			colorDropUpSurplusMaxTurn = pUZZLE_INFO.colorDropUpSurplusMaxTurn;
			ColorDropUpResultElementList = pUZZLE_INFO.colorDropUpResultElementList;
			ColorDropUpTargetElementList = pUZZLE_INFO.colorDropUpTargetElementList;
			colorDropUpRateData = new GameSystemData.GemElementRate();
			for (int i = 0; i < pUZZLE_INFO.colorDropUpRateData.Count; i++)
			{
				// This assumes the saved list is no longer than GemElementRate.rate. A longer
				// saved list would go out of range.
				colorDropUpRateData.rate[i] = (float)pUZZLE_INFO.colorDropUpRateData[i];
			}
		}
		// blockUID is restored so new gems continue the saved uid sequence and forceGem keys keep
		// matching.
		blockUID = data.RESUME_INFO.blockUID;
	}

	public override void OnWriteData(PlayData data)
	{
		PlayData._PUZZLE_INFO pUZZLE_INFO = data.RESUME_INFO.PUZZLE_INFO;
		// Boost data is written only while a rate table exists. The uid counter is always written.
		if (ColorDropUpRateData != null)
		{
			pUZZLE_INFO.colorDropUpSurplusTurn = colorDropUpSurplusTurn;
			pUZZLE_INFO.colorDropUpSurplusMaxTurn = colorDropUpSurplusMaxTurn;
			pUZZLE_INFO.colorDropUpResultElementList = ColorDropUpResultElementList;
			pUZZLE_INFO.colorDropUpTargetElementList = ColorDropUpTargetElementList;
			pUZZLE_INFO.colorDropUpRateData = new List<double>();
			foreach (float num in ColorDropUpRateData.rate)
			{
				pUZZLE_INFO.colorDropUpRateData.Add(num);
			}
		}
		data.RESUME_INFO.blockUID = blockUID;
	}

	public void SetGems(List<ELEMENT> gems)
	{
		if (gems == null)
		{
			Gems = SingletonMonoBehaviour<RootController>.Instance.mapData.Gems;
		}
		else
		{
			Gems = gems;
		}
		// This recolours any normal gem already waiting in the spawn row so it follows the new
		// colour list.
		for (int i = 0; i < 7; i++)
		{
			BlockObject blockObject = fieldBlocks[i, 8];
			if (blockObject.IsBlock() && blockObject.IsNormal())
			{
				blockObject.setElement((ELEMENT)get_element());
			}
		}
	}

	public void CheckCreateEffectMulti(int GridX, int GridY, BlockObject block, ELEMENT element)
	{
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		if (element == ELEMENT.MULTI)
		{
			// The rainbow-drop effect plays only when the gem is in the visible rows. A multi gem
			// in spawn row 8 keeps its effect hidden.
			bool flag = GridY < 8;
			if (flag)
			{
				Vector3 gridScreenToWorldPoint = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(GridX, GridY);
				SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.RAINBOW_DROP, gridScreenToWorldPoint, ELEMENT.WHITE);
			}
			block.specialPow = SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboDefaultPow;
			block.ActiveEffect(flag);
		}
	}

	/// <summary>
	/// Picks a colour by weighted random over the active list. During a colour boost (surplus turns
	/// &gt; 0), the boost list and rates are used instead of the defaults. For example, with
	/// weights red 0.5, blue 0.3, green 0.2 and a roll of 0.6 times the 1.0 total, the pick is
	/// blue, because 0.5 &lt;= 0.6 &lt; 0.8.
	/// </summary>
	public int get_element()
	{
		if (Gems == null)
		{
			Gems = SingletonMonoBehaviour<RootController>.Instance.mapData.Gems;
		}
		List<ELEMENT> list = Gems;
		float[] array = GemAppearRates;
		if (colorDropUpSurplusTurn > 0 && ColorDropUpRateData != null)
		{
			list = ColorDropUpResultElementList;
			array = ColorDropUpRateData.rate;
		}
		int count = list.Count;
		// With an empty list, this falls back to a uniform pick among elements 0..4.
		if (count <= 0)
		{
			return Random.Range(0, 5);
		}
		float num = 0f;
		for (int i = 0; i < count; i++)
		{
			num += array[(int)list[i]];
		}
		float num2 = Random.value * num;
		num = 0f;
		for (int j = 0; j < count; j++)
		{
			num += array[(int)list[j]];
			if (num2 < num)
			{
				return (int)list[j];
			}
		}
		// This fallback covers a float rounding case where the roll is not below the final running
		// total.
		return (int)list[count - 1];
	}

	public void UpdateBlockPosition(int x, int y)
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		BlockObject blockObject = fieldBlocks[x, y];
		Vector2 vector = new Vector2(instance.offset_x + x * instance.bwidth, instance.offset_y + y * instance.bheight);
		blockObject.position2D = vector + new Vector2(0.5f * instance.bwidth, 0.5f * instance.bheight);
		blockObject.position3D = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(new Vector3(blockObject.position2D.x, blockObject.position2D.y, 0f));
	}

	public void UpdateBlockObject(int x, int y, int element, bool combo = false)
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		BlockObject blockObject = fieldBlocks[x, y];
		blockObject.ReleaseBindObject();
		blockObject.element = (ELEMENT)element;
		if (pfBlocks[element] != null)
		{
			if (combo == false)
			{
				blockObject.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfBlocks[element]);
			}
			else
			{
				// In combo mode, the prefab in the next slot is used. This relies on
				// pfBlocks[element + 1] being the combo variant for this element.
				blockObject.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfBlocks[element+1]);
			}
			blockObject.gem_effect.transform.localPosition = instance.getLocalPosition(x, y);
		}
		CheckCreateEffectMulti(x, y, blockObject, (ELEMENT)element);
	}

	private void UpdateBlockList()
	{
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				fieldBlocks[i, j].Clear(BlockObject.BLOCK_STATUS.BLOCK_SELECTED);
			}
		}
		foreach (BlockObject item in SingletonMonoBehaviour<GameSystem>.Instance.field.selList)
		{
			item.Set(BlockObject.BLOCK_STATUS.BLOCK_SELECTED);
		}
	}

	public void ReleaseBlockObject(int x, int y)
	{
		BlockObject blockObject = fieldBlocks[x, y];
		blockObject.ReleaseBindObject();
		blockObject.setDir(0);
		blockObject.vel = 0f;
		blockObject.mov = 0f;
		blockObject.setElement(ELEMENT.NONE);
		blockObject.SetOffset(new Vector2(0f, 0f));
		if (fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK) == false)
		{
			fieldBlocks[x, y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NONE);
		}
		blockObject.setMoveTo(null);
		blockObject.ReleaseBindObject();
	}

	public void SetPositionBlockObject(int x, int y, Vector2 distance, bool bSetField = false)
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		Vector2 vector = new Vector2(instance.offset_x + x * instance.bwidth + distance.x, instance.offset_y + y * instance.bheight + distance.y);
		BlockObject blockObject = fieldBlocks[x, y];
		blockObject.position2D = vector + new Vector2(0.5f * instance.bwidth, 0.5f * instance.bheight);
		blockObject.position3D = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(new Vector3(blockObject.position2D.x, blockObject.position2D.y, 0f));
		if (bSetField)
		{
			blockObject.SetOffset(distance);
		}
		Vector2 vector2 = instance.getLocalPosition(x, y) + distance / 2f;
		blockObject.MoveEffect(vector2);
		bool active = y < 8;
		blockObject.ActiveEffect(active);
	}

	private void MoveBlock(int dst_x, int dst_y, int src_x, int src_y)
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		int num = src_x - dst_x;
		fieldBlocks[dst_x, dst_y].MoveBindObject(fieldBlocks[src_x, src_y]);
		Vector2 offset = fieldBlocks[src_x, src_y].GetOffset();
		offset.x += (float)num * instance.bwidth;
		// The offset is the destination's distance from the source, one row up and num columns to
		// the side. UpdateMovingBlock shrinks it to zero to animate the fall.
		offset.y += instance.bheight;
		fieldBlocks[dst_x, dst_y].SetOffset(offset);
		// Only the item flag carries over to the destination. All other status bits are reset to
		// MOVE.
		BlockObject.BLOCK_STATUS bLOCK_STATUS = fieldBlocks[src_x, src_y].getStatus() & BlockObject.BLOCK_STATUS.BLOCK_ITEM;
		fieldBlocks[dst_x, dst_y].setElement(fieldBlocks[src_x, src_y].getElement());
		fieldBlocks[dst_x, dst_y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_MOVE | bLOCK_STATUS);
		fieldBlocks[dst_x, dst_y].setDir(num);
		fieldBlocks[dst_x, dst_y].vel = fieldBlocks[src_x, src_y].vel;
		fieldBlocks[dst_x, dst_y].setReserved(null);
		fieldBlocks[dst_x, dst_y].uid = fieldBlocks[src_x, src_y].uid;
		fieldBlocks[dst_x, dst_y].specialPow = fieldBlocks[src_x, src_y].specialPow;
		fieldBlocks[dst_x, dst_y].select_count = 0;
		// The source may already be reserved by a gem moving into it in this same pass. That
		// reservation is kept across InitParam so the chain of moves still resolves.
		BlockObject reserved = fieldBlocks[src_x, src_y].getReserved();
		fieldBlocks[src_x, src_y].InitParam();
		fieldBlocks[src_x, src_y].setReserved(reserved);
		BlockObject blockObject = fieldBlocks[dst_x, dst_y];
		Vector2 vector = new Vector2(instance.offset_x + dst_x * instance.bwidth + blockObject.offset.x, instance.offset_y + dst_y * instance.bheight + blockObject.offset.y);
		blockObject.position2D = vector + new Vector2(0.5f * instance.bwidth, 0.5f * instance.bheight);
		blockObject.position3D = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(new Vector3(blockObject.position2D.x, blockObject.position2D.y, 0f));
	}

	private bool isMvBlock_Ready(int x, int y)
	{
		if (fieldBlocks[x, y].Equal(BlockObject.BLOCK_STATUS.BLOCK_IDLE) || fieldBlocks[x, y].Equal(BlockObject.BLOCK_STATUS.BLOCK_IDLE | BlockObject.BLOCK_STATUS.BLOCK_ITEM))
		{
			if (fieldBlocks[x, y].getMoveTo() == null)
			{
				return true;
			}
		}
		return false;
	}

	private bool isMvBlock_Move(int x, int y)
	{
		if (fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_MOVE))
		{
			return true;
		}
		return false;
	}

	private bool isMvBlock_Lock(int x, int y)
	{
		if (fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK) || fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK))
		{
			return true;
		}
		return false;
	}

	private bool isMvBlock_Space(int x, int y)
	{
		// A cell counts as free if it is empty, or if its gem is already leaving and nobody has
		// claimed the cell yet.
		if (fieldBlocks[x, y].Equal(BlockObject.BLOCK_STATUS.BLOCK_NONE) && fieldBlocks[x, y].getReserved() == null)
		{
			return true;
		}
		if (fieldBlocks[x, y].getMoveTo() != null && fieldBlocks[x, y].getReserved() == null)
		{
			return true;
		}
		return false;
	}

	private bool isMvBlock_Item(int x, int y)
	{
		if (fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM))
		{
			return true;
		}
		return false;
	}

	private void MvBlock_Move(int sx, int sy, int dx, int dy)
	{
		fieldBlocks[dx, dy].setReserved(fieldBlocks[sx, sy]);
		fieldBlocks[sx, sy].setMoveTo(fieldBlocks[dx, dy]);
	}

	/// <summary>
	/// Reports whether any reservation or moving gem exists in column x within the open run around
	/// row sy. The scan goes up and down from sy and stops at a lock or no-block cell. Diagonal
	/// slides into that column are blocked while it is still settling.
	/// </summary>
	private bool isMVBlock_ReservedLine(int x, int sy)
	{
		for (int i = sy; i < 9; i++)
		{
			if (fieldBlocks[x, i].getReserved() != null)
			{
				return true;
			}
			if (isMvBlock_Move(x, i))
			{
				return true;
			}
			if (isMvBlock_Lock(x, i))
			{
				break;
			}
		}
		for (int num = sy - 1; num >= 0; num--)
		{
			if (fieldBlocks[x, num].getReserved() != null)
			{
				return true;
			}
			if (isMvBlock_Move(x, num))
			{
				return true;
			}
			if (isMvBlock_Lock(x, num))
			{
				break;
			}
		}
		return false;
	}

	/// <summary>
	/// This runs in three phases. First, straight drops into the free cell below. Second, diagonal
	/// slides around obstacles. Third, settling of idle gems. Straight drops are scheduled first so
	/// diagonal slides only fill gaps that a straight fall cannot reach.
	/// </summary>
	public void CheckMoveBlock()
	{
		int num1 = 7;
		int num2 = 9;
		for (int l = 1; l < num2; l++)
		{
			for (int m = 0; m < num1; m++)
			{
				if (isMvBlock_Ready(m, l) && isMvBlock_Space(m, l - 1))
				{
					MvBlock_Move(m, l, m, l - 1);
				}
			}
		}
		// The column scan direction flips on every call, so neither side is always favoured when
		// slides compete.
		BlockFallFlag = BlockFallFlag ^ 1;
		List<int>[] array = new List<int>[num1];
		for (int n = 0; n < num1; n++)
		{
			array[n] = new List<int>();
		}
		for (int num3 = num2 - 1; num3 > 0; num3--)
		{
			for (int num4 = 0; num4 < num1; num4++)
			{
				array[num4].Clear();
			}
			for (int num5 = 0; num5 < num1; num5++)
			{
				// On odd calls the columns are scanned right to left.
				int num6 = ((BlockFallFlag == 0) ? num5 : (num1 - 1 - num5));
				if (!isMvBlock_Ready(num6, num3))
				{
					continue;
				}
				bool flag = false;
				bool flag2 = false;
				bool flag3 = false;
				bool flag4 = false;
				if (num6 > 0 && !isMVBlock_ReservedLine(num6 - 1, num3))
				{
					flag3 = true;
				}
				if (num6 < num1 - 1 && !isMVBlock_ReservedLine(num6 + 1, num3))
				{
					flag4 = true;
				}
				// A gem in the top row never slides sideways unless the target below-side cell is
				// free. The side rules below apply only under row 8.
				if (num3 < num2 - 1)
				{
					if (isMvBlock_Lock(num6, num3 + 1) || isMvBlock_Space(num6, num3 + 1))
					{
						if (flag3)
						{
							flag = true;
						}
						if (flag4)
						{
							flag2 = true;
						}
					}
					if (num6 > 0 && isMvBlock_Lock(num6 - 1, num3))
					{
						flag = true;
						if (flag4)
						{
							flag2 = true;
						}
					}
					if (num6 < num1 - 1 && isMvBlock_Lock(num6 + 1, num3))
					{
						flag2 = true;
						if (flag3)
						{
							flag = true;
						}
					}
					// Item blocks are allowed to slide to either side whenever the target is free.
					if (isMvBlock_Item(num6, num3))
					{
						if (num6 > 0)
						{
							flag = true;
						}
						if (num6 < num1 - 1)
						{
							flag2 = true;
						}
					}
				}
				// A slide is cancelled unless the diagonal target cell below is free.
				if (num6 > 0 && !isMvBlock_Space(num6 - 1, num3 - 1))
				{
					flag = false;
				}
				if (num6 < num1 - 1 && !isMvBlock_Space(num6 + 1, num3 - 1))
				{
					flag2 = false;
				}
				// When both sides are possible, dirSwitch on the cell below alternates the choice
				// between calls.
				if (flag && flag2)
				{
					if (fieldBlocks[num6, num3 - 1].dirSwitch == 0)
					{
						array[num6 - 1].Add(num6);
					}
					else
					{
						array[num6 + 1].Add(num6);
					}
					fieldBlocks[num6, num3 - 1].dirSwitch ^= 1;
				}
				else if (flag)
				{
					array[num6 - 1].Add(num6);
				}
				else if (flag2)
				{
					array[num6 + 1].Add(num6);
				}
			}
			// array[target] lists the source columns that want to slide into that target. With two
			// candidates, an item block takes the cell. Otherwise dirSwitch picks one, so one
			// target never gets two gems.
			int num7 = 0;
			for (int num8 = 0; num8 < num1; num8++)
			{
				switch (array[num8].Count)
				{
				case 1:
					MvBlock_Move(array[num8][0], num3, num8, num3 - 1);
					fieldBlocks[num8, num3 - 1].dirSwitch ^= 1;
					break;
				case 2:
					num7 = fieldBlocks[num8, num3 - 1].dirSwitch;
					if (fieldBlocks[array[num8][0], num3].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM))
					{
						num7 = 0;
					}
					if (fieldBlocks[array[num8][1], num3].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM))
					{
						num7 = 1;
					}
					MvBlock_Move(array[num8][num7], num3, num8, num3 - 1);
					fieldBlocks[num8, num3 - 1].dirSwitch ^= 1;
					break;
				}
			}
		}
		for (int num9 = 0; num9 < num1; num9++)
		{
			for (int num10 = 0; num10 < num2; num10++)
			{
				if (isMvBlock_Ready(num9, num10))
				{
					fieldBlocks[num9, num10].vel = 0f;
					fieldBlocks[num9, num10].mov = 0f;
					// The landing sound plays once per bounce that ends idle, and not for gems
					// resting in the spawn row.
					if (fieldBlocks[num9, num10].bound_se > 0)
					{
						fieldBlocks[num9, num10].bound_se = 0;
						if (num10 < num2 - 1)
						{
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Fall", 0);
						}
					}
				}
			}
		}
	}

	public void CheckItemBlock()
	{
		for (int i = 0; i < 7; i++)
		{
			// Items are collected from the bottom row, or the bottom two rows when InGameGoddess
			// is true. The scan skips no-block cells and stops at the first real cell in each
			// column.
			for (int j = (SingletonMonoBehaviour<GameSystem>.Instance.field.InGameGoddess() ? 2 : 1), k = 0; k < j; k++)
			{
				if (fieldBlocks[i, k].Equal(BlockObject.BLOCK_STATUS.BLOCK_IDLE | BlockObject.BLOCK_STATUS.BLOCK_ITEM))
				{
					SingletonMonoBehaviour<GameSystem>.Instance.field.enemy_atk_manager.CheckFieldBottom(i, k);
					ReleaseBlockObject(i, k);
					break;
				}
				else if (!fieldBlocks[i, k].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// This applies the reservations made by CheckMoveBlock. It returns true if any gem started
	/// moving.
	/// </summary>
	public bool StartMoveBlock()
	{
		bool result = false;
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				BlockObject blockObject = fieldBlocks[i, j].getReserved();
				if (blockObject != null)
				{
					MoveBlock(i, j, blockObject.GetX(), blockObject.GetY());
					result = true;
				}
			}
		}
		return result;
	}

	public bool UpdateMovingBlock()
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		bool result = false;
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				BlockObject blockObject = fieldBlocks[i, j];
				if (blockObject.Test(BlockObject.BLOCK_STATUS.BLOCK_MOVE))
				{
					Vector2 offset = blockObject.GetOffset();
					blockObject.vel += BlockFallGravity;
					blockObject.vel = Mathf.Min(blockObject.vel, BlockFallVelMax);
					blockObject.mov += blockObject.vel;
					// Extra movement is added when the time multiplier is below 1, so falls finish
					// even in slowed time. mov is clamped to the range 0..1.
					blockObject.mov += 1f - SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime();
					blockObject.mov = Mathf.Clamp(blockObject.mov, 0f, 1f);
					// The remaining offset is scaled by (1 - mov). For example, with mov = 0.2, an
					// offset of 100 px shrinks to 80 px on this frame.
					offset *= 1f - blockObject.mov;
					if (offset.y <= 0f)
					{
						offset.x = 0f;
						offset.y = 0f;
						blockObject.setDir(0);
						blockObject.setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE | (blockObject.getStatus() & BlockObject.BLOCK_STATUS.BLOCK_ITEM));
						SetPositionBlockObject(i, j, offset, bSetField: true);
						blockObject.mov = 0f;
						blockObject.bound_l = 0f;
						// On landing, a bounce starts with an upward speed of the fall speed times
						// BlockBoundE.
						blockObject.bound_v = instance.bheight * blockObject.vel * (0f - BlockBoundE);
						blockObject.select_count = 0;
						blockObject.bound_se++;
					}
					else
					{
						SetPositionBlockObject(i, j, offset, bSetField: false);
					}
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// This fills each empty spawn-row cell with a new gem, placed one row higher and already
	/// falling at top speed.
	/// </summary>
	public bool OrderNewBlock()
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		bool result = false;
		int num = 8;
		for (int i = 0; i < 7; i++)
		{
			if (fieldBlocks[i, num].Equal(BlockObject.BLOCK_STATUS.BLOCK_NONE))
			{
				int num2 = get_element();
				if (SaveData.TestDebugFlag(SaveData.DEBUG_FLAG.GEM_WL))
				{
					// With the debug flag on, only elements 0 and 5 are spawned.
					num2 = (Random.Range(0, 2) == 0 ? 0 : 5);
				}
				CreateBlockObject(i, num, num2, new Vector2(0f, instance.bheight));
				fieldBlocks[i, num].SetOffset(new Vector2(0f, instance.bheight));
				fieldBlocks[i, num].setDir(0);
				fieldBlocks[i, num].vel = BlockFallVelMax;
				fieldBlocks[i, num].mov = 1f;
				fieldBlocks[i, num].setStatus(BlockObject.BLOCK_STATUS.BLOCK_MOVE);
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Tests whether a neighbour can join a same-colour group. When multi traversal is on, multi
	/// gems join any colour. Item or lock cells join only when enemy-marked. findFlag &gt;= 0 means
	/// the cell was already visited.
	/// </summary>
	private bool CheckSame(int x, int y, ELEMENT elem)
	{
		if (x < 0 || x > 6 || y < 0 || y >= 8)
		{
			return false;
		}
		if (fieldBlocks[x, y].getElement() != elem)
		{
			if (b_traverse_contain_multi)
			{
				if (!fieldBlocks[x, y].getElement().IsMulti())
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		if (!fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
		{
			return false;
		}
		if (fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK) && !fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_MARKED))
		{
			return false;
		}
		if (fieldBlocks[x, y].findFlag >= 0)
		{
			return false;
		}
		return true;
	}

	public void TraverseContainMulti(bool isContain)
	{
		b_traverse_contain_multi = isContain;
	}

	/// <summary>
	/// This is a recursive flood fill over all 8 neighbours. The start cell is always added, even
	/// when it cannot extend the group.
	/// </summary>
	public void TraverseSameBlock(ref List<int> blockList, int x, int y, ELEMENT elem)
	{
		blockList.Add(BlockObject.PackedXY(x, y));
		fieldBlocks[x, y].findFlag = 0;
		if (!fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
		{
			return;
		}
		if (fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK) && !fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_MARKED))
		{
			return;
		}
		if (CheckSame(x - 1, y - 1, elem))
		{
			TraverseSameBlock(ref blockList, x - 1, y - 1, elem);
		}
		if (CheckSame(x, y - 1, elem))
		{
			TraverseSameBlock(ref blockList, x, y - 1, elem);
		}
		if (CheckSame(x + 1, y - 1, elem))
		{
			TraverseSameBlock(ref blockList, x + 1, y - 1, elem);
		}
		if (CheckSame(x - 1, y, elem))
		{
			TraverseSameBlock(ref blockList, x - 1, y, elem);
		}
		if (CheckSame(x + 1, y, elem))
		{
			TraverseSameBlock(ref blockList, x + 1, y, elem);
		}
		if (CheckSame(x - 1, y + 1, elem))
		{
			TraverseSameBlock(ref blockList, x - 1, y + 1, elem);
		}
		if (CheckSame(x, y + 1, elem))
		{
			TraverseSameBlock(ref blockList, x, y + 1, elem);
		}
		if (CheckSame(x + 1, y + 1, elem))
		{
			TraverseSameBlock(ref blockList, x + 1, y + 1, elem);
		}
	}

	/// <summary>
	/// Writes the group size into every member's findFlag, so later passes can read the size of any
	/// cell's group. For example, a size of 2 means one more gem would complete a match.
	/// </summary>
	private void SetTraverseCount(ref List<int> blockList)
	{
		int count = blockList.Count;
		for (int i = 0; i < blockList.Count; i++)
		{
			int x = BlockObject.UnPackedX(blockList[i]);
			int y = BlockObject.UnPackedY(blockList[i]);
			fieldBlocks[x, y].findFlag = count;
		}
	}

	/// <summary>
	/// A findFlag of -1 marks a cell as unvisited. Every traversal or no-overlap pick must start
	/// from this state.
	/// </summary>
	public void ClearFindFlag()
	{
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				fieldBlocks[i, j].findFlag = -1;
			}
		}
	}

	private bool CheckSelectEnable(int x, int y)
	{
		if (x < 0 || x > 6 || y < 0 || y >= 8)
		{
			return false;
		}
		if (!fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
		{
			return false;
		}
		if (fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK))
		{
			return false;
		}
		if (fieldBlocks[x, y].findFlag >= 0)
		{
			return false;
		}
		return true;
	}

	private void TraverseEnableBlock(ref List<int> blockList, int x, int y)
	{
		blockList.Add(BlockObject.PackedXY(x, y));
		fieldBlocks[x, y].findFlag = 0;
		if (!fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
		{
			return;
		}
		if (fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK))
		{
			return;
		}
		if (CheckSelectEnable(x - 1, y - 1))
		{
			TraverseEnableBlock(ref blockList, x - 1, y - 1);
		}
		if (CheckSelectEnable(x, y - 1))
		{
			TraverseEnableBlock(ref blockList, x, y - 1);
		}
		if (CheckSelectEnable(x + 1, y - 1))
		{
			TraverseEnableBlock(ref blockList, x + 1, y - 1);
		}
		if (CheckSelectEnable(x - 1, y))
		{
			TraverseEnableBlock(ref blockList, x - 1, y);
		}
		if (CheckSelectEnable(x + 1, y))
		{
			TraverseEnableBlock(ref blockList, x + 1, y);
		}
		if (CheckSelectEnable(x - 1, y + 1))
		{
			TraverseEnableBlock(ref blockList, x - 1, y + 1);
		}
		if (CheckSelectEnable(x, y + 1))
		{
			TraverseEnableBlock(ref blockList, x, y + 1);
		}
		if (CheckSelectEnable(x + 1, y + 1))
		{
			TraverseEnableBlock(ref blockList, x + 1, y + 1);
		}
	}

	/// <summary>
	/// Returns true if any group of 3 or more exists in the visible rows. As a side effect, it
	/// leaves the group sizes in findFlag for ChangeBlock_One.
	/// </summary>
	public bool CheckDeleteBlock()
	{
		ClearFindFlag();
		bool result = false;
		List<int> blockList = new List<int>();
		for (int i = 0; i < 8; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				if (fieldBlocks[j, i].findFlag == -1)
				{
					blockList.Clear();
					TraverseSameBlock(ref blockList, j, i, fieldBlocks[j, i].getElement());
					SetTraverseCount(ref blockList);
					if (3 <= blockList.Count)
					{
						result = true;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Recolours an idle, free gem and rebuilds its effect. is_ignore_elem allows recolouring to
	/// the same colour.
	/// </summary>
	public bool ChangeBlock(int x, int y, ELEMENT elem, bool is_ignore_elem = false)
	{
		if (x < 0 || x > 6 || y < 0 || y >= 8)
		{
			return false;
		}
		if (!is_ignore_elem && fieldBlocks[x, y].getElement() == elem)
		{
			return false;
		}
		if (!fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
		{
			return false;
		}
		if (fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK))
		{
			return false;
		}
		fieldBlocks[x, y].setElement(elem);
		CreateBlockObject(x, y, (int)elem, new Vector2(0f, 0f));
		return true;
	}

	public bool ChangeBlockElementOnly(int x, int y, ELEMENT elem)
	{
		// Only x is range-checked, so the caller must keep y within 0..8.
		if (x < 0 || x > 6)
		{
			return false;
		}
		BlockObject blockObject = fieldBlocks[x, y];
		if (blockObject.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_LOCK | BlockObject.BLOCK_STATUS.BLOCK_ENEMY_TEMP_LOCK))
		{
			return false;
		}
		if (blockObject.getElement().IsMulti())
		{
			return false;
		}
		if (blockObject.getElement().IsWitchBreathe())
		{
			return false;
		}
		if (SingletonMonoBehaviour<GameSystem>.Instance.field.b_skill_shuffle && blockObject.getElement().IsDust())
		{
			return false;
		}
		if (blockObject.getReserved() != null)
		{
			return false;
		}
		blockObject.setElement(elem);
		if (elem.IsMulti())
		{
			// Only a change to multi gets a new effect here. Other colours keep their current
			// gem_effect.
			blockObject.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfBlocks[(int)elem]);
			blockObject.gem_effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
			CheckCreateEffectMulti(x, y, blockObject, elem);
		}
		return true;
	}

	public bool ChangeBlockMulti(int GridX, int GridY, ELEMENT elem)
	{
		int num = GridX;
		int num2 = GridY;
		if (num < 0 || num > 6 || num2 < 0 || num2 >= 8)
		{
			return false;
		}
		if (fieldBlocks[num, num2].getElement() == elem)
		{
			return false;
		}
		if (!fieldBlocks[num, num2].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
		{
			return false;
		}
		if (fieldBlocks[num, num2].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK) && !fieldBlocks[num, num2].Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_MARKED))
		{
			return false;
		}
		fieldBlocks[num, num2].setElement(elem);
		CreateBlockObject(num, num2, (int)elem, new Vector2(0f, 0f));
		return true;
	}

	/// <summary>
	/// Tries to make a match exist. It relies on findFlag values left by CheckDeleteBlock. For any
	/// pair (size 2), it recolours a neighbour to the pair's colour. If no pair works, it recolours
	/// the first three cells of a connected selectable group to one random colour.
	/// </summary>
	public bool ChangeBlock_One()
	{
		// The random start column is 0..5, because Range's upper bound is exclusive. The scan then
		// wraps over all 7 columns.
		int num = Random.Range(0, 6);
		for (int i = 0; i < 8; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				int num2 = (num + j) % 7;
				if (fieldBlocks[num2, i].findFlag == 2)
				{
					if (ChangeBlock(num2 - 1, i, fieldBlocks[num2, i].getElement()))
					{
						return true;
					}
					if (ChangeBlock(num2 + 1, i, fieldBlocks[num2, i].getElement()))
					{
						return true;
					}
					if (ChangeBlock(num2 - 1, i - 1, fieldBlocks[num2, i].getElement()))
					{
						return true;
					}
					if (ChangeBlock(num2, i - 1, fieldBlocks[num2, i].getElement()))
					{
						return true;
					}
					if (ChangeBlock(num2 + 1, i - 1, fieldBlocks[num2, i].getElement()))
					{
						return true;
					}
					if (ChangeBlock(num2 - 1, i + 1, fieldBlocks[num2, i].getElement()))
					{
						return true;
					}
					if (ChangeBlock(num2, i + 1, fieldBlocks[num2, i].getElement()))
					{
						return true;
					}
					if (ChangeBlock(num2 + 1, i + 1, fieldBlocks[num2, i].getElement()))
					{
						return true;
					}
				}
			}
		}
		List<int> blockList = new List<int>();
		if (FindBlock_Three(ref blockList) && 3 <= blockList.Count)
		{
			ELEMENT random = ElementUtil.GetRandom();
			bool flag = true;
			for (int k = 0; k < 3; k++)
			{
				int num3 = BlockObject.UnPackedX(blockList[k]);
				int num4 = BlockObject.UnPackedY(blockList[k]);
				ChangeBlock(num3, num4, random, flag);
			}
			return true;
		}
		return false;
	}

	public void DrawUpdate()
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		UpdateBlockList();
		Vector3 position = SingletonMonoBehaviour<RootViewController>.Instance.AxisLight.transform.position;
		BlockObject.BLOCK_STATUS bLOCK_STATUS = BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK;
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 8; j++)
			{
				BlockObject blockObject = fieldBlocks[i, j];
				if (blockObject.Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
				{
					if (Mathf.Abs(blockObject.bound_v) > 0f)
					{
						blockObject.bound_l += blockObject.bound_v;
						if (Mathf.Abs(blockObject.bound_l) < BlockBoundAdj)
						{
							blockObject.bound_v = 0f;
							blockObject.bound_l = 0f;
						}
						else
						{
							blockObject.bound_v += BlockBoundGravity;
							float num = Mathf.Abs(blockObject.bound_v);
							if (blockObject.bound_l < 0f)
							{
								blockObject.bound_l = 0f;
								blockObject.bound_v = num * BlockBoundE;
							}
						}
						Vector2 vector = new Vector2(0f, blockObject.bound_l);
						SetPositionBlockObject(i, j, vector, bSetField: false);
					}
					// fixed_count counts frames spent idle, capped at 10. It resets as soon as the
					// gem leaves idle.
					blockObject.fixed_count = Mathf.Min(blockObject.fixed_count + 1, 10);
				}
				else
				{
					blockObject.fixed_count = 0;
				}
				if (blockObject.element == ELEMENT.MULTI && blockObject.specialPow > field.ComboCtx.ComboDefaultPow)
				{
					if (blockObject.combo_number == null)
					{
						blockObject.combo_number = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, field.EffectManager.PfEffect[3]);
						MenuUtil.SetLayer(blockObject.combo_number, field.EffectManager.PfEffect[3].layer);
						blockObject.combo_number.GetComponent<Animator>().SetBool("active", value: true);
					}
					// The label shows the damage multiplier. For example, a specialPow of 2 with a
					// combo rate of 0.5 reads "2.0".
					float num2 = 1 + blockObject.specialPow * SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo;
					MenuUtil.LabelText(blockObject.combo_number, "combo_num", num2.ToString("f1"), false);
					blockObject.combo_number.transform.localPosition = instance.getLocalPosition(blockObject.GetX(), blockObject.GetY()) + blockObject.GetOffset();
				}
			}
		}
		// Outside input, or when nothing is selected, no cell is dimmed. During a selection, cells
		// that cannot join the current chain get MARKED.
		if (field.selList.Count <= 0 || field.GameStatus != GameFieldObject.GAME_STATUS.INPUT)
		{
			for (int k = 0; k < 8; k++)
			{
				for (int l = 0; l < 7; l++)
				{
					fieldBlocks[l, k].Clear(BlockObject.FIELD_STATUS.MARKED);
				}
			}
		}
		else
		{
			BlockObject blockObject2 = field.selList[field.selList.Count - 1];
			if (field.MultiTestOnly())
			{
				for (int m = 0; m < 8; m++)
				{
					for (int n = 0; n < 7; n++)
					{
						if (fieldBlocks[n, m].getElement() == ELEMENT.MULTI || fieldBlocks[n, m].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
						{
							fieldBlocks[n, m].Clear(BlockObject.FIELD_STATUS.MARKED);
						}
						else
						{
							fieldBlocks[n, m].Set(BlockObject.FIELD_STATUS.MARKED);
						}
					}
				}
			}
			else
			{
				for (int num3 = 0; num3 < 8; num3++)
				{
					for (int num4 = 0; num4 < 7; num4++)
					{
						if (ElementUtil.Equal(blockObject2.getElement(), fieldBlocks[num4, num3].getElement()) || fieldBlocks[num4, num3].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
						{
							fieldBlocks[num4, num3].Clear(BlockObject.FIELD_STATUS.MARKED);
						}
						else
						{
							fieldBlocks[num4, num3].Set(BlockObject.FIELD_STATUS.MARKED);
						}
					}
				}
			}
			for (int num5 = 0; num5 < field.selList.Count; num5++)
			{
				if (field.selList[num5].Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT))
				{
					field.selList[num5].Clear(BlockObject.FIELD_STATUS.MARKED);
				}
			}
		}
		bool flag = fieldBlackMask;
		switch (field.GameStatus)
		{
		case GameFieldObject.GAME_STATUS.ENEMY_ATK_CHECK:
			if (field.enemy_atk_manager != null && field.enemy_atk_manager.IsChangeField() == false)
			{
				flag = true;
			}
			break;
		}
		if (flag)
		{
			for (int num6 = 0; num6 < 8; num6++)
			{
				for (int num7 = 0; num7 < 7; num7++)
				{
					fieldBlocks[num7, num6].Set(BlockObject.FIELD_STATUS.MARKED);
				}
			}
		}
		if (SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent && field.GameStatus == GameFieldObject.GAME_STATUS.INPUT)
		{
			for (int num8 = 0; num8 < 8; num8++)
			{
				for (int num9 = 0; num9 < 7; num9++)
				{
					fieldBlocks[num9, num8].Set(BlockObject.FIELD_STATUS.MARKED);
				}
			}
			foreach (int hilightBlock in field.HilightBlocks)
			{
				fieldBlocks[BlockObject.UnPackedX(hilightBlock), BlockObject.UnPackedY(hilightBlock)].Clear(BlockObject.FIELD_STATUS.MARKED);
			}
		}
		if (!RootViewController.LockAspect)
		{
			// Cached gem positions are recomputed only when the screen height ratio changes.
			float num10 = (float)Screen.height / (float)RootViewController.screenHeight;
			if (calc_aspect_gem != num10)
			{
				calc_aspect_gem = num10;
				for (int num11 = 0; num11 < 7; num11++)
				{
					for (int num12 = 0; num12 < 8; num12++)
					{
						BlockObject blockObject3 = fieldBlocks[num11, num12];
						if (blockObject3.element != ELEMENT.NONE)
						{
							Vector2 vector2 = new Vector2(instance.offset_x + num11 * instance.bwidth + blockObject3.offset.x, instance.offset_y + num12 * instance.bheight + blockObject3.offset.y);
							blockObject3.position2D = vector2 + new Vector2(0.5f * instance.bwidth, 0.5f * instance.bheight);
							blockObject3.position3D = field.CamNGUI.ScreenToWorldPoint(new Vector3(blockObject3.position2D.x, blockObject3.position2D.y, 0f));
						}
					}
				}
			}
		}
		float num13 = instance.offset_x;
		float num14 = instance.offset_y;
		float num15 = instance.offset_x + 7f * instance.bwidth;
		float num16 = instance.offset_y + 9f * instance.bheight;
		// The background layers are re-anchored only when the board rectangle in screen space
		// moves.
		if (ancLB_x != num13 || ancLB_y != num14 || ancRT_x != num15 || ancRT_y != num16)
		{
			ancLB_x = num13;
			ancLB_y = num14;
			ancRT_x = num15;
			ancRT_y = num16;
			Vector2 vector3 = new Vector2(ancLB_x, ancLB_y);
			Vector2 vector4 = new Vector2(ancRT_x, ancRT_y);
			Vector2 vector5 = field.CamNGUI.ScreenToWorldPoint(new Vector3(vector3.x, vector3.y, 0f));
			Vector2 vector6 = field.CamNGUI.ScreenToWorldPoint(new Vector3(vector4.x, vector4.y, 0f));
			field.bgMask.SetAnchor(vector5, vector6);
			field.bgGrid.SetAnchor(vector5, vector6);
			field.bgBloom.SetAnchor(vector5, vector6);
			field.bgRange.SetAnchor(vector5, vector6);
		}
		// Each colour's batch is rebuilt every frame: BeginPoint, one SetPoint per visible gem,
		// then EndPoint. Elements with no batch index, and cells holding an item, are skipped.
		foreach (gem_2d_eff item in gems_2de)
		{
			if (item != null)
			{
				item.LightDir = position;
				item.BeginPoint();
			}
		}
		for (int num17 = 0; num17 < 7; num17++)
		{
			for (int num18 = 0; num18 < 8; num18++)
			{
				BlockObject blockObject4 = fieldBlocks[num17, num18];
				if (!blockObject4.Test(bLOCK_STATUS) && blockObject4.element != ELEMENT.NONE && (int)blockObject4.element < gems_2de.Count && !(blockObject4.item != null))
				{
					if (blockObject4.select_count > 0)
					{
						blockObject4.select_count--;
					}
					// The glow strength is specialPow limited to the range 1..3.
					float num19 = Mathf.Clamp(Mathf.Max(blockObject4.specialPow, 1), 0f, 3f);
					gems_2de[(int)blockObject4.element].SetPoint(blockObject4.position3D, blockObject4.select_dx, blockObject4.select_dy, blockObject4.select_count, 0, blockObject4.Test(BlockObject.BLOCK_STATUS.BLOCK_SELECTED | BlockObject.BLOCK_STATUS.BLOCK_CONNECT) ? 1 : 0, num19);
				}
			}
		}
		foreach (gem_2d_eff item2 in gems_2de)
		{
			if (item2 != null)
			{
				item2.EndPoint();
			}
		}
	}

	private bool FindBlock_Three(ref List<int> blockList)
	{
		ClearFindFlag();
		int num = 7;
		int num2 = 9;
		// The start column is 0..5, because Range's upper bound is exclusive.
		int num3 = Random.Range(0, num - 1);
		for (int i = 0; i < num2 - 1; i++)
		{
			for (int j = 0; j < num; j++)
			{
				int x = (num3 + j) % num;
				if (fieldBlocks[x, i].findFlag == -1)
				{
					blockList.Clear();
					TraverseEnableBlock(ref blockList, x, i);
					SetTraverseCount(ref blockList);
					if (3 <= blockList.Count)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public void AllDeleteFieldBlock()
	{
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				fieldBlocks[i, j].Release();
			}
		}
	}

	/// <summary>
	/// Scans visible rows from a random starting cell and wraps, returning the first cell whose
	/// status equals the given status exactly. The starting row is 0..6, so row 7 is reached only
	/// by wrapping.
	/// </summary>
	public bool RandomPosStatus(ref int px, ref int py, BlockObject.BLOCK_STATUS status)
	{
		int num = 7;
		int num2 = 9;
		int num3 = Random.Range(0, num - 1);
		int num4 = Random.Range(0, num2 - 2);
		for (int i = 0; i < num2 - 1; i++)
		{
			for (int j = 0; j < num; j++)
			{
				px = (num3 + j) % num;
				py = (num4 + i) % (num2 - 1);
				if (fieldBlocks[px, py].Equal(status))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// This marks the chosen cell in findFlag, so repeated calls pick distinct cells. Call
	/// RandomPosStatusStart first to reset.
	/// </summary>
	public bool RandomPosStatusNoOverlap(ref int px, ref int py, BlockObject.BLOCK_STATUS status)
	{
		int num = 7;
		int num2 = 9;
		int num3 = Random.Range(0, num - 1);
		int num4 = Random.Range(0, num2 - 2);
		for (int i = 0; i < num2 - 1; i++)
		{
			for (int j = 0; j < num; j++)
			{
				px = (num3 + j) % num;
				py = (num4 + i) % (num2 - 1);
				if (fieldBlocks[px, py].Equal(status) && fieldBlocks[px, py].findFlag < 0)
				{
					fieldBlocks[px, py].findFlag = 0;
					return true;
				}
			}
		}
		return false;
	}

	public bool RandomPosStatusElemNoOverlap(ref int px, ref int py, BlockObject.BLOCK_STATUS status, ELEMENT elem, bool is_ignore_multi = false)
	{
		int num = 7;
		int num2 = 9;
		int num3 = Random.Range(0, num - 1);
		int num4 = Random.Range(0, num2 - 2);
		for (int i = 0; i < num2 - 1; i++)
		{
			for (int j = 0; j < num; j++)
			{
				px = (num3 + j) % num;
				py = (num4 + i) % (num2 - 1);
				if (!is_ignore_multi && fieldBlocks[px, py].getElement().IsMulti())
				{
					continue;
				}
				if (fieldBlocks[px, py].Equal(status) && fieldBlocks[px, py].findFlag < 0 && fieldBlocks[px, py].getElement() != elem)
				{
					fieldBlocks[px, py].findFlag = 0;
					return true;
				}
			}
		}
		return false;
	}

	public bool RandomPosStatusElemNoOverlap(ref int px, ref int py, BlockObject.BLOCK_STATUS status, List<ELEMENT> elems)
	{
		int num = 7;
		int num2 = 9;
		int num3 = Random.Range(0, num - 1);
		int num4 = Random.Range(0, num2 - 2);
		for (int i = 0; i < num2 - 1; i++)
		{
			for (int j = 0; j < num; j++)
			{
				px = (num3 + j) % num;
				py = (num4 + i) % (num2 - 1);
				if (fieldBlocks[px, py].Equal(status) && fieldBlocks[px, py].findFlag < 0 && elems.Contain(fieldBlocks[px, py].getElement()))
				{
					fieldBlocks[px, py].findFlag = 0;
					return true;
				}
			}
		}
		return false;
	}

	public void RandomPosStatusStart()
	{
		ClearFindFlag();
	}

	/// <summary>
	/// ANY matches every element, and GEM matches any normal gem. The optional predicate must also
	/// pass before the cell is claimed.
	/// </summary>
	public bool RandomPosStatusElem(ref int px, ref int py, BlockObject.BLOCK_STATUS status, ELEMENT elem, Func<BlockObject, bool> predicate = null)
	{
		int num = 7;
		int num2 = 9;
		int num3 = Random.Range(0, num - 1);
		int num4 = Random.Range(0, num2 - 2);
		for (int i = 0; i < num2 - 1; i++)
		{
			for (int j = 0; j < num; j++)
			{
				px = (num3 + j) % num;
				py = (num4 + i) % (num2 - 1);
				if (elem == ELEMENT.ANY || (elem == ELEMENT.GEM && fieldBlocks[px, py].getElement().IsNormal()) || fieldBlocks[px, py].getElement() == elem)
				{
					if (fieldBlocks[px, py].Equal(status) && fieldBlocks[px, py].findFlag == -1)
					{
						if (predicate == null)
						{
							fieldBlocks[px, py].findFlag = 0;
							return true;
						}
						if (predicate(fieldBlocks[px, py]))
						{
							fieldBlocks[px, py].findFlag = 0;
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	public List<BlockObject> GetBlockList(BlockObject.BLOCK_STATUS status, ELEMENT elem)
	{
		int num = 7;
		int num2 = 9;
		List<BlockObject> list = new List<BlockObject>();
		for (int i = 0; i < num2 - 1; i++)
		{
			for (int j = 0; j < num; j++)
			{
				if (fieldBlocks[j, i].Equal(status) && fieldBlocks[j, i].getElement() == elem)
				{
					list.Add(fieldBlocks[j, i]);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Only the visible rows are searched, so gems in the spawn row are not found.
	/// </summary>
	public bool FindBlock(ref int px, ref int py, int uid)
	{
		int num = 7;
		int num2 = 9;
		for (int i = 0; i < num2 - 1; i++)
		{
			for (int j = 0; j < num; j++)
			{
				if (fieldBlocks[j, i].uid == uid)
				{
					px = j;
					py = i;
					return true;
				}
			}
		}
		return false;
	}

	public void BreakGem(int x, int y, bool isPlayBreakEffect = true)
	{
		if (x < 0 || x >= 7 || y < 0 || y >= 9)
		{
			return;
		}
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		field.enemy_atk_manager.CheckBlockDelete(x, y);
		// The enemy marker is kept only on a marked position at or below the valid bottom index.
		// Otherwise it is removed.
		if (y < field.GetValidBottomIndex() || !field.enemy_manager.blockMarker.IsPositionMarker(x, y))
		{
			field.enemy_manager.blockMarker.RemoveMarkerPos(x, y);
		}
		// Only gems release their object and play the sound and break effect. Other contents are
		// left in place.
		if (fieldBlocks[x, y].getElement().IsGem())
		{
			int num = (int)fieldBlocks[x, y].getElement();
			fieldBlocks[x, y].ReleaseBindObject();
			if (field.GemManager.enableGemBreakSE)
			{
				int num2 = Random.Range(0, 3);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Crush", num2);
			}
			if (isPlayBreakEffect)
			{
				GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, field.EffectManager.EffectBreak[num]);
				obj.transform.localPosition = instance.getLocalPosition(x, y);
			}
		}
	}

	public void EnableGemBreakSE(bool isEnable)
	{
		enableGemBreakSE = isEnable;
	}

	public void AddTurn()
	{
		if (colorDropUpSurplusTurn > 0)
		{
			colorDropUpSurplusTurn = Mathf.Max(0, colorDropUpSurplusTurn - 1);
		}
	}

	/// <summary>
	/// Normalises the default weights over the map's colours, so the rates sum to 1 and absent
	/// colours get 0. If the map has no colours, the total is 0 and the division is by zero.
	/// </summary>
	public void SetDefaultRates()
	{
		float[] defaultWeights = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.GemCreateRateData.rate;
		List<ELEMENT> elements = SingletonMonoBehaviour<RootController>.Instance.mapData.Gems;
		float avalableTotal = elements.Select(x => defaultWeights[(int)x]).Sum();
		GemAppearRates = defaultWeights.Select((x, i) => elements.Contains((ELEMENT)i) ? x / avalableTotal : 0).ToArray();
	}

	/// <summary>
	/// Raises the target to an absolute chance of rate percent, never lowering it. For example, a
	/// current 0.2 with rate 40 gives an increase of 0.2.
	/// </summary>
	public static float[] CalcSetRates(ELEMENT target, int rate, float[] rates, ref List<ELEMENT> elements)
	{
		float num = rates[(int)target];
		float upRate = Mathf.Clamp((float)rate / 100f - num, 0f, 1f);
		return CalcAddRates(target, upRate, rates, ref elements);
	}

	/// <summary>
	/// Adds rate percent to the target, with the result kept in the range 0..1.
	/// </summary>
	public static float[] CalcAddRates(ELEMENT target, int rate, float[] rates, ref List<ELEMENT> elements)
	{
		float num = rates[(int)target];
		float upRate = Mathf.Clamp(num + (float)rate / 100f, 0f, 1f) - num;
		return CalcAddRates(target, upRate, rates, ref elements);
	}

	private static float[] CalcAddRates(ELEMENT target, float upRate, float[] rates, ref List<ELEMENT> elements)
	{
		float[] array = rates.ToArray();
		array[(int)target] += upRate;
		// The other colours shrink in proportion, so the total stays the same. For example, with
		// the target at 0.2 raised by 0.2, each other colour is scaled by 1 - 0.2/0.8 = 0.75. A
		// target already at 1 makes this a division by zero.
		float num = upRate / (1f - rates[(int)target]);
		elements.Clear();
		for (int i = 0; i < 7; i++)
		{
			ELEMENT eLEMENT = (ELEMENT)i;
			if (target != eLEMENT)
			{
				array[i] -= num * array[i];
			}
			// Colours at or below 0.001 are zeroed and dropped from the output list. The caller's
			// list is cleared and refilled.
			if (0.001f < array[i])
			{
				elements.Add(eLEMENT);
			}
			else
			{
				array[i] = 0f;
			}
		}
		return array;
	}

	[Conditional("DEBUG_LOG")]
	public void PrintDebugGemRate()
	{
	}

	[Conditional("DEBUG_LOG")]
	public static void PrintDebugGemRate(IEnumerable<float> rates, IEnumerable<ELEMENT> elements)
	{
		if (!elements.Any())
		{
			return;
		}
	}
}
