/*
 * Turns one or more field divers weak for a set number of field updates. SetEnemyAttackParam reads
 * the countdown, the number of targets, the wanted diver type, the element and a list of diver
 * IDs. SetEnemyAttackStart then picks divers through setChange, which records each one in
 * weakList, applies the weak status and attaches a countdown effect. UpdateField counts each entry
 * down and restores the diver once it reaches zero. Cancel restores every diver at once, and
 * Restore reapplies status and effects from weakList. Each of these paths ends by recalculating
 * party attack power and heal points.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

// ボス虚弱攻撃
public class EnemyAttackWeak : EnemyAttack
{
	// 虚弱ダイバー情報
	public class weakInfo
	{
		/// <summary>
		/// Index passed to DiverManager.Diver, not an ID.
		/// </summary>
		public int diver_index;	// ダイバー番号（フィールドダイバー番号
		/// <summary>
		/// Field updates left; UpdateField restores the diver once this drops to 0 or below.
		/// </summary>
		public int count;	// カウント
		/// <summary>
		/// Key into DiversData.DiverSets whose image_id is shown while weak; setChange never stores
		/// a negative value here.
		/// </summary>
		public int diver_id;	// 虚弱ダイバーID

		public weakInfo()
		{
		}

		public weakInfo(weakInfo info)
		{
			diver_index = info.diver_index;
			count = info.count;
			diver_id = info.diver_id;
		}
	}

	// 選択条件
	enum SEARCH
	{
		DIVER_TYPE,	// ダイバータイプ
		ELEM,		// 属性
		RANDOM,		// ランダム
	}

	// ディバータイプ変更プレハブ
	GameObject pfEffectGen;

	// ループエフェクト
	GameObject pfEffect;

	// 変更するダイバータイプ
	DiverObject.DIVER_TYPE changeDiverType;

	// 変更する属性
	ELEMENT changeElem = ELEMENT.NONE;

	// 虚弱カウント数
	int changeCount = 2;

	// 変更対象数
	int targetCount = 1;

	// ダイバー情報
	List<DiverInfo> diverInfo = new List<DiverInfo>();
	/// <summary>
	/// The element is read from DiverSets once during parameter parsing, so setChange can match by
	/// element without further lookups.
	/// </summary>
	struct DiverInfo
	{
		public int diver_id;
		public ELEMENT elem;
	}

	// 虚弱ダイバー情報
	public List<weakInfo> weakList = new List<weakInfo>();

	// コンストラクタ
	public EnemyAttackWeak()
		: base()
	{
		pfEffectGen = Resources.Load("INGame/FX_change_diver") as GameObject;
		pfEffect = Resources.Load("INGame/FX_change_loop") as GameObject;
	}

	// 攻撃種類
	protected override EnemyAttackManager.ATTACK_TYPE attackType
	{
		get { return EnemyAttackManager.ATTACK_TYPE.WEAK; }
	}

	// デストラクタ
	~EnemyAttackWeak()
	{
		;
	}

	// 攻撃キャンセル
	public override void Cancel(int num)
	{
		// Set only when some diver still had an effect object, so the sound plays once for the
		// whole batch, or not at all when nothing was shown.
		bool sound = false;
		// Walks backwards because entries are removed inside the loop.
		for (int i = weakList.Count - 1; i >= 0; i--)
		{
			DiverManager manager = GameFieldDiverManager.Instance.diver_manager;
			DiverObject diver = manager.Diver(weakList[i].diver_index);
			diver.SetStatusDefault();
			if (diver.StatusEffect != null)
			{
				GameObject.Destroy(diver.StatusEffect);
				diver.StatusEffect = null;
				diver.SetStatusClearEffect();
				sound = true;
			}
			{
				weakList.Remove(weakList[i]);
				manager.CalcPartyAttackPower();
				manager.CalcPartyHealPoint();
			}
		}
		if (sound)
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("status_clear");
	}

	// フィールド更新(戻り値：更新有無)
	public override bool UpdateField()
	{
		for (int i = weakList.Count - 1; i >= 0; i--)
		{
			// Example: with changeCount 2 the entry reads 1 after the first update and 0 after the
			// second, which restores the diver.
			weakList[i].count--;
			if (weakList[i].count <= 0)
			{
				DiverManager manager = GameFieldDiverManager.Instance.diver_manager;
				DiverObject diver = manager.Diver(weakList[i].diver_index);
				diver.SetStatusDefault();
				if (diver.StatusEffect != null)
				{
					GameObject.Destroy(diver.StatusEffect);
					diver.StatusEffect = null;
				}
				weakList.Remove(weakList[i]);
				manager.CalcPartyAttackPower();
				manager.CalcPartyHealPoint();
			}
			else
			{
				DiverManager manager = GameFieldDiverManager.Instance.diver_manager;
				DiverObject diver = manager.Diver(weakList[i].diver_index);
				if (diver.StatusEffect != null)
				{
					// カウント表示更新
					MenuUtil.LabelText(diver.StatusEffect, "mofu_value", weakList[i].count.ToString());
				}
			}
		}
		// Always false, even when a diver was restored.
		return false;
	}


	// 攻撃用パラメータ設定
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// targetCount and changeDiverType are reset on every call, while changeCount and diverInfo
		// keep their earlier values when param is not positive or no diver_id key is given.
		targetCount = 1;

		changeDiverType = DiverObject.DIVER_TYPE.NONE;

		// 虚弱カウント
		if (0 < param)
		{
			changeCount = param;
		}

		if (param_str != null)
		{
			// ダイバータイプ
			string type = StringParser.Parse(param_str, "type");
			if (type != null)
			{
				// Substring checks run in this order, so a value containing both "balance" and
				// "attack" yields BALANCE; an unrecognised value leaves NONE.
				if (type.Contains("balance"))
				{
					changeDiverType = DiverObject.DIVER_TYPE.BALANCE;
				}
				else if (type.Contains("attack"))
				{
					changeDiverType = DiverObject.DIVER_TYPE.ATTACK;
				}
				else if (type.Contains("heal"))
				{
					changeDiverType = DiverObject.DIVER_TYPE.HEAL;
				}
				else if (type.Contains("guard"))
				{
					changeDiverType = DiverObject.DIVER_TYPE.GUARD;
				}
			}

			// 変更数
			string tgt_count = StringParser.Parse(param_str, "tgt_count");
			if (tgt_count != null)
			{
				int result = 0;
				// A non-numeric tgt_count leaves targetCount at 1.
				if (int.TryParse(tgt_count, out result))
				{
					targetCount = result;
				}
			}

			// ダイバーID
			string diver_id = StringParser.Parse(param_str, "diver_id");
			if (diver_id != null)
			{
				diverInfo.Clear();
				DiversData diversData = GameSystem.Instance.diverData;
				// パターンコード
				string[] codes = diver_id.Split(',');
				for (int j = 0; j < codes.Length; j++)
				{
					// 番号取得
					int result;
					if (int.TryParse(codes[j], out result))
					{
						DiverInfo info;
						info.diver_id = result;
						info.elem = (ELEMENT)diversData.DiverSets[info.diver_id].attribution;
						// 登録
						diverInfo.Add(info);
					}
				}
			}
		}

		// NONE is widened to ANY, which the ELEM search treats as matching every diver.
		if (elem == ELEMENT.NONE)
		{
			// 全属性
			changeElem = ELEMENT.ANY;
		}
		else
		{
			// 属性
			changeElem = elem;
		}
	}

	// 攻撃開始予約
	public override void SetEnemyAttackStart()
	{
		// ダイバータイプ検索
		bool sound = setChange(SEARCH.DIVER_TYPE);
		// A later pass runs only if the earlier ones weakened nobody, so only one search kind
		// takes effect per attack.
		if (!sound)
		{
			// 属性検索
			sound |= setChange(SEARCH.ELEM);
			if (!sound)
			{
				// ランダム検索
				sound = setChange(SEARCH.RANDOM);
			}
		}
		if (sound)
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_weak");
	}

	// ダイバーステータス変更
	bool setChange(SEARCH search_type)
	{
		DiversData diversData = GameSystem.Instance.diverData;
		DiverManager manager = GameFieldDiverManager.Instance.diver_manager;
		int diverNum = manager.GetDiverNum();
		int count = 0;
		// ダイバー番号シャッフル
		List<int> index = new List<int>();
		for (int i = 0; i < diverNum; i++)
		{
			index.Add(i);
		}
		// Fisher–Yates shuffle so divers are tried in random order; with 3 divers, slot 2 swaps
		// with a random slot from 0 to 2, then slot 1 with one from 0 to 1.
		for (int i = diverNum - 1; 0 < i; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			int tmp = index[i];
			index[i] = index[j];
			index[j] = tmp;
		}

		for (int i = 0; i < diverNum; i++)
		{
			int idx = index[i];
			DiverObject diver = manager.Diver(idx);
			// Divers that are not NORMAL are skipped; setEffect sets WEAK, so one diver is never
			// picked twice.
			if (diver.Status != DiverObject.STATUS.NORMAL)
				continue;
			bool find = false;
			switch (search_type)
			{
			case SEARCH.DIVER_TYPE:
				if (diver.DiverType == changeDiverType)
				{
					// ダイバータイプ一致
					find = true;
				}
				break;
			case SEARCH.ELEM:
				if (diver.Element == changeElem || changeElem == ELEMENT.ANY)
				{
					// 属性一致
					find = true;
				}
				break;
			case SEARCH.RANDOM:
				// 全検索
				find = true;
				break;
			}

			if (find)
			{
				// オーバーダイブスキルの守り
				var skill = GameFieldOverDiveSkillManager.Instance.FirstOrDefaultWithProbability( (GuardEnemyAttack_Weak x) => x.targetDiverIndex == idx && x.Invoke((int)attackType) == 1 );
				if ( skill != null ) {
					find = false;
					Vector3 pos = GameFieldDiverManager.Instance.diver_manager.Diver(idx).GetFacePosition();
					GameFieldEffectManager.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ODSKILL_DIVER_SHIELD, pos, ELEMENT.WHITE);
				}
			}

			if (find)
			{
				// 虚弱リストに登録
				weakInfo info = new weakInfo();
				info.diver_index = idx;
				info.count = changeCount;
				info.diver_id = -1;
				// Prefers a listed ID whose element matches the diver's, otherwise the first
				// listed ID.
				for (int j = 0; j < diverInfo.Count; j++)
				{
					if (diver.Element == diverInfo[j].elem)
					{
						info.diver_id = diverInfo[j].diver_id;
						break;
					}
				}
				if (info.diver_id < 0)
				{
					// With no IDs configured nobody can be weakened, so every pass returns false
					// and no sound plays.
					if (diverInfo.Count == 0)
						continue;
					// ダイバー未設定なら1番目のIDを登録
					info.diver_id = diverInfo[0].diver_id;
				}
				// ディバーステータス設定
				weakList.Add(info);
				diver.SetStatusWeak(diversData.DiverSets[info.diver_id].image_id, info.diver_id);

				// 虚弱エフェクト
				setEffect(diver, info);
				count++;
				// Checked after the increment, so a targetCount of 0 or less still weakens one
				// diver per pass.
				if (targetCount <= count)
					break;
			}
		}
		// Runs even when no diver changed.
		manager.CalcPartyAttackPower();
		manager.CalcPartyHealPoint();
		return 0 < count;
	}

	// リストア
	public override void Restore()
	{
		DiversData diversData = GameSystem.Instance.diverData;
		DiverManager manager = GameFieldDiverManager.Instance.diver_manager;
		// Rebuilds status and effects from weakList without changing any counts.
		foreach (weakInfo info in weakList)
		{
			DiverObject diver = manager.Diver(info.diver_index);
			diver.SetStatusWeak(diversData.DiverSets[info.diver_id].image_id, info.diver_id);

			// 虚弱エフェクト
			setEffect(diver, info);
		}
		manager.CalcPartyAttackPower();
		manager.CalcPartyHealPoint();
	}

	// エフェクト設定
	void setEffect(DiverObject diver, weakInfo info)
	{
		// エフェクト配置
		GameObject icon = diver.GetFaceIconObject();
		// The loop effect becomes diver.StatusEffect, which UpdateField relabels and destroys; the
		// change effect added below is not kept.
		GameObject ef = NGUITools.AddChild(icon, pfEffect);
		MenuUtil.LabelText(ef, "mofu_value", info.count.ToString());
		diver.StatusEffect = ef;
		diver.Status = DiverObject.STATUS.WEAK;

		//ダイバー変更エフェクト
		NGUITools.AddChild(icon, pfEffectGen);
	}
}
