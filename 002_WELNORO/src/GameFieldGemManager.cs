/*
 * Runs the gem board, a 7-by-9 grid of BlockObject cells in which rows 0 to 7 are the playable
 * field and row 8 is a spawn row that is never drawn. Initialize builds the cells, gemLoad loads
 * one batched renderer per element plus the rainbow prefabs, and CreateField lays out holes and
 * starting gems from the map data. Falling is split into three steps: CheckMoveBlock only reserves
 * straight and diagonal moves, StartMoveBlock carries the reservations out, and UpdateMovingBlock
 * animates each moving block frame by frame. OrderNewBlock fills empty spawn cells with gems drawn
 * by get_element's weighted roll. The group searches and random cell pickers all share each cell's
 * findFlag, so a search must clear it or rely on the stamps left by the one before it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Inherits the save hooks OnRestoreData and OnWriteData from GameFieldManager; every grid walk in
/// the class hard-codes 7 columns and 9 rows, matching the array built in Initialize.
/// </summary>
public class GameFieldGemManager : GameFieldManager<GameFieldGemManager>
{
	/// <summary>
	/// Indexed [column, row] with x from 0 to 6 and y from 0 to 8; row 0 is the bottom, since
	/// blocks fall toward y - 1, and row 8 is the spawn row that DrawUpdate skips and most searches
	/// exclude.
	/// </summary>
	public BlockObject[,] fieldBlocks;
	/// <summary>
	/// Effect prefabs bound to a cell, indexed by element value; gemLoad fills slots 6 and 7 with
	/// the rainbow prefabs, and UpdateBlockObject's combo path reads the slot one past the element.
	/// </summary>
	public GameObject[] pfBlocks = new GameObject[10];
	/// <summary>
	/// Initialize appends one ZERO entry per column each time it runs.
	/// </summary>
	public List<BlockObject.BLOCK_STATUS> bottomBlockStatus = new List<BlockObject.BLOCK_STATUS>();
	/// <summary>
	/// Element pool that get_element draws from while no color boost is active; SetGems fills it,
	/// and get_element falls back to the map's list if it is null.
	/// </summary>
	public List<ELEMENT> Gems = new List<ELEMENT>();
	[HideInInspector]
	public int blockUID;
	/// <summary>
	/// When true, DrawUpdate marks every cell in rows 0 to 7, whatever the selection.
	/// </summary>
	public bool fieldBlackMask;
	/// <summary>
	/// Maps a uid to an element value that CreateBlockObject stores instead of its element argument
	/// when the block receiving that uid is created.
	/// </summary>
	public Dictionary<int, int> forceGem = new Dictionary<int, int>();
	private bool enableGemBreakSE = true;
	/// <summary>
	/// One batched renderer per element, in the order gemLoad adds them, so DrawUpdate indexes this
	/// list directly by element value.
	/// </summary>
	private List<gem_2d_eff> gems_2de = new List<gem_2d_eff>();
	/// <summary>
	/// Last screen-height ratio used to compute cell positions; DrawUpdate recomputes every
	/// position when the ratio changes.
	/// </summary>
	private float calc_aspect_gem;
	/// <summary>
	/// Last field corners in screen space, cached so the background anchors are reset only when the
	/// layout moves.
	/// </summary>
	private float ancLB_x;
	private float ancLB_y;
	private float ancRT_x;
	private float ancRT_y;
	/// <summary>
	/// Per-frame increase of vel and its cap, in units of mov, where a mov of 1 finishes a one-cell
	/// move in UpdateMovingBlock.
	/// </summary>
	private float BlockFallGravity = 0.05f;
	private float BlockFallVelMax = 0.2f;
	/// <summary>
	/// Flipped between 0 and 1 on every CheckMoveBlock call to alternate the scan direction of
	/// diagonal slides.
	/// </summary>
	private int BlockFallFlag;
	private int BlockSelectRot = 8;
	/// <summary>
	/// Landing bounce settings: gravity added to the bounce speed each frame, the share of speed
	/// kept on each rebound, and the height below which the bounce stops.
	/// </summary>
	private float BlockBoundGravity = -0.5f;
	private float BlockBoundE = 0.3f;
	private float BlockBoundAdj = 0.2f;
	/// <summary>
	/// Turns left for the color boost; while above zero and rate data is set, get_element uses the
	/// boost's element list and rates.
	/// </summary>
	private int colorDropUpSurplusTurn;
	private int colorDropUpSurplusMaxTurn;
	private GameSystemData.GemElementRate colorDropUpRateData;
	private List<ELEMENT> colorDropUpResultElementList;
	private List<ELEMENT> colorDropUpTargetElementList;
	/// <summary>
	/// Weights per element value, seven entries, used by get_element outside a boost;
	/// SetDefaultRates normalises them over the map's gems.
	/// </summary>
	private float[] gemAppearRate = new float[7];
	/// <summary>
	/// When true, CheckSame lets multi gems join a group of any element.
	/// </summary>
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

	/// <summary>
	/// Must run before gemLoad, CreateField or SetGems, all of which read fieldBlocks.
	/// </summary>
	public void Initialize()
	{
		fieldBlocks = new BlockObject[7, 9];
		// Appends rather than replaces, so each further call adds seven more ZERO entries.
		for (int x = 0; x < 7; x++)
		{
			bottomBlockStatus.Add(BlockObject.BLOCK_STATUS.ZERO);
		}
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				// Cells are created once here; every other method in the class changes their state
				// instead of replacing them.
				fieldBlocks[x, y] = new BlockObject();
				fieldBlocks[x, y].Init(new Vector2(x, y));
			}
		}
		deleteGemCount = new List<int>();
	}

	/// <summary>
	/// Loads the per-element 2D renderers and the rainbow prefabs, choosing the lighter assets when
	/// LOW_SPEC is set, then fills the element pool.
	/// </summary>
	public void gemLoad()
	{
		GameObject gemEffectRoot;
		if (SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC))
		{
			gemEffectRoot = Object.Instantiate(Resources.Load("Gem2DEs") as GameObject);
			// Low-spec mode also hides the background bloom by zeroing its mask alpha.
			SingletonMonoBehaviour<GameSystem>.Instance.field.bgBloom.maskColor.a = 0f;
		}
		else
		{
			gemEffectRoot = Object.Instantiate(Resources.Load("Gem2DE") as GameObject);
		}
		// The Find order fixes each renderer's index, white at 0 through multi at 6, and must
		// match the element values DrawUpdate uses as indexes.
		gems_2de.Add(gemEffectRoot.transform.Find("white").GetComponent<gem_2d_eff>());
		gems_2de.Add(gemEffectRoot.transform.Find("red").GetComponent<gem_2d_eff>());
		gems_2de.Add(gemEffectRoot.transform.Find("blue").GetComponent<gem_2d_eff>());
		gems_2de.Add(gemEffectRoot.transform.Find("green").GetComponent<gem_2d_eff>());
		gems_2de.Add(gemEffectRoot.transform.Find("purple").GetComponent<gem_2d_eff>());
		gems_2de.Add(gemEffectRoot.transform.Find("life").GetComponent<gem_2d_eff>());
		gems_2de.Add(gemEffectRoot.transform.Find("multi").GetComponent<gem_2d_eff>());
		if (SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC))
		{
			// In low-spec mode both rainbow slots share one prefab, so the MultiGem2 variant looks
			// the same as the plain one.
			pfBlocks[6] = Resources.Load("INGame/fx_gem_rainbow_eco") as GameObject;
			pfBlocks[7] = Resources.Load("INGame/fx_gem_rainbow_eco") as GameObject;

		}
		else
		{
			pfBlocks[6] = Resources.Load("INGame/fx_gem_rainbow") as GameObject;
			pfBlocks[7] = Resources.Load("INGame/fx_gem_rainbow_2") as GameObject;

		}
		// Passing null takes the map's gem list; this re-rolls gems waiting in row 8, so
		// Initialize must already have run.
		SetGems(null);
	}

	/// <summary>
	/// Resets every cell to empty, turns the map's marked cells into holes and places the starting
	/// gems.
	/// </summary>
	public void CreateField()
	{
		short[,] fieldData = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.fieldData;
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				// Every cell is cleared first, so holes from a previous layout do not carry over.
				fieldBlocks[x, y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NONE);
				fieldBlocks[x, y].setElement(ELEMENT.NONE);
			}
		}
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				// fieldData is read as [row, column] with its first row at the top; 8 - y flips
				// it, so fieldData[8, 3] == 1 makes cell (3, 0) a hole.
				if (fieldData[8 - y, x] == 1)
				{
					fieldBlocks[x, y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
				}
			}
		}
		int count = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets.Count;
		for (int i = 0; i < count; i++)
		{
			int x = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[i].x;
			int y = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[i].y;
			// Starting gems use the same weighted roll as refills and are drawn independently, so
			// the opening board can already hold groups of three.
			int element = get_element();
			// Offset, direction and motion are zeroed before the status becomes IDLE so the gem
			// rests exactly on its cell.
			fieldBlocks[x, y].SetOffset(new Vector2(0f, 0f));
			fieldBlocks[x, y].setDir(0);
			fieldBlocks[x, y].vel = 0f;
			fieldBlocks[x, y].mov = 0f;
			fieldBlocks[x, y].setElement((ELEMENT)element);
			fieldBlocks[x, y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE);
			CreateBlockObject(x, y, element, new Vector2(0f, 0f));
		}
	}

	/// <summary>
	/// Rebinds a cell to a new gem: a fresh uid, the element, screen and world positions, and its
	/// effect object. distance shifts the drawn position, as OrderNewBlock does to start a gem one
	/// row higher.
	/// </summary>
	public BlockObject CreateBlockObject(int GridX, int GridY, int element, Vector2 distance, bool MultiGem2 = false)
	{
		int x = GridX;
		int y = GridY;
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		BlockObject blockObject = fieldBlocks[x, y];
		// The old effect object is released first so a cell never holds two.
		blockObject.ReleaseBindObject();
		// forceGem is keyed by the uid about to be assigned: with forceGem {5: 2} and blockUID at
		// 5, this block gets element 2 and blockUID becomes 6; both branches increment blockUID
		// exactly once.
		if (forceGem.Count > 0)
		{
			if (forceGem.ContainsKey(blockUID))
			{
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
		// Example: offset_x 10, bwidth 100, x 2 and no distance give a cell origin of 210 and a
		// centre of 260 on the x axis.
		Vector2 cellOrigin = new Vector2(instance.offset_x + x * instance.bwidth + distance.x, instance.offset_y + y * instance.bheight + distance.y);
		blockObject.position2D = cellOrigin + new Vector2(0.5f * instance.bwidth, 0.5f * instance.bheight);
		blockObject.position3D = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(new Vector3(blockObject.position2D.x, blockObject.position2D.y, 0f));
		GameObject prefab = null;
		// Only element 6 with MultiGem2 uses slot 7 plus the extra PfEffect[8] object; any other
		// element uses its own slot, and a null slot leaves the cell with no effect object.
		if (element == 6 && MultiGem2)
		{
			prefab = pfBlocks[7];
		}
		if (prefab != null)
		{
			blockObject.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, prefab);
			blockObject.gem_effect.transform.localPosition = instance.getLocalPosition(x, y);
			GameObject extraEffect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, field.EffectManager.PfEffect[8]);
			extraEffect.transform.localPosition = instance.getLocalPosition(x, y);
		}
		else
		{
			if (pfBlocks[element] != null)
			{
				blockObject.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfBlocks[element]);
				blockObject.gem_effect.transform.localPosition = instance.getLocalPosition(x, y);
			}
		}
		// Multi gems also get their burst and default special power here.
		CheckCreateEffectMulti(x, y, blockObject, (ELEMENT)element);
		return blockObject;
	}

	public override void OnRestoreData(PlayData data)
	{
		PlayData._PUZZLE_INFO puzzleInfo = data.RESUME_INFO.PUZZLE_INFO;
		// Without puzzle info nothing is restored, not even blockUID.
		if (puzzleInfo == null)
		{
			return;
		}
		// The saved rate list doubles as the flag that a color boost was running when the game was
		// saved.
		if (puzzleInfo.colorDropUpRateData != null)
		{
			colorDropUpSurplusTurn = puzzleInfo.colorDropUpSurplusTurn;
			colorDropUpSurplusMaxTurn = puzzleInfo.colorDropUpSurplusMaxTurn;
			ColorDropUpResultElementList = puzzleInfo.colorDropUpResultElementList;
			ColorDropUpTargetElementList = puzzleInfo.colorDropUpTargetElementList;
			colorDropUpRateData = new GameSystemData.GemElementRate();
			for (int i = 0; i < puzzleInfo.colorDropUpRateData.Count; i++)
			{
				colorDropUpRateData.rate[i] = (float)puzzleInfo.colorDropUpRateData[i];
			}
		}
		// New blocks continue numbering where the saved game stopped, so forceGem keys and
		// FindBlock lookups keep pointing at the same blocks.
		blockUID = data.RESUME_INFO.blockUID;
	}

	public override void OnWriteData(PlayData data)
	{
		PlayData._PUZZLE_INFO puzzleInfo = data.RESUME_INFO.PUZZLE_INFO;
		// Mirrors OnRestoreData: the boost fields are written only while a rate table exists, and
		// the element lists are stored as the same list objects.
		if (ColorDropUpRateData != null)
		{
			puzzleInfo.colorDropUpSurplusTurn = colorDropUpSurplusTurn;
			puzzleInfo.colorDropUpSurplusMaxTurn = colorDropUpSurplusMaxTurn;
			puzzleInfo.colorDropUpResultElementList = ColorDropUpResultElementList;
			puzzleInfo.colorDropUpTargetElementList = ColorDropUpTargetElementList;
			puzzleInfo.colorDropUpRateData = new List<double>();
			// Rates are widened from float to double for the save format and narrowed back on
			// restore.
			foreach (float rate in ColorDropUpRateData.rate)
			{
				puzzleInfo.colorDropUpRateData.Add(rate);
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
		// Gems already waiting in row 8 are re-rolled so the next spawns follow the new pool.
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
			// Row 8 is hidden, so a multi gem there gets no burst and an inactive effect, but its
			// special power is still reset.
			bool visible = GridY < 8;
			if (visible)
			{
				Vector3 gridScreenToWorldPoint = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(GridX, GridY);
				SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.RAINBOW_DROP, gridScreenToWorldPoint, ELEMENT.WHITE);
			}
			block.specialPow = SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboDefaultPow;
			block.ActiveEffect(visible);
		}
	}

	public int get_element()
	{
		if (Gems == null)
		{
			Gems = SingletonMonoBehaviour<RootController>.Instance.mapData.Gems;
		}
		List<ELEMENT> elements = Gems;
		float[] rates = GemAppearRates;
		// The boost replaces both the element list and the weights; AddTurn counts its turns down
		// to zero.
		if (colorDropUpSurplusTurn > 0 && ColorDropUpRateData != null)
		{
			elements = ColorDropUpResultElementList;
			rates = ColorDropUpRateData.rate;
		}
		int count = elements.Count;
		// With an empty list the rates are ignored; the integer Random.Range excludes its upper
		// bound, so this returns 0 to 4.
		if (count <= 0)
		{
			return Random.Range(0, 5);
		}
		// Weighted roll by cumulative sum. Example: elements 0, 1, 2 with weights 0.5, 0.3, 0.2
		// give a total of 1.0; a roll of 0.6 passes 0.5 but not 0.8, so element 1 is returned.
		float total = 0f;
		for (int i = 0; i < count; i++)
		{
			total += rates[(int)elements[i]];
		}
		float roll = Random.value * total;
		total = 0f;
		for (int j = 0; j < count; j++)
		{
			total += rates[(int)elements[j]];
			if (roll < total)
			{
				return (int)elements[j];
			}
		}
		// Reached when the roll equals the total (Random.value can return 1) or every weight is
		// zero.
		return (int)elements[count - 1];
	}

	/// <summary>
	/// Recomputes the cell's screen and world position with no offset; its effect object is not
	/// moved.
	/// </summary>
	public void UpdateBlockPosition(int x, int y)
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		BlockObject blockObject = fieldBlocks[x, y];
		Vector2 cellOrigin = new Vector2(instance.offset_x + x * instance.bwidth, instance.offset_y + y * instance.bheight);
		blockObject.position2D = cellOrigin + new Vector2(0.5f * instance.bwidth, 0.5f * instance.bheight);
		blockObject.position3D = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(new Vector3(blockObject.position2D.x, blockObject.position2D.y, 0f));
	}

	/// <summary>
	/// Replaces a cell's effect object without assigning a new uid. With combo set, the prefab one
	/// slot past the element is used, so element 6 takes pfBlocks[7].
	/// </summary>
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
				blockObject.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfBlocks[element+1]);
			}
			blockObject.gem_effect.transform.localPosition = instance.getLocalPosition(x, y);
		}
		CheckCreateEffectMulti(x, y, blockObject, (ELEMENT)element);
	}

	/// <summary>
	/// Rebuilds the SELECTED flag from the field's selection list, which makes selList the only
	/// source of that flag.
	/// </summary>
	private void UpdateBlockList()
	{
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				fieldBlocks[x, y].Clear(BlockObject.BLOCK_STATUS.BLOCK_SELECTED);
			}
		}
		foreach (BlockObject selected in SingletonMonoBehaviour<GameSystem>.Instance.field.selList)
		{
			selected.Set(BlockObject.BLOCK_STATUS.BLOCK_SELECTED);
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
		// Hole cells keep BLOCK_NOBLOCK, so releasing a hole never turns it into an empty cell
		// that could be refilled.
		if (fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK) == false)
		{
			fieldBlocks[x, y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NONE);
		}
		blockObject.setMoveTo(null);
		blockObject.ReleaseBindObject();
	}

	/// <summary>
	/// Places a cell's gem at its cell centre plus distance; with bSetField the distance is also
	/// stored as the cell's offset.
	/// </summary>
	public void SetPositionBlockObject(int x, int y, Vector2 distance, bool bSetField = false)
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		Vector2 cellOrigin = new Vector2(instance.offset_x + x * instance.bwidth + distance.x, instance.offset_y + y * instance.bheight + distance.y);
		BlockObject blockObject = fieldBlocks[x, y];
		blockObject.position2D = cellOrigin + new Vector2(0.5f * instance.bwidth, 0.5f * instance.bheight);
		blockObject.position3D = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(new Vector3(blockObject.position2D.x, blockObject.position2D.y, 0f));
		if (bSetField)
		{
			blockObject.SetOffset(distance);
		}
		// The bound effect object moves by half the distance.
		Vector2 effectPosition = instance.getLocalPosition(x, y) + distance / 2f;
		blockObject.MoveEffect(effectPosition);
		// Effects are shown only in rows 0 to 7; row 8 stays hidden.
		bool active = y < 8;
		blockObject.ActiveEffect(active);
	}

	/// <summary>
	/// Performs one reserved move: the gem's bound object, element, item flag, speed, uid and
	/// special power go to the destination, which starts in MOVE status and drawn over the source
	/// cell.
	/// </summary>
	private void MoveBlock(int dst_x, int dst_y, int src_x, int src_y)
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		// dir is the source column minus the destination column, so -1, 0 or 1; for example a move
		// from (3, 5) to (2, 4) gives dir 1.
		int dir = src_x - dst_x;
		fieldBlocks[dst_x, dst_y].MoveBindObject(fieldBlocks[src_x, src_y]);
		Vector2 offset = fieldBlocks[src_x, src_y].GetOffset();
		offset.x += (float)dir * instance.bwidth;
		// The offset is the destination's distance from the source, one row up and dir columns to
		// the side. UpdateMovingBlock shrinks it to zero to animate the fall.
		offset.y += instance.bheight;
		fieldBlocks[dst_x, dst_y].SetOffset(offset);
		// Only the item bit survives the move; every other source flag is dropped.
		BlockObject.BLOCK_STATUS itemStatus = fieldBlocks[src_x, src_y].getStatus() & BlockObject.BLOCK_STATUS.BLOCK_ITEM;
		fieldBlocks[dst_x, dst_y].setElement(fieldBlocks[src_x, src_y].getElement());
		fieldBlocks[dst_x, dst_y].setStatus(BlockObject.BLOCK_STATUS.BLOCK_MOVE | itemStatus);
		fieldBlocks[dst_x, dst_y].setDir(dir);
		// vel is carried over so a block falling through several cells keeps its speed.
		fieldBlocks[dst_x, dst_y].vel = fieldBlocks[src_x, src_y].vel;
		fieldBlocks[dst_x, dst_y].setReserved(null);
		fieldBlocks[dst_x, dst_y].uid = fieldBlocks[src_x, src_y].uid;
		fieldBlocks[dst_x, dst_y].specialPow = fieldBlocks[src_x, src_y].specialPow;
		fieldBlocks[dst_x, dst_y].select_count = 0;
		// The source keeps its own reservation, because in a falling chain it is also the
		// destination of the block above.
		BlockObject reserved = fieldBlocks[src_x, src_y].getReserved();
		fieldBlocks[src_x, src_y].InitParam();
		fieldBlocks[src_x, src_y].setReserved(reserved);
		BlockObject blockObject = fieldBlocks[dst_x, dst_y];
		// Because the offset points back at the source, the gem is first drawn where it was and
		// UpdateMovingBlock slides it home.
		Vector2 cellOrigin = new Vector2(instance.offset_x + dst_x * instance.bwidth + blockObject.offset.x, instance.offset_y + dst_y * instance.bheight + blockObject.offset.y);
		blockObject.position2D = cellOrigin + new Vector2(0.5f * instance.bwidth, 0.5f * instance.bheight);
		blockObject.position3D = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(new Vector3(blockObject.position2D.x, blockObject.position2D.y, 0f));
	}

	/// <summary>
	/// A block may start a move only when its status compares Equal to IDLE or IDLE|ITEM and it has
	/// no pending destination.
	/// </summary>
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

	/// <summary>
	/// A cell counts as free when it is empty and unreserved, or when its block is already
	/// scheduled to leave and nothing else has claimed it.
	/// </summary>
	private bool isMvBlock_Space(int x, int y)
	{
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

	/// <summary>
	/// Only records the intent on both cells; nothing moves until StartMoveBlock.
	/// </summary>
	private void MvBlock_Move(int sx, int sy, int dx, int dy)
	{
		fieldBlocks[dx, dy].setReserved(fieldBlocks[sx, sy]);
		fieldBlocks[sx, sy].setMoveTo(fieldBlocks[dx, dy]);
	}

	/// <summary>
	/// Scans column x upward from sy and downward from sy - 1, each direction stopping at the first
	/// hole or lock, and returns true if any cell in that run is reserved or moving.
	/// </summary>
	private bool isMVBlock_ReservedLine(int x, int sy)
	{
		for (int y = sy; y < 9; y++)
		{
			if (fieldBlocks[x, y].getReserved() != null)
			{
				return true;
			}
			if (isMvBlock_Move(x, y))
			{
				return true;
			}
			if (isMvBlock_Lock(x, y))
			{
				break;
			}
		}
		for (int y = sy - 1; y >= 0; y--)
		{
			if (fieldBlocks[x, y].getReserved() != null)
			{
				return true;
			}
			if (isMvBlock_Move(x, y))
			{
				return true;
			}
			if (isMvBlock_Lock(x, y))
			{
				break;
			}
		}
		return false;
	}

	/// <summary>
	/// Reserves this step's falls, first straight down and then diagonal, and resets the speed of
	/// blocks that stay put.
	/// </summary>
	public void CheckMoveBlock()
	{
		int columnCount = 7;
		int rowCount = 9;
		// Straight falls go bottom row upward: once a block is reserved to leave, isMvBlock_Space
		// treats its cell as free, so the block above is reserved in the same pass and a whole
		// column drops together.
		for (int y = 1; y < rowCount; y++)
		{
			for (int x = 0; x < columnCount; x++)
			{
				if (isMvBlock_Ready(x, y) && isMvBlock_Space(x, y - 1))
				{
					MvBlock_Move(x, y, x, y - 1);
				}
			}
		}
		// Alternating the scan direction between calls keeps diagonal slides from always favouring
		// one side.
		BlockFallFlag = BlockFallFlag ^ 1;
		List<int>[] slideSources = new List<int>[columnCount];
		for (int x = 0; x < columnCount; x++)
		{
			slideSources[x] = new List<int>();
		}
		// Diagonal slides go from the top row down; each row collects its candidates per target
		// before any is reserved, so one target is claimed once.
		for (int y = rowCount - 1; y > 0; y--)
		{
			for (int x = 0; x < columnCount; x++)
			{
				slideSources[x].Clear();
			}
			for (int step = 0; step < columnCount; step++)
			{
				// With BlockFallFlag 0 columns go left to right, otherwise right to left, which
				// also sets the order of entries in slideSources.
				int x = ((BlockFallFlag == 0) ? step : (columnCount - 1 - step));
				if (!isMvBlock_Ready(x, y))
				{
					continue;
				}
				bool moveLeft = false;
				bool moveRight = false;
				bool leftSettled = false;
				bool rightSettled = false;
				// A side counts as settled when nothing in the neighbouring column's run is
				// reserved or moving, so a slide does not cut into a column that is still filling.
				if (x > 0 && !isMVBlock_ReservedLine(x - 1, y))
				{
					leftSettled = true;
				}
				if (x < columnCount - 1 && !isMVBlock_ReservedLine(x + 1, y))
				{
					rightSettled = true;
				}
				// Row 8 is excluded, so blocks in the spawn row only ever fall straight.
				if (y < rowCount - 1)
				{
					// Nothing can land on this block when the cell above is a lock or free, so
					// both settled sides open; a locked neighbour in the same row opens that side
					// even if unsettled.
					if (isMvBlock_Lock(x, y + 1) || isMvBlock_Space(x, y + 1))
					{
						if (leftSettled)
						{
							moveLeft = true;
						}
						if (rightSettled)
						{
							moveRight = true;
						}
					}
					if (x > 0 && isMvBlock_Lock(x - 1, y))
					{
						moveLeft = true;
						if (rightSettled)
						{
							moveRight = true;
						}
					}
					if (x < columnCount - 1 && isMvBlock_Lock(x + 1, y))
					{
						moveRight = true;
						if (leftSettled)
						{
							moveLeft = true;
						}
					}
					// Items may slide to either side without the settled checks.
					if (isMvBlock_Item(x, y))
					{
						if (x > 0)
						{
							moveLeft = true;
						}
						if (x < columnCount - 1)
						{
							moveRight = true;
						}
					}
				}
				// Whatever was allowed, a side is dropped unless the cell diagonally below it is
				// free.
				if (x > 0 && !isMvBlock_Space(x - 1, y - 1))
				{
					moveLeft = false;
				}
				if (x < columnCount - 1 && !isMvBlock_Space(x + 1, y - 1))
				{
					moveRight = false;
				}
				// When both sides are open, the dirSwitch of the cell directly below picks the
				// side and flips, so successive blocks alternate left and right.
				if (moveLeft && moveRight)
				{
					if (fieldBlocks[x, y - 1].dirSwitch == 0)
					{
						slideSources[x - 1].Add(x);
					}
					else
					{
						slideSources[x + 1].Add(x);
					}
					fieldBlocks[x, y - 1].dirSwitch ^= 1;
				}
				else if (moveLeft)
				{
					slideSources[x - 1].Add(x);
				}
				else if (moveRight)
				{
					slideSources[x + 1].Add(x);
				}
			}
			// slideSources[target] lists the source columns that want to slide into that target. With two
			// candidates, an item block takes the cell. Otherwise dirSwitch picks one, so one
			// target never gets two gems.
			int chosen = 0;
			for (int target = 0; target < columnCount; target++)
			{
				// A target is fed only from columns target - 1 and target + 1, so it never has
				// more than two candidates; index 0 is whichever was scanned first.
				switch (slideSources[target].Count)
				{
				case 1:
					MvBlock_Move(slideSources[target][0], y, target, y - 1);
					// Flipping the target's dirSwitch after each use makes the next contest for
					// that cell go the other way.
					fieldBlocks[target, y - 1].dirSwitch ^= 1;
					break;
				case 2:
					chosen = fieldBlocks[target, y - 1].dirSwitch;
					if (fieldBlocks[slideSources[target][0], y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM))
					{
						chosen = 0;
					}
					// If both candidates are items, this later check wins and the second candidate
					// takes the cell.
					if (fieldBlocks[slideSources[target][1], y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM))
					{
						chosen = 1;
					}
					MvBlock_Move(slideSources[target][chosen], y, target, y - 1);
					fieldBlocks[target, y - 1].dirSwitch ^= 1;
					break;
				}
			}
		}
		// Blocks left at rest lose their fall speed; blocks reserved to move are not Ready and
		// keep it, so MoveBlock passes the speed on.
		for (int x = 0; x < columnCount; x++)
		{
			for (int y = 0; y < rowCount; y++)
			{
				if (isMvBlock_Ready(x, y))
				{
					fieldBlocks[x, y].vel = 0f;
					fieldBlocks[x, y].mov = 0f;
					// bound_se is raised by UpdateMovingBlock on each landing; the Fall sound
					// plays once for it and is skipped in the hidden row 8.
					if (fieldBlocks[x, y].bound_se > 0)
					{
						fieldBlocks[x, y].bound_se = 0;
						if (y < rowCount - 1)
						{
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Fall", 0);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes item blocks that reached the bottom: per column it checks row 0, or rows 0 and 1
	/// while InGameGoddess is true, skips holes, and stops at the first real cell.
	/// </summary>
	public void CheckItemBlock()
	{
		for (int x = 0; x < 7; x++)
		{
			for (int checkRows = (SingletonMonoBehaviour<GameSystem>.Instance.field.InGameGoddess() ? 2 : 1), y = 0; y < checkRows; y++)
			{
				// Only an item at rest, status exactly IDLE|ITEM, counts; the enemy attack manager
				// is told before the cell is released.
				if (fieldBlocks[x, y].Equal(BlockObject.BLOCK_STATUS.BLOCK_IDLE | BlockObject.BLOCK_STATUS.BLOCK_ITEM))
				{
					SingletonMonoBehaviour<GameSystem>.Instance.field.enemy_atk_manager.CheckFieldBottom(x, y);
					ReleaseBlockObject(x, y);
					break;
				}
				else if (!fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Carries out every reservation and reports whether anything moved. Rows are visited bottom
	/// up, so in a falling column each cell copies its source before that source is overwritten by
	/// the block above it.
	/// </summary>
	public bool StartMoveBlock()
	{
		bool result = false;
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				BlockObject source = fieldBlocks[x, y].getReserved();
				if (source != null)
				{
					MoveBlock(x, y, source.GetX(), source.GetY());
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Advances every moving block by one frame and reports whether any block is still moving.
	/// </summary>
	public bool UpdateMovingBlock()
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		bool result = false;
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				BlockObject blockObject = fieldBlocks[x, y];
				if (blockObject.Test(BlockObject.BLOCK_STATUS.BLOCK_MOVE))
				{
					Vector2 offset = blockObject.GetOffset();
					// Example with getMulTime 1: mov goes 0.05, 0.15, 0.30, 0.50, 0.70, 0.90, then
					// 1.0 once vel reaches its 0.2 cap. The offset is multiplied by 1 - mov every
					// frame, so it shrinks faster than mov alone and reaches zero exactly when mov
					// is 1.
					blockObject.vel += BlockFallGravity;
					blockObject.vel = Mathf.Min(blockObject.vel, BlockFallVelMax);
					blockObject.mov += blockObject.vel;
					// A getMulTime below 1 adds to mov every frame, so the fall completes sooner.
					blockObject.mov += 1f - SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime();
					blockObject.mov = Mathf.Clamp(blockObject.mov, 0f, 1f);
					offset *= 1f - blockObject.mov;
					// Only y is tested; the x offset of a diagonal move shrinks by the same factor
					// and is zeroed with it.
					if (offset.y <= 0f)
					{
						offset.x = 0f;
						offset.y = 0f;
						blockObject.setDir(0);
						blockObject.setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE | (blockObject.getStatus() & BlockObject.BLOCK_STATUS.BLOCK_ITEM));
						SetPositionBlockObject(x, y, offset, bSetField: true);
						blockObject.mov = 0f;
						blockObject.bound_l = 0f;
						// The landing speed seeds the bounce: with bheight 100 and vel 0.2,
						// bound_v is -6, which DrawUpdate turns into a small hop.
						blockObject.bound_v = instance.bheight * blockObject.vel * (0f - BlockBoundE);
						blockObject.select_count = 0;
						blockObject.bound_se++;
					}
					else
					{
						SetPositionBlockObject(x, y, offset, bSetField: false);
					}
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Spawns a gem in each row-8 cell whose status is exactly BLOCK_NONE and reports whether any
	/// spawned.
	/// </summary>
	public bool OrderNewBlock()
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		bool result = false;
		int spawnRow = 8;
		for (int x = 0; x < 7; x++)
		{
			if (fieldBlocks[x, spawnRow].Equal(BlockObject.BLOCK_STATUS.BLOCK_NONE))
			{
				int element = get_element();
				// The GEM_WL debug flag replaces the roll with element 0 or 5 at even odds.
				if (SaveData.TestDebugFlag(SaveData.DEBUG_FLAG.GEM_WL))
				{
					element = (Random.Range(0, 2) == 0 ? 0 : 5);
				}
				// The gem is created one row above its cell; with mov already at 1, the next
				// UpdateMovingBlock normally scales that offset to zero and settles it in row 8,
				// from where CheckMoveBlock can let it fall.
				CreateBlockObject(x, spawnRow, element, new Vector2(0f, instance.bheight));
				fieldBlocks[x, spawnRow].SetOffset(new Vector2(0f, instance.bheight));
				fieldBlocks[x, spawnRow].setDir(0);
				fieldBlocks[x, spawnRow].vel = BlockFallVelMax;
				fieldBlocks[x, spawnRow].mov = 1f;
				fieldBlocks[x, spawnRow].setStatus(BlockObject.BLOCK_STATUS.BLOCK_MOVE);
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Decides whether a cell joins a same-element group: within rows 0 to 7, the same element (or
	/// a multi gem when allowed), at rest, not an item or lock unless enemy-marked, and not yet
	/// visited.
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
	/// Depth-first eight-way flood fill that appends packed coordinates to blockList and marks each
	/// cell with findFlag 0. The start cell is always added, even when it cannot expand, so a busy
	/// or empty cell forms a group of one. Because elem stays the start cell's element, a group
	/// started on a multi gem gathers only multi gems. Example: reds at (0, 0), (1, 1) and (2, 2)
	/// join diagonally into one group of three.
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
	/// Stamps the group size into every member's findFlag, so afterwards each visited cell records
	/// the size of its group, 1 for a lone cell.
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
	/// -1 means unvisited; every findFlag search in this class must start from this state.
	/// </summary>
	public void ClearFindFlag()
	{
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				fieldBlocks[x, y].findFlag = -1;
			}
		}
	}

	/// <summary>
	/// Like CheckSame, but any element passes and enemy-marked items or locks are still refused, so
	/// it finds regions of selectable gems of any color.
	/// </summary>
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

	/// <summary>
	/// Same flood fill as TraverseSameBlock, driven by CheckSelectEnable.
	/// </summary>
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
	/// Returns true if any same-element group of three or more exists in rows 0 to 7. Each
	/// unvisited cell starts a flood and its group size is stamped, leaving findFlag ready for
	/// ChangeBlock_One. A multi gem is counted only in the first group that reaches it, because
	/// visited cells are skipped.
	/// </summary>
	public bool CheckDeleteBlock()
	{
		ClearFindFlag();
		bool result = false;
		List<int> blockList = new List<int>();
		for (int y = 0; y < 8; y++)
		{
			for (int x = 0; x < 7; x++)
			{
				if (fieldBlocks[x, y].findFlag == -1)
				{
					blockList.Clear();
					TraverseSameBlock(ref blockList, x, y, fieldBlocks[x, y].getElement());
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
	/// Recolors one settled, unlocked, non-item gem in rows 0 to 7 and rebuilds it through
	/// CreateBlockObject, which also gives it a new uid. Returns false if out of range, already
	/// that element (unless is_ignore_elem), not idle, or an item or lock.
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

	/// <summary>
	/// Changes only the element, keeping uid, position and effect object. Only the column is
	/// range-checked, so y must already lie within 0 to 8. Non-multi gems need no new object, since
	/// DrawUpdate picks the renderer from the element every frame.
	/// </summary>
	public bool ChangeBlockElementOnly(int x, int y, ELEMENT elem)
	{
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
		// Dust is protected only while the shuffle skill runs.
		if (SingletonMonoBehaviour<GameSystem>.Instance.field.b_skill_shuffle && blockObject.getElement().IsDust())
		{
			return false;
		}
		// A cell already reserved as a fall destination is left alone.
		if (blockObject.getReserved() != null)
		{
			return false;
		}
		blockObject.setElement(elem);
		if (elem.IsMulti())
		{
			blockObject.gem_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfBlocks[(int)elem]);
			blockObject.gem_effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
			CheckCreateEffectMulti(x, y, blockObject, elem);
		}
		return true;
	}

	/// <summary>
	/// Same as ChangeBlock except that an enemy-marked item or lock may still be changed, and the
	/// element must always differ.
	/// </summary>
	public bool ChangeBlockMulti(int GridX, int GridY, ELEMENT elem)
	{
		int x = GridX;
		int y = GridY;
		if (x < 0 || x > 6 || y < 0 || y >= 8)
		{
			return false;
		}
		if (fieldBlocks[x, y].getElement() == elem)
		{
			return false;
		}
		if (!fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
		{
			return false;
		}
		if (fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_LOCK) && !fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_MARKED))
		{
			return false;
		}
		fieldBlocks[x, y].setElement(elem);
		CreateBlockObject(x, y, (int)elem, new Vector2(0f, 0f));
		return true;
	}

	/// <summary>
	/// Tries to create one playable group: it recolors a neighbour of a two-gem group to match it,
	/// and failing that recolors three connected selectable gems to one random element.
	/// </summary>
	public bool ChangeBlock_One()
	{
		// The integer Random.Range excludes its upper bound, so the scan starts in columns 0 to 5
		// and wraps with % 7.
		int startX = Random.Range(0, 6);
		for (int y = 0; y < 8; y++)
		{
			for (int step = 0; step < 7; step++)
			{
				int x = (startX + step) % 7;
				// findFlag holds group sizes only if CheckDeleteBlock ran just before; after
				// ClearFindFlag it is -1 everywhere and this loop finds nothing.
				if (fieldBlocks[x, y].findFlag == 2)
				{
					// Neighbours are tried left, right, the three below, then the three above;
					// ChangeBlock refuses one that already has the pair's element, turning the
					// pair into a group of three on the first success.
					if (ChangeBlock(x - 1, y, fieldBlocks[x, y].getElement()))
					{
						return true;
					}
					if (ChangeBlock(x + 1, y, fieldBlocks[x, y].getElement()))
					{
						return true;
					}
					if (ChangeBlock(x - 1, y - 1, fieldBlocks[x, y].getElement()))
					{
						return true;
					}
					if (ChangeBlock(x, y - 1, fieldBlocks[x, y].getElement()))
					{
						return true;
					}
					if (ChangeBlock(x + 1, y - 1, fieldBlocks[x, y].getElement()))
					{
						return true;
					}
					if (ChangeBlock(x - 1, y + 1, fieldBlocks[x, y].getElement()))
					{
						return true;
					}
					if (ChangeBlock(x, y + 1, fieldBlocks[x, y].getElement()))
					{
						return true;
					}
					if (ChangeBlock(x + 1, y + 1, fieldBlocks[x, y].getElement()))
					{
						return true;
					}
				}
			}
		}
		// FindBlock_Three clears findFlag itself. Its list is in flood-fill order, where each cell
		// touches an earlier one, so the first three entries are connected.
		List<int> blockList = new List<int>();
		if (FindBlock_Three(ref blockList) && 3 <= blockList.Count)
		{
			ELEMENT element = ElementUtil.GetRandom();
			// ignoreElem lets cells already of the chosen element pass; the method returns true
			// even if ChangeBlock refuses some of the three.
			bool ignoreElem = true;
			for (int i = 0; i < 3; i++)
			{
				int x = BlockObject.UnPackedX(blockList[i]);
				int y = BlockObject.UnPackedY(blockList[i]);
				ChangeBlock(x, y, element, ignoreElem);
			}
			return true;
		}
		return false;
	}

	public void DrawUpdate()
	{
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		// Selection flags are rebuilt first so the SELECTED tests further down see this frame's
		// selection.
		UpdateBlockList();
		Vector3 lightPosition = SingletonMonoBehaviour<RootViewController>.Instance.AxisLight.transform.position;
		BlockObject.BLOCK_STATUS noBlock = BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK;
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 8; y++)
			{
				BlockObject blockObject = fieldBlocks[x, y];
				if (blockObject.Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE))
				{
					// Example: bound_v -6 drops bound_l to -6, gravity makes the speed -6.5, and
					// the rebound resets bound_l to 0 with speed 1.95; the gem then rises to about
					// 4.8 and falls back, and each smaller rebound repeats until bound_l stays
					// within 0.2.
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
							float bounceSpeed = Mathf.Abs(blockObject.bound_v);
							if (blockObject.bound_l < 0f)
							{
								blockObject.bound_l = 0f;
								blockObject.bound_v = bounceSpeed * BlockBoundE;
							}
						}
						Vector2 bounceOffset = new Vector2(0f, blockObject.bound_l);
						SetPositionBlockObject(x, y, bounceOffset, bSetField: false);
					}
					// fixed_count counts frames at rest, capped at 10, and resets to 0 whenever
					// the block is not idle.
					blockObject.fixed_count = Mathf.Min(blockObject.fixed_count + 1, 10);
				}
				else
				{
					blockObject.fixed_count = 0;
				}
				// Multi gems above the default power show a label of 1 + specialPow * dmgRateCombo
				// to one decimal; specialPow 3 with a rate of 0.1 shows 1.3. The label object is
				// created once and then repositioned every frame.
				if (blockObject.element == ELEMENT.MULTI && blockObject.specialPow > field.ComboCtx.ComboDefaultPow)
				{
					if (blockObject.combo_number == null)
					{
						blockObject.combo_number = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, field.EffectManager.PfEffect[3]);
						MenuUtil.SetLayer(blockObject.combo_number, field.EffectManager.PfEffect[3].layer);
						blockObject.combo_number.GetComponent<Animator>().SetBool("active", value: true);
					}
					float multiplier = 1 + blockObject.specialPow * SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo;
					MenuUtil.LabelText(blockObject.combo_number, "combo_num", multiplier.ToString("f1"), false);
					blockObject.combo_number.transform.localPosition = instance.getLocalPosition(blockObject.GetX(), blockObject.GetY()) + blockObject.GetOffset();
				}
			}
		}
		// With no selection, or outside INPUT, every cell in rows 0 to 7 is unmarked.
		if (field.selList.Count <= 0 || field.GameStatus != GameFieldObject.GAME_STATUS.INPUT)
		{
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 7; x++)
				{
					fieldBlocks[x, y].Clear(BlockObject.FIELD_STATUS.MARKED);
				}
			}
		}
		else
		{
			BlockObject lastSelected = field.selList[field.selList.Count - 1];
			// When MultiTestOnly is true, everything but multi gems and holes is marked.
			if (field.MultiTestOnly())
			{
				for (int y = 0; y < 8; y++)
				{
					for (int x = 0; x < 7; x++)
					{
						if (fieldBlocks[x, y].getElement() == ELEMENT.MULTI || fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
						{
							fieldBlocks[x, y].Clear(BlockObject.FIELD_STATUS.MARKED);
						}
						else
						{
							fieldBlocks[x, y].Set(BlockObject.FIELD_STATUS.MARKED);
						}
					}
				}
			}
			else
			{
				// Otherwise cells whose element ElementUtil.Equal matches the last selected gem
				// stay unmarked, and holes are never marked.
				for (int y = 0; y < 8; y++)
				{
					for (int x = 0; x < 7; x++)
					{
						if (ElementUtil.Equal(lastSelected.getElement(), fieldBlocks[x, y].getElement()) || fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
						{
							fieldBlocks[x, y].Clear(BlockObject.FIELD_STATUS.MARKED);
						}
						else
						{
							fieldBlocks[x, y].Set(BlockObject.FIELD_STATUS.MARKED);
						}
					}
				}
			}
			// Selected gems with BLOCK_CONNECT are unmarked whatever their element.
			for (int i = 0; i < field.selList.Count; i++)
			{
				if (field.selList[i].Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT))
				{
					field.selList[i].Clear(BlockObject.FIELD_STATUS.MARKED);
				}
			}
		}
		// fieldBlackMask, or an enemy attack check that does not change the field, marks every
		// cell and overrides the selection result.
		bool maskAll = fieldBlackMask;
		switch (field.GameStatus)
		{
		case GameFieldObject.GAME_STATUS.ENEMY_ATK_CHECK:
			if (field.enemy_atk_manager != null && field.enemy_atk_manager.IsChangeField() == false)
			{
				maskAll = true;
			}
			break;
		}
		if (maskAll)
		{
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 7; x++)
				{
					fieldBlocks[x, y].Set(BlockObject.FIELD_STATUS.MARKED);
				}
			}
		}
		// During an in-game event in INPUT, every cell is marked except those listed in
		// HilightBlocks.
		if (SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent && field.GameStatus == GameFieldObject.GAME_STATUS.INPUT)
		{
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 7; x++)
				{
					fieldBlocks[x, y].Set(BlockObject.FIELD_STATUS.MARKED);
				}
			}
			foreach (int hilightBlock in field.HilightBlocks)
			{
				fieldBlocks[BlockObject.UnPackedX(hilightBlock), BlockObject.UnPackedY(hilightBlock)].Clear(BlockObject.FIELD_STATUS.MARKED);
			}
		}
		if (!RootViewController.LockAspect)
		{
			// Positions depend on the screen mapping, so a change in the height ratio recomputes
			// every non-empty cell in rows 0 to 7, keeping its offset.
			float aspect = (float)Screen.height / (float)RootViewController.screenHeight;
			if (calc_aspect_gem != aspect)
			{
				calc_aspect_gem = aspect;
				for (int x = 0; x < 7; x++)
				{
					for (int y = 0; y < 8; y++)
					{
						BlockObject blockObject = fieldBlocks[x, y];
						if (blockObject.element != ELEMENT.NONE)
						{
							Vector2 cellOrigin = new Vector2(instance.offset_x + x * instance.bwidth + blockObject.offset.x, instance.offset_y + y * instance.bheight + blockObject.offset.y);
							blockObject.position2D = cellOrigin + new Vector2(0.5f * instance.bwidth, 0.5f * instance.bheight);
							blockObject.position3D = field.CamNGUI.ScreenToWorldPoint(new Vector3(blockObject.position2D.x, blockObject.position2D.y, 0f));
						}
					}
				}
			}
		}
		float left = instance.offset_x;
		float bottom = instance.offset_y;
		float right = instance.offset_x + 7f * instance.bwidth;
		// The top edge spans 9 rows, so the background layers also cover the spawn row.
		float top = instance.offset_y + 9f * instance.bheight;
		if (ancLB_x != left || ancLB_y != bottom || ancRT_x != right || ancRT_y != top)
		{
			ancLB_x = left;
			ancLB_y = bottom;
			ancRT_x = right;
			ancRT_y = top;
			Vector2 screenLB = new Vector2(ancLB_x, ancLB_y);
			Vector2 screenRT = new Vector2(ancRT_x, ancRT_y);
			Vector2 worldLB = field.CamNGUI.ScreenToWorldPoint(new Vector3(screenLB.x, screenLB.y, 0f));
			Vector2 worldRT = field.CamNGUI.ScreenToWorldPoint(new Vector3(screenRT.x, screenRT.y, 0f));
			field.bgMask.SetAnchor(worldLB, worldRT);
			field.bgGrid.SetAnchor(worldLB, worldRT);
			field.bgBloom.SetAnchor(worldLB, worldRT);
			field.bgRange.SetAnchor(worldLB, worldRT);
		}
		// Each renderer is filled in one batch: BeginPoint, a SetPoint per gem of that element,
		// then EndPoint.
		foreach (gem_2d_eff gemEffect in gems_2de)
		{
			if (gemEffect != null)
			{
				gemEffect.LightDir = lightPosition;
				gemEffect.BeginPoint();
			}
		}
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 8; y++)
			{
				BlockObject blockObject = fieldBlocks[x, y];
				// A gem is drawn only if its cell is not a hole, its element has a renderer, and
				// no item object is attached.
				if (!blockObject.Test(noBlock) && blockObject.element != ELEMENT.NONE && (int)blockObject.element < gems_2de.Count && !(blockObject.item != null))
				{
					if (blockObject.select_count > 0)
					{
						blockObject.select_count--;
					}
					// Glow is the special power clamped to 1 through 3, so power 0 draws at 1 and
					// power 5 at 3.
					float glow = Mathf.Clamp(Mathf.Max(blockObject.specialPow, 1), 0f, 3f);
					gems_2de[(int)blockObject.element].SetPoint(blockObject.position3D, blockObject.select_dx, blockObject.select_dy, blockObject.select_count, 0, blockObject.Test(BlockObject.BLOCK_STATUS.BLOCK_SELECTED | BlockObject.BLOCK_STATUS.BLOCK_CONNECT) ? 1 : 0, glow);
				}
			}
		}
		foreach (gem_2d_eff gemEffect in gems_2de)
		{
			if (gemEffect != null)
			{
				gemEffect.EndPoint();
			}
		}
	}

	/// <summary>
	/// Finds a connected region of at least three selectable gems in rows 0 to 7, starting at a
	/// random column, and returns at the first one found with blockList holding that region.
	/// </summary>
	private bool FindBlock_Three(ref List<int> blockList)
	{
		ClearFindFlag();
		int columnCount = 7;
		int rowCount = 9;
		int startX = Random.Range(0, columnCount - 1);
		for (int y = 0; y < rowCount - 1; y++)
		{
			for (int step = 0; step < columnCount; step++)
			{
				int x = (startX + step) % columnCount;
				if (fieldBlocks[x, y].findFlag == -1)
				{
					blockList.Clear();
					TraverseEnableBlock(ref blockList, x, y);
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

	/// <summary>
	/// Calls Release on all 63 cells, spawn row included.
	/// </summary>
	public void AllDeleteFieldBlock()
	{
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				fieldBlocks[x, y].Release();
			}
		}
	}

	/// <summary>
	/// Finds a cell in rows 0 to 7 whose status compares Equal to status, starting at a random
	/// column 0 to 5 and row 0 to 6 and wrapping both ways, so each of the 56 cells is tried once;
	/// startY 6 at rowStep 3 gives row 9 % 8 = 1. On failure px and py hold the last cell tried.
	/// </summary>
	public bool RandomPosStatus(ref int px, ref int py, BlockObject.BLOCK_STATUS status)
	{
		int columnCount = 7;
		int rowCount = 9;
		int startX = Random.Range(0, columnCount - 1);
		int startY = Random.Range(0, rowCount - 2);
		for (int rowStep = 0; rowStep < rowCount - 1; rowStep++)
		{
			for (int columnStep = 0; columnStep < columnCount; columnStep++)
			{
				px = (startX + columnStep) % columnCount;
				py = (startY + rowStep) % (rowCount - 1);
				if (fieldBlocks[px, py].Equal(status))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same walk, but skips cells whose findFlag is already set and claims the found cell with
	/// findFlag 0, so repeated calls after RandomPosStatusStart return different cells.
	/// </summary>
	public bool RandomPosStatusNoOverlap(ref int px, ref int py, BlockObject.BLOCK_STATUS status)
	{
		int columnCount = 7;
		int rowCount = 9;
		int startX = Random.Range(0, columnCount - 1);
		int startY = Random.Range(0, rowCount - 2);
		for (int rowStep = 0; rowStep < rowCount - 1; rowStep++)
		{
			for (int columnStep = 0; columnStep < columnCount; columnStep++)
			{
				px = (startX + columnStep) % columnCount;
				py = (startY + rowStep) % (rowCount - 1);
				if (fieldBlocks[px, py].Equal(status) && fieldBlocks[px, py].findFlag < 0)
				{
					fieldBlocks[px, py].findFlag = 0;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Also skips cells holding elem, and multi gems unless is_ignore_multi is set.
	/// </summary>
	public bool RandomPosStatusElemNoOverlap(ref int px, ref int py, BlockObject.BLOCK_STATUS status, ELEMENT elem, bool is_ignore_multi = false)
	{
		int columnCount = 7;
		int rowCount = 9;
		int startX = Random.Range(0, columnCount - 1);
		int startY = Random.Range(0, rowCount - 2);
		for (int rowStep = 0; rowStep < rowCount - 1; rowStep++)
		{
			for (int columnStep = 0; columnStep < columnCount; columnStep++)
			{
				px = (startX + columnStep) % columnCount;
				py = (startY + rowStep) % (rowCount - 1);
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

	/// <summary>
	/// Accepts only cells whose element elems.Contain accepts.
	/// </summary>
	public bool RandomPosStatusElemNoOverlap(ref int px, ref int py, BlockObject.BLOCK_STATUS status, List<ELEMENT> elems)
	{
		int columnCount = 7;
		int rowCount = 9;
		int startX = Random.Range(0, columnCount - 1);
		int startY = Random.Range(0, rowCount - 2);
		for (int rowStep = 0; rowStep < rowCount - 1; rowStep++)
		{
			for (int columnStep = 0; columnStep < columnCount; columnStep++)
			{
				px = (startX + columnStep) % columnCount;
				py = (startY + rowStep) % (rowCount - 1);
				if (fieldBlocks[px, py].Equal(status) && fieldBlocks[px, py].findFlag < 0 && elems.Contain(fieldBlocks[px, py].getElement()))
				{
					fieldBlocks[px, py].findFlag = 0;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Resets findFlag so the NoOverlap and Elem searches can claim cells afresh.
	/// </summary>
	public void RandomPosStatusStart()
	{
		ClearFindFlag();
	}

	public bool RandomPosStatusElem(ref int px, ref int py, BlockObject.BLOCK_STATUS status, ELEMENT elem, Func<BlockObject, bool> predicate = null)
	{
		int columnCount = 7;
		int rowCount = 9;
		int startX = Random.Range(0, columnCount - 1);
		int startY = Random.Range(0, rowCount - 2);
		for (int rowStep = 0; rowStep < rowCount - 1; rowStep++)
		{
			for (int columnStep = 0; columnStep < columnCount; columnStep++)
			{
				px = (startX + columnStep) % columnCount;
				py = (startY + rowStep) % (rowCount - 1);
				// ANY matches every element, GEM matches any normal gem, and any other value must
				// match exactly.
				if (elem == ELEMENT.ANY || (elem == ELEMENT.GEM && fieldBlocks[px, py].getElement().IsNormal()) || fieldBlocks[px, py].getElement() == elem)
				{
					if (fieldBlocks[px, py].Equal(status) && fieldBlocks[px, py].findFlag == -1)
					{
						if (predicate == null)
						{
							fieldBlocks[px, py].findFlag = 0;
							return true;
						}
						// A cell refused by the predicate stays unclaimed and the walk continues.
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

	/// <summary>
	/// Returns blocks in rows 0 to 7 with exactly this status and element, ordered bottom row first
	/// and left to right.
	/// </summary>
	public List<BlockObject> GetBlockList(BlockObject.BLOCK_STATUS status, ELEMENT elem)
	{
		int columnCount = 7;
		int rowCount = 9;
		List<BlockObject> blocks = new List<BlockObject>();
		for (int y = 0; y < rowCount - 1; y++)
		{
			for (int x = 0; x < columnCount; x++)
			{
				if (fieldBlocks[x, y].Equal(status) && fieldBlocks[x, y].getElement() == elem)
				{
					blocks.Add(fieldBlocks[x, y]);
				}
			}
		}
		return blocks;
	}

	/// <summary>
	/// Returns the first cell in rows 0 to 7 holding the uid, so a gem still in the spawn row is
	/// not found.
	/// </summary>
	public bool FindBlock(ref int px, ref int py, int uid)
	{
		int columnCount = 7;
		int rowCount = 9;
		for (int y = 0; y < rowCount - 1; y++)
		{
			for (int x = 0; x < columnCount; x++)
			{
				if (fieldBlocks[x, y].uid == uid)
				{
					px = x;
					py = y;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Plays the break feedback for one cell: enemy attack and marker bookkeeping always run, and a
	/// gem also loses its effect object and gets the sound and break effect. The cell's element and
	/// status are left as they are.
	/// </summary>
	public void BreakGem(int x, int y, bool isPlayBreakEffect = true)
	{
		if (x < 0 || x >= 7 || y < 0 || y >= 9)
		{
			return;
		}
		GameFieldParam instance = SingletonMonoBehaviour<GameFieldParam>.Instance;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		field.enemy_atk_manager.CheckBlockDelete(x, y);
		// The marker is removed unless the cell is at or above the valid bottom row and holds a
		// position marker.
		if (y < field.GetValidBottomIndex() || !field.enemy_manager.blockMarker.IsPositionMarker(x, y))
		{
			field.enemy_manager.blockMarker.RemoveMarkerPos(x, y);
		}
		if (fieldBlocks[x, y].getElement().IsGem())
		{
			int element = (int)fieldBlocks[x, y].getElement();
			fieldBlocks[x, y].ReleaseBindObject();
			if (field.GemManager.enableGemBreakSE)
			{
				// One of three Crush sound variants is chosen at random.
				int seIndex = Random.Range(0, 3);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Crush", seIndex);
			}
			if (isPlayBreakEffect)
			{
				GameObject breakEffect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, field.EffectManager.EffectBreak[element]);
				breakEffect.transform.localPosition = instance.getLocalPosition(x, y);
			}
		}
	}

	public void EnableGemBreakSE(bool isEnable)
	{
		enableGemBreakSE = isEnable;
	}

	/// <summary>
	/// Counts the boost down once per turn, never below zero; at zero get_element returns to
	/// GemAppearRates.
	/// </summary>
	public void AddTurn()
	{
		if (colorDropUpSurplusTurn > 0)
		{
			colorDropUpSurplusTurn = Mathf.Max(0, colorDropUpSurplusTurn - 1);
		}
	}

	/// <summary>
	/// Normalises the default weights over the map's gems and zeroes the others. Example: equal
	/// weights of 1 with gems 0, 1 and 2 give 1/3 each and 0 for the rest.
	/// </summary>
	public void SetDefaultRates()
	{
		float[] defaultWeights = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.GemCreateRateData.rate;
		List<ELEMENT> elements = SingletonMonoBehaviour<RootController>.Instance.mapData.Gems;
		float avalableTotal = elements.Select(element => defaultWeights[(int)element]).Sum();
		GemAppearRates = defaultWeights.Select((weight, i) => elements.Contains((ELEMENT)i) ? weight / avalableTotal : 0).ToArray();
	}

	/// <summary>
	/// Raises the target's share to rate percent, never lowering it. Example: current 0.2 and rate
	/// 50 give an increase of 0.3; current 0.6 and rate 50 give 0.
	/// </summary>
	public static float[] CalcSetRates(ELEMENT target, int rate, float[] rates, ref List<ELEMENT> elements)
	{
		float current = rates[(int)target];
		float upRate = Mathf.Clamp((float)rate / 100f - current, 0f, 1f);
		return CalcAddRates(target, upRate, rates, ref elements);
	}

	/// <summary>
	/// Adds rate percent to the target's share, clamped to 0 through 1, so a negative rate lowers
	/// it. Example: current 0.9 and rate 30 add only 0.1; current 0.2 and rate -30 subtract 0.2.
	/// </summary>
	public static float[] CalcAddRates(ELEMENT target, int rate, float[] rates, ref List<ELEMENT> elements)
	{
		float current = rates[(int)target];
		float upRate = Mathf.Clamp(current + (float)rate / 100f, 0f, 1f) - current;
		return CalcAddRates(target, upRate, rates, ref elements);
	}

	/// <summary>
	/// Adds upRate to the target and scales every other share by 1 - upRate / (1 - old target),
	/// which keeps the total unchanged. Example: shares 0.5, 0.3, 0.2 with 0.3 added to the last
	/// give 0.3125, 0.1875, 0.5. Seven entries are always processed, and elements is rebuilt with
	/// every element still above 0.001.
	/// </summary>
	private static float[] CalcAddRates(ELEMENT target, float upRate, float[] rates, ref List<ELEMENT> elements)
	{
		float[] newRates = rates.ToArray();
		newRates[(int)target] += upRate;
		float shrink = upRate / (1f - rates[(int)target]);
		elements.Clear();
		for (int i = 0; i < 7; i++)
		{
			ELEMENT element = (ELEMENT)i;
			if (target != element)
			{
				newRates[i] -= shrink * newRates[i];
			}
			// Shares at or below 0.001 are set to zero, so the element drops out of the roll
			// altogether.
			if (0.001f < newRates[i])
			{
				elements.Add(element);
			}
			else
			{
				newRates[i] = 0f;
			}
		}
		return newRates;
	}

	/// <summary>
	/// With the Conditional attribute, calls to these methods are removed unless the DEBUG_LOG
	/// symbol is defined.
	/// </summary>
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
