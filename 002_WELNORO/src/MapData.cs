/*
 * Loads the stage tables and areas once, and the map of one stage on demand, from XML text
 * supplied by GameResourceManager. LoadStageInfoReward must run before LoadArea, because each area
 * stage looks up its info and reward by stage number. LoadFromName replaces the map fields (field
 * grid, gems, waves, action tables, targets, floors, cannons, black holes) and leaves the stage
 * tables alone. UpdateEnemyWave can later rebuild WaveSets from the same parsed waves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Gallerex.Sdk.Util;
using UnityEngine;

/// <summary>
/// マップ情報
/// The stage tables (xml/stage_info, xml/stage_reward: lists of StageInfo and StageReward
/// elements), the areas with their stages (xml/area) and the map of the stage being played
/// (xml/NAME, loaded by LoadFromName): field, gems, waves of enemies, enemy action tables,
/// lock-on targets and stage gimmicks (moving floor, cannons, black holes).
/// </summary>
public class MapData : SingletonMonoBehaviour<MapData>
{
	/// <summary>
	/// The field grid is 7 columns by 9 rows; cells beyond these in the map text are ignored.
	/// </summary>
	private const int FIELD_W = 7;
	private const int FIELD_H = 9;

	/// <summary>
	/// Both tables are lists under a root element named stages or rewards, and each element becomes
	/// one entry keyed by id.
	/// </summary>
	private static readonly XmlSerializer stageInfoSerializer = new XmlSerializer(typeof(List<StageInfo>), new XmlRootAttribute("stages"));
	private static readonly XmlSerializer stageRewardSerializer = new XmlSerializer(typeof(List<StageReward>), new XmlRootAttribute("rewards"));

	// ステージ情報
	public class StageInfo
	{
		public int		id;
		public int		area_id;
		public string	chapter_title = string.Empty;
		public string	stage_name = string.Empty;
		public ELEMENT	stage_attribution;
		public int		battle_category;					// 0:小 1:中 2:大
		public int		use_ap;
		public int		continue_cost;
		public long		star1_score;
		public long		star2_score;
		public long		star3_score;
		public int		skill_charge_ticket_enable_flag;
		public int		skill_charge_ticket_limit_count;
		public int		skill_all_charge_ticket_limit_count;
		public int		treasure_box_comp_item_category;	// 全宝箱入手の報酬
		public int		treasure_box_comp_item_id;
		public int		treasure_box_comp_box_icon;
	}

	// ステージの宝箱(4 個)
	public class StageReward
	{
		public int		id;
		public int		treasure_box1_drop_rate;			// 百分率
		public int		treasure_box2_drop_rate;
		public int		treasure_box3_drop_rate;
		public int		treasure_box4_drop_rate;
		public int[]	treasure_box_icon = new int[4];
		public int[]	treasure_category = new int[4];
		public int[]	treasure_item_id = new int[4];

		/// <summary>
		/// box is a 0-based index from 0 to 3; any other value throws from the array.
		/// </summary>
		public int treasureBoxIcon(int box)
		{
			return treasure_box_icon[box];
		}

		public int treasureCategory(int box)
		{
			return treasure_category[box];
		}

		public int treasureItemID(int box)
		{
			return treasure_item_id[box];
		}
	}

	// エリア内のステージ
	public class AreaStageInfo
	{
		public int			StageNo;
		public string		set;							// マップ名
		public StageInfo	info;
		public StageReward	reward;
	}

	public class Area
	{
		public int		id;
		public string	bgID;								// マッププレハブ
		public int		bgmID;
		public List<AreaStageInfo> stageList = new List<AreaStageInfo>();
	}

	// 盤面情報
	public class FieldInfo
	{
		public int		gameTurn;							// 0 は制限なし
		public int		gemRandom;							// 初回クリアまでの乱数種
		public int		gemSeed;							// 常に使う乱数種
		public int		bgmNo;
		public int		extraWaveSetLevel;
		public string	FrontImageName;
		public short[,]	fieldData = new short[FIELD_H, FIELD_W];	// [行, 列] 上から, 1 はブロックなし
	}

	public class Position
	{
		public int		x;
		public int		y;
	}

	// 初期配置の状態付きジェム
	public class InitSet : Position
	{
		public int		status;
	}

	public class Enemy
	{
		public int		enemyID;
		public int		actionTableID;						// 0 は行動なし
	}

	public class WaveSet
	{
		public int		no;									// 表示ウェーブ(0 から, エクストラは直前と同じ)
		public string	type;								// normal / boss
		public int		bgmID;
		public bool		extra;								// 優先ドロップがある時だけ出る
		public List<ELEMENT> wave_gems = new List<ELEMENT>();	// このウェーブで落ちるジェム(空ならステージの Gems)
		public List<Enemy> enemies = new List<Enemy>();
	}

	// 行動テーブル: ブロックを順に進め, ブロック内ではターン番号の行動をとる
	public class ActionTable
	{
		public List<ActionBlock> actionBlocks = new List<ActionBlock>();

		/// <summary>
		/// The condition ("hp_N", "hpsnd_N_B", "tutorial") checked when the block ends, or null.
		/// </summary>
		public string Condition(int index)
		{
			return actionBlocks[index].condition;
		}

		/// <summary>
		/// The block to go to when the block at index ends, by whether its condition held; -1 goes
		/// on to the next block.
		/// </summary>
		public int JumpIndex(int index, bool condition)
		{
			// Either branch may hold -1, which the loader also uses when the jump attribute is
			// absent.
			return condition ? actionBlocks[index].jump : actionBlocks[index].jumpElse;
		}
	}

	public class ActionBlock
	{
		public int		totalTurn;
		public int		loopCount;
		public string	condition;
		public int		jump = -1;
		public int		jumpElse = -1;
		public List<Turn> turn = new List<Turn>();
	}

	public class Turn
	{
		public int		id;									// ブロック内のターン
		public string	action;								// 攻撃名(AttacksData)
		public string	actionName;							// 表示用の別名(なければ action)
		public string	warning;
		public string	balloon;
		public int		lockOn = -1;						// TargetSets の ID
		public int		actionParam;
		public string	actionParamString;
		public string	actionColorParam;
	}

	// ロックオン対象
	public class TargetSet
	{
		public string	type;								// position / position_f / 色名(_d _fo _upper) / link / chain
		public int		num;
		public string	order;
		public List<Position> positions = new List<Position>();
	}

	// ステージ
	public Dictionary<int, StageInfo>		StageInfoSet		= new Dictionary<int, StageInfo>();
	public Dictionary<int, StageReward>		StageRewardSet		= new Dictionary<int, StageReward>();
	public Dictionary<int, Area>			AreaSets			= new Dictionary<int, Area>();
	public Dictionary<int, AreaStageInfo>	AreaStageInfoSets	= new Dictionary<int, AreaStageInfo>();
	public AreaStageInfo	TutorialStage;
	public AreaStageInfo	EventStage = new AreaStageInfo();

	// マップ
	public FieldInfo						Info				= new FieldInfo();
	public List<ELEMENT>					Gems				= new List<ELEMENT>();
	public List<InitSet>					InitSets			= new List<InitSet>();
	public List<WaveSet>					WaveSets			= new List<WaveSet>();
	public Dictionary<int, ActionTable>		ActionTables		= new Dictionary<int, ActionTable>();
	public Dictionary<int, TargetSet>		TargetSets			= new Dictionary<int, TargetSet>();
	public List<Position>					MoveFloorList		= new List<Position>();
	public List<Cannons.Cannon>				CannonList			= new List<Cannons.Cannon>();
	public List<BlackHole.BlackHoleInfo>	BlackHoleList		= new List<BlackHole.BlackHoleInfo>();

	// エクストラを含む全ウェーブ
	private List<WaveSet> waveAll = new List<WaveSet>();

	/// <summary>
	/// Reads the stage and reward tables, replacing those in memory.
	/// </summary>
	public void LoadStageInfoReward()
	{
		StageInfoSet.Clear();
		foreach (StageInfo info in (List<StageInfo>)stageInfoSerializer.Deserialize(new StringReader(GameResourceManager.Instance.LoadXML("stage_info"))))
		{
			// A repeated id overwrites the earlier entry, so the last one in the file wins.
			StageInfoSet[info.id] = info;
		}
		StageRewardSet.Clear();
		foreach (StageReward reward in (List<StageReward>)stageRewardSerializer.Deserialize(new StringReader(GameResourceManager.Instance.LoadXML("stage_reward"))))
		{
			StageRewardSet[reward.id] = reward;
		}
	}

	/// <summary>
	/// Reads the areas and their stages; run LoadStageInfoReward first, as the stages take their
	/// info and reward from those tables.
	/// </summary>
	public void LoadArea()
	{
		XmlDocument doc = load("area");
		AreaSets.Clear();
		AreaStageInfoSets.Clear();
		// GetElementsByTagName searches all descendants, so stage elements are found at any depth
		// inside their area. AreaStageInfoSets then indexes every stage of every area by stage
		// number.
		foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("area"))
		{
			Area area = new Area();
			area.id = getInt(e, "id");
			area.bgID = e.GetAttribute("bg");
			area.bgmID = getInt(e, "bgm");
			foreach (XmlElement s in e.GetElementsByTagName("stage"))
			{
				AreaStageInfo info = areaStage(s);
				area.stageList.Add(info);
				AreaStageInfoSets[info.StageNo] = info;
			}
			AreaSets[area.id] = area;
		}
		// If there are several tutorial elements, the last one wins. If there are none,
		// TutorialStage keeps whatever it held before, since it is not cleared here.
		foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("tutorial"))
		{
			TutorialStage = areaStage(e);
		}
	}

	private AreaStageInfo areaStage(XmlElement e)
	{
		AreaStageInfo info = new AreaStageInfo();
		info.StageNo = getInt(e, "no");
		info.set = e.GetAttribute("set");
		// TryGetValue leaves info or reward null when the stage number has no row in the tables.
		StageInfoSet.TryGetValue(info.StageNo, out info.info);
		StageRewardSet.TryGetValue(info.StageNo, out info.reward);
		return info;
	}

	public void LoadFromName(string name)
	{
		XmlDocument doc = load(name);
		XmlElement root = doc.DocumentElement;

		// A fresh FieldInfo is made so that values from a previous map do not carry over. Absent
		// attributes read as 0, and an absent front_image reads as the empty string that
		// GetAttribute returns.
		Info = new FieldInfo();
		XmlElement info = root["info"];
		if (info != null)
		{
			Info.gameTurn = getInt(info, "turn");
			Info.gemRandom = getInt(info, "gem_random");
			Info.gemSeed = getInt(info, "gem_seed");
			Info.bgmNo = getInt(info, "bgm");
			Info.extraWaveSetLevel = getInt(info, "extra_wave_set_level");
			Info.FrontImageName = info.GetAttribute("front_image");
		}
		XmlElement field = root["field"];
		if (field != null)
		{
			// Rows are split on newlines and trimmed, which also drops a trailing carriage return,
			// and cells are split on spaces or tabs. Missing rows or cells keep 0, and a cell that
			// is not a short makes short.Parse throw.
			string[] rows = field.InnerText.Trim().Split('\n');
			for (int y = 0; y < FIELD_H && y < rows.Length; y++)
			{
				string[] cells = rows[y].Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				for (int x = 0; x < FIELD_W && x < cells.Length; x++)
				{
					Info.fieldData[y, x] = short.Parse(cells[x]);
				}
			}
		}

		XmlElement gems = root["gems"];
		// Without a gems element, Gems becomes an empty list.
		Gems = elements((gems != null) ? gems.InnerText : null);

		InitSets = new List<InitSet>();
		foreach (XmlElement e in root.GetElementsByTagName("init"))
		{
			InitSet set = new InitSet();
			set.x = getInt(e, "x");
			set.y = getInt(e, "y");
			set.status = getInt(e, "status");
			InitSets.Add(set);
		}

		waveAll = new List<WaveSet>();
		// Enemies are read from each wave's own descendants, while wave gems come from the wave's
		// gems attribute rather than from a child element.
		foreach (XmlElement e in root.GetElementsByTagName("wave"))
		{
			WaveSet wave = new WaveSet();
			wave.type = e.GetAttribute("type");
			wave.bgmID = getInt(e, "bgm");
			wave.extra = getInt(e, "extra") != 0;
			wave.wave_gems = elements(getString(e, "gems"));
			foreach (XmlElement en in e.GetElementsByTagName("enemy"))
			{
				Enemy enemy = new Enemy();
				enemy.enemyID = getInt(en, "id");
				enemy.actionTableID = getInt(en, "action");
				wave.enemies.Add(enemy);
			}
			waveAll.Add(wave);
		}
		// Extra waves are left out until UpdateEnemyWave is called again with true.
		UpdateEnemyWave(false);

		ActionTables = new Dictionary<int, ActionTable>();
		foreach (XmlElement e in root.GetElementsByTagName("action"))
		{
			ActionTable table = new ActionTable();
			foreach (XmlElement b in e.GetElementsByTagName("block"))
			{
				ActionBlock block = new ActionBlock();
				block.totalTurn = getInt(b, "total_turn");
				block.loopCount = getInt(b, "loop");
				block.condition = getString(b, "condition");
				// A missing jump or jump_else reads as -1, meaning go on to the next block.
				block.jump = getInt(b, "jump", -1);
				block.jumpElse = getInt(b, "jump_else", -1);
				foreach (XmlElement t in b.GetElementsByTagName("turn"))
				{
					Turn turn = new Turn();
					turn.id = getInt(t, "id");
					turn.action = getString(t, "action");
					turn.actionName = getString(t, "name");
					turn.warning = getString(t, "warning");
					turn.balloon = getString(t, "balloon");
					turn.lockOn = getInt(t, "lock_on", -1);
					turn.actionParam = getInt(t, "param");
					turn.actionParamString = getString(t, "param_str");
					turn.actionColorParam = getString(t, "color");
					block.turn.Add(turn);
				}
				table.actionBlocks.Add(block);
			}
			// A repeated table id replaces the earlier table.
			ActionTables[getInt(e, "id")] = table;
		}

		TargetSets = new Dictionary<int, TargetSet>();
		foreach (XmlElement e in root.GetElementsByTagName("target"))
		{
			TargetSet target = new TargetSet();
			target.type = e.GetAttribute("type");
			target.num = getInt(e, "num");
			target.order = e.GetAttribute("order");
			foreach (XmlElement p in e.GetElementsByTagName("pos"))
			{
				target.positions.Add(position(p));
			}
			TargetSets[getInt(e, "id")] = target;
		}

		// move_floor elements are read from anywhere under the root, each as one x,y position.
		MoveFloorList = new List<Position>();
		foreach (XmlElement e in root.GetElementsByTagName("move_floor"))
		{
			MoveFloorList.Add(position(e));
		}

		// 大砲 (x の列を interval ターンごとに撃つ) とブラックホール (turn ターン後に周りを吸い込む)
		CannonList = new List<Cannons.Cannon>();
		foreach (XmlElement e in root.GetElementsByTagName("cannon"))
		{
			Cannons.Cannon cannon = new Cannons.Cannon();
			cannon.x = getInt(e, "x");
			cannon.interval = getInt(e, "interval");
			// An absent turn attribute takes the cannon's interval value; for example, interval 3
			// gives turn 3.
			cannon.turn = getInt(e, "turn", cannon.interval);
			CannonList.Add(cannon);
		}
		BlackHoleList = new List<BlackHole.BlackHoleInfo>();
		foreach (XmlElement e in root.GetElementsByTagName("black_hole"))
		{
			BlackHole.BlackHoleInfo hole = new BlackHole.BlackHoleInfo();
			hole.x = getInt(e, "x");
			hole.y = getInt(e, "y");
			hole.turn = getInt(e, "turn");
			BlackHoleList.Add(hole);
		}
	}

	// イベントステージ
	public void LoadFromNameSp(string name)
	{
		// Event stage maps, like the substory maps below, go through the same parser as normal
		// stages.
		LoadFromName(name);
	}

	// サブストーリー
	public void LoadFromNameSubstory(string name)
	{
		LoadFromName(name);
	}

	/// <summary>
	/// Picks the waves of this play: the extra waves take part only when a priority drop was got.
	/// </summary>
	public void UpdateEnemyWave(bool isObtained)
	{
		WaveSets = new List<WaveSet>();
		// no starts at -1 so that the first normal wave gets 0. An extra wave is not counted and
		// shares the preceding number, and Max keeps a leading extra at 0. For example, waves
		// normal, extra, normal with isObtained true get 0, 0, 1.
		int no = -1;
		foreach (WaveSet wave in waveAll)
		{
			if (wave.extra && !isObtained)
			{
				continue;
			}
			if (!wave.extra)
			{
				no++;
			}
			// This writes no onto the shared wave objects in waveAll, so each call renumbers them,
			// and WaveSets is rebuilt as a new list every time.
			wave.no = Mathf.Max(no, 0);
			WaveSets.Add(wave);
		}
	}

	private static XmlDocument load(string name)
	{
		XmlDocument doc = new XmlDocument();
		// With no resolver, references to external resources such as a DTD are not fetched while
		// parsing.
		doc.XmlResolver = null;
		doc.LoadXml(GameResourceManager.Instance.LoadXML(name));
		return doc;
	}

	// "red,blue,..." の属性リスト
	private static List<ELEMENT> elements(string text)
	{
		List<ELEMENT> list = new List<ELEMENT>();
		if (!string.IsNullOrEmpty(text))
		{
			foreach (string name in text.Split(','))
			{
				// Each comma-separated name is trimmed, so 'red, blue' gives two entries; null or
				// empty text gives an empty list.
				list.Add(ElementUtil.element(name.Trim()));
			}
		}
		return list;
	}

	private static Position position(XmlElement e)
	{
		Position pos = new Position();
		pos.x = getInt(e, "x");
		pos.y = getInt(e, "y");
		return pos;
	}

	// 属性がなければ null
	private static string getString(XmlElement e, string name)
	{
		// Returning null, unlike GetAttribute's empty string, lets callers tell an absent
		// attribute from an empty one.
		return e.HasAttribute(name) ? e.GetAttribute(name) : null;
	}

	private static int getInt(XmlElement e, string name, int def = 0)
	{
		// An absent attribute gives def, and a present one that is not an integer makes int.Parse
		// throw.
		return e.HasAttribute(name) ? int.Parse(e.GetAttribute(name)) : def;
	}
}
