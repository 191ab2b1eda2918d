using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サーバから受け取ったテーブル (アイテム、ショップ、ログインボーナス) をクライアントで持つ.
/// 各テーブルは API の返信で作り直される。
/// </summary>
public class ServerClientDB : SingletonMonoBehaviour<ServerClientDB>
{
	/// <summary>
	/// アイテム情報 (ITEM_LIST の返信から)
	/// </summary>
	public class ItemInfo
	{
		public int		id;
		public string	item_name;
		public string	item_description;
		public int		item_icon;
		public int		item_effect;
	}

	/// <summary>
	/// ショップの商品 (SHOP_ITEM_LIST の返信から)
	/// </summary>
	public class ShopItemInfo
	{
		public int		id;
		public int		item_id;
		public int		item_icon;
		public int		item_price;
		public string	item_name_display;
		public int		item_price_display;
		public int		item_amount;
		public int		item_immediately_flag;
		public int		sell_flag;
		public int		shop_display_flag;
		public int		item_order;
		public int		purchase_limit;
		public int		item_have;
		public string	label_text;
		public string	label_text_unit;
	}

	/// <summary>
	/// ログインボーナスの一日分 (LOGIN_BONUS_LIST の返信から)
	/// </summary>
	public class LoginBonusInfo
	{
		public int		loginday;
		public string	category;		// "gem" "coin" "gacha" "card" "item" "custom"
		public int		item_id;
		public int		item_icon;
		public string	subject;
		public string	message;
	}

	/// <summary>
	/// アイテムID → アイテム情報
	/// </summary>
	public Dictionary<int, ItemInfo> ItemInfoTable = new Dictionary<int, ItemInfo>();

	/// <summary>
	/// ショップの商品一覧
	/// </summary>
	public List<ShopItemInfo> ShopItemLists = new List<ShopItemInfo>();

	/// <summary>
	/// 連続ログインボーナス (1日目から)
	/// </summary>
	public List<LoginBonusInfo> LoginBonusDayLists = new List<LoginBonusInfo>();

	/// <summary>
	/// 累計ログインボーナス
	/// </summary>
	public List<LoginBonusInfo> LoginBonusTotalDayLists = new List<LoginBonusInfo>();

	//----------------------------------------------------------------
	// ダイバー強化の見積もり. サーバの強化と同じ決まりで計算する:
	// 経験値 EXP_PER_LEVEL ごとにレベルが 1 上がり (上限は diver_max_level + diver_max_level_over),
	// 素材 1 体で素材のレベル x MATERIAL_EXP の経験値 (ベースと同じダイバーなら SAME_DIVER_RATE 倍) と MATERIAL_PRICE コイン,
	// 体力・攻撃・回復はレベル 1 の値に (レベル - 1) x レベル 1 の値 / GROW_DIVISOR と強化分 (promote) を足したもの.
	// スキルを持つベースに同じ属性の素材 1 体でスキルレベルが上がる確率 SKILL_UP_RATE %.
	// 同じ属性 (なければ同系: type_name が同じ) の素材があれば, サーバの成功の抽選で経験値に掛かる倍率を示す.
	//----------------------------------------------------------------
	private const int EXP_PER_LEVEL = 100;
	private const int MATERIAL_EXP = 100;
	private const int MATERIAL_PRICE = 100;
	private const int SAME_DIVER_RATE = 2;
	private const int GROW_DIVISOR = 20;
	private const int SKILL_UP_RATE = 20;
	private const int TYPE_BONUS_RATE = 2;
	private const int ELEMENT_BONUS_RATE = 3;

	/// <summary>
	/// 見積もりの結果. 経験値は全て累計 (レベル 1 で 0).
	/// </summary>
	public class ExpResultData
	{
		public int		result;			// 素材 1 体の経験値 (EstimateExpRainforce)
		public int		price;			// 素材 1 体の合成費用
		public int		skillUpRate;	// 素材 1 体のスキルレベルが上がる確率 (%)
		public int		nowExp;			// 今の経験値 (PostDiver_ExpEstimate)
		public int		level;			// 経験値を足した後のレベル
		public int		upLevel;		// 上がるレベル
		public int		baseExp;		// level になった時の経験値
		public int		nextExp;		// level の次のレベルになる経験値
		public SaveData.DiverInfo infoEstimate = new SaveData.DiverInfo();	// 経験値を足した後のダイバー
	}

	/// <summary>
	/// 素材の組み合わせによる経験値の補正 (EstimateExpRainforceBonus).
	/// </summary>
	public class ExpResultSpData
	{
		public float	rate = 1f;		// 素材の経験値の合計に掛ける
		public bool		incID;			// ベースと同じダイバー (同族) の素材がある
		public int		incID_rate;		// 同族の素材 1 体の倍率
		public int		incID_index;	// 最初の同族の素材の位置 (素材のリストの中)
		public int		fiveID;			// 素材による成功の補正 (0:なし 1:同系 2:属性)
		public int		fiveID_rate;
	}

	/// <summary>
	/// ダイバーの今のレベルの経験値の範囲 (Range_Exp).
	/// </summary>
	public class ExpRangeData
	{
		public int		base_exp;
		public int		next_exp;
		public int		exp;
		public bool		maxLevel;		// 上限のレベルに達している
	}

	public ExpResultData ExpResult = new ExpResultData();
	public ExpResultSpData ExpResultSp = new ExpResultSpData();
	public ExpRangeData ExpRange = new ExpRangeData();

	/// <summary>
	/// 素材 1 体を合成した時の経験値, 費用, スキルレベルが上がる確率を ExpResult に.
	/// 同族の補正は EstimateExpRainforceBonus で素材全体に掛ける.
	/// </summary>
	public void EstimateExpRainforce(int baseIndex, int materialIndex)
	{
		SaveData.DiverInfo material = SaveData.GetDiverInfoIndex(materialIndex);
		DiversData.DiverData baseData = MenuUtil.GetDiverData(baseIndex);
		DiversData.DiverData materialData = MenuUtil.GetDiverData(materialIndex);
		ExpResult.result = (material != null) ? MATERIAL_EXP * Mathf.Max(1, material.Level) : 0;
		ExpResult.price = MATERIAL_PRICE;
		ExpResult.skillUpRate = (baseData != null && materialData != null && baseData.skill_id > 0 && materialData.attribution == baseData.attribution) ? SKILL_UP_RATE : 0;
	}

	public void EStimateExpRainforceInventoryId(int baseInventoryId, int materialInventoryId)
	{
		EstimateExpRainforce(SaveData.DiverInventoryIDToIndex(baseInventoryId), SaveData.DiverInventoryIDToIndex(materialInventoryId));
	}

	/// <summary>
	/// 素材 (ダイバーリストのインデックス) の組み合わせの補正を ExpResultSp に.
	/// rate は同族の素材だけ SAME_DIVER_RATE 倍にした経験値の合計と元の合計の比.
	/// </summary>
	public void EstimateExpRainforceBonus(int baseIndex, List<int> materialIndexes)
	{
		int baseDiverID = SaveData.DiverIndexToDiverID(baseIndex);
		DiversData.DiverData baseData = MenuUtil.GetDiverData(baseIndex);
		int total = 0;
		int bonusTotal = 0;
		ExpResultSp.rate = 1f;
		ExpResultSp.incID = false;
		ExpResultSp.incID_rate = SAME_DIVER_RATE;
		ExpResultSp.incID_index = -1;
		ExpResultSp.fiveID = 0;
		ExpResultSp.fiveID_rate = 0;
		for (int i = 0; i < materialIndexes.Count; i++)
		{
			EstimateExpRainforce(baseIndex, materialIndexes[i]);
			bool same = baseDiverID > 0 && SaveData.DiverIndexToDiverID(materialIndexes[i]) == baseDiverID;
			total += ExpResult.result;
			bonusTotal += same ? ExpResult.result * SAME_DIVER_RATE : ExpResult.result;
			if (same && !ExpResultSp.incID)
			{
				ExpResultSp.incID = true;
				ExpResultSp.incID_index = i;
			}
			DiversData.DiverData materialData = MenuUtil.GetDiverData(materialIndexes[i]);
			if (baseData != null && materialData != null)
			{
				if (materialData.attribution == baseData.attribution)
				{
					ExpResultSp.fiveID = 2;
					ExpResultSp.fiveID_rate = ELEMENT_BONUS_RATE;
				}
				else if (materialData.type_name == baseData.type_name && ExpResultSp.fiveID == 0)
				{
					ExpResultSp.fiveID = 1;
					ExpResultSp.fiveID_rate = TYPE_BONUS_RATE;
				}
			}
		}
		if (total > 0)
		{
			ExpResultSp.rate = (float)bonusTotal / total;
		}
	}

	public void EstimateExpRainforceBonusInventoryId(int baseInventoryId, List<int> materialInventoryIds)
	{
		List<int> indexes = new List<int>();
		foreach (int id in materialInventoryIds)
		{
			indexes.Add(SaveData.DiverInventoryIDToIndex(id));
		}
		EstimateExpRainforceBonus(SaveData.DiverInventoryIDToIndex(baseInventoryId), indexes);
	}

	/// <summary>
	/// ダイバーに exp を足した時の結果を ExpResult に (ダイバーは変えない).
	/// </summary>
	public void PostDiver_ExpEstimate(int index, int exp)
	{
		SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(index);
		ExpResult.infoEstimate.Copy(info);
		Diver_Exp(ExpResult.infoEstimate, exp);
		ExpResult.nowExp = info.Exp;
		ExpResult.level = ExpResult.infoEstimate.Level;
		ExpResult.upLevel = ExpResult.infoEstimate.Level - info.Level;
		ExpResult.baseExp = levelExp(ExpResult.level);
		ExpResult.nextExp = levelExp(ExpResult.level + 1);
	}

	/// <summary>
	/// 手元のダイバーに経験値を足す. サーバにつながっている時は強化の返信がダイバーを更新するので何もしない.
	/// </summary>
	public void PostDiver_Exp(int index, int exp)
	{
		if (!SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
		{
			Diver_Exp(SaveData.GetDiverInfoIndex(index), exp);
		}
	}

	/// <summary>
	/// info に経験値を足し, 上がったレベルの能力値にする. レベルが上がったら true.
	/// </summary>
	public bool Diver_Exp(SaveData.DiverInfo info, int exp)
	{
		info.Exp += exp;
		int level = Mathf.Min(maxLevel(info), 1 + info.Exp / EXP_PER_LEVEL);
		if (level <= info.Level)
		{
			return false;
		}
		info.Level = level;
		DiversData.DiverData data;
		if (SingletonMonoBehaviour<DiversData>.Instance.DiverSets.TryGetValue(info.DiverID, out data))
		{
			info.hp = data.base_life + (level - 1) * data.base_life / GROW_DIVISOR + info.diver_life_promote;
			info.atk = data.base_attack + (level - 1) * data.base_attack / GROW_DIVISOR + info.diver_attack_promote;
			info.heal = data.base_heal + (level - 1) * data.base_heal / GROW_DIVISOR + info.diver_heal_promote;
		}
		return true;
	}

	/// <summary>
	/// cur の今のレベルの経験値の範囲を ExpRange に. 上限は強化後 (dst) のもの.
	/// </summary>
	public void Range_Exp(SaveData.DiverInfo cur, SaveData.DiverInfo dst)
	{
		ExpRange.exp = cur.Exp;
		ExpRange.base_exp = levelExp(cur.Level);
		ExpRange.next_exp = levelExp(cur.Level + 1);
		ExpRange.maxLevel = cur.Level >= maxLevel(dst);
	}

	/// <summary>
	/// src に足す経験値を, レベルが上がる所で区切って list に入れる (ゲージを 1 本ずつ伸ばす演出用).
	/// 上限のレベル (dst があれば強化後のもの) に達したら残りは入れない.
	/// </summary>
	public void Split_Exp(List<int> list, SaveData.DiverInfo src, int exp, SaveData.DiverInfo dst = null)
	{
		int max = maxLevel(dst ?? src);
		int now = src.Exp;
		int level = src.Level;
		while (exp > 0 && level < max)
		{
			int part = Mathf.Min(exp, levelExp(level + 1) - now);
			list.Add(part);
			now += part;
			exp -= part;
			if (now >= levelExp(level + 1))
			{
				level++;
			}
		}
	}

	// レベル level になる経験値
	private static int levelExp(int level)
	{
		return (level - 1) * EXP_PER_LEVEL;
	}

	private static int maxLevel(SaveData.DiverInfo info)
	{
		return info.diver_max_level + info.diver_max_level_over;
	}

	/// <summary>
	/// ダイバーを売った時のコイン (マスターの sell_get_coin x レベル).
	/// </summary>
	public int GetPriceDiver(int index)
	{
		SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(index);
		DiversData.DiverData data = MenuUtil.GetDiverData(index);
		return (data != null) ? data.sell_get_coin * Mathf.Max(1, info.Level) : 0;
	}

	/// <summary>
	/// ダイバーを売った時の交換ポイント.
	/// </summary>
	public int GetDiverPoint(int index)
	{
		DiversData.DiverData data = MenuUtil.GetDiverData(index);
		return (data != null) ? data.exchange_point : 0;
	}

	void Awake()
	{
		if (this != SingletonMonoBehaviour<ServerClientDB>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// データの読み込み時、前のユーザーや前回のテーブルを捨てて受け取り直せる状態にする
	/// </summary>
	/// <summary>
	/// 持っている全ダイバーの, マスタから決まる項目を埋め直す (マスタを読み直した時).
	/// </summary>
	public void GetDiverInfo()
	{
		foreach (SaveData.DiverInfo info in SaveData.Data.diverList)
		{
			if (info.DiverID > 0)
			{
				GetDiverInfo(info);
			}
		}
	}

	/// <summary>
	/// ダイバー情報のうちマスタから決まる項目 (最大レベル, 強化上限, 能力値, オーバーダイブスキル) を
	/// DiverID のマスタで埋める. 能力値はマスタの基本値に強化値を足したもの.
	/// </summary>
	public void GetDiverInfo(SaveData.DiverInfo info)
	{
		DiversData.DiverData data;
		if (!SingletonMonoBehaviour<DiversData>.Instance.DiverSets.TryGetValue(info.DiverID, out data))
		{
			return;
		}
		info.diver_max_level = data.max_level;
		info.diver_max_level_over_limit = data.max_level_over_limit;
		info.param_promote_limit_count = data.param_promote_limit_count;
		info.custom_od_skill_release_count = data.custom_od_skill_release_count;
		info.hp = data.base_life + info.diver_life_promote;
		info.atk = data.base_attack + info.diver_attack_promote;
		info.heal = data.base_heal + info.diver_heal_promote;
		info.overDiveSkill = new List<DiversData.JSON_OverDiveSkill>(data.overdiveSkill);
		info.customOverDiveSkill = data.customOverdiveSkill;
	}

	public void LoadLocalData()
	{
		ItemInfoTable.Clear();
		ShopItemLists.Clear();
		LoginBonusDayLists.Clear();
		LoginBonusTotalDayLists.Clear();
	}
}
