/*
 * Holds the battle party as an ordered list of DiverObject and keeps one shared HP pool, its
 * display value and the party heal power. Both HP and heal power are summed from each diver's
 * stats times the leader-skill rates from RateUpSkill. Damage goes through Guard before
 * SetDamagePoint, which records the hit so Counter can send a share of it back through the field.
 * Each frame, update moves the shown HP toward the real HP and writes the gauge and label set by
 * SetGauge. Face-icon highlighting is built in three steps: BeginDiversActiveElement, any number
 * of SetDiversActiveElement calls, then EndDiversActiveElement, while the skillAtk and lockAll
 * flags decide whether an icon touch may start a skill.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// パーティ (ダイバーの並び) の管理
/// パーティのHP・回復力, ターンごとの回復のチャージ, 顔アイコンの表示 (攻撃する属性の強調,
/// スキルの発動待ち), ダメージと防御, プレイヤーの状態を扱う.
/// </summary>
public class DiverManager
{
	// プレイヤーの状態
	public enum PlayerCondition
	{
		SealGoddess,	// 女神封印
	}

	/// <summary>
	/// Party order is the order of Add calls, and the indexes used by DiverIndex, GetDiversIndex
	/// and SetDiverSkillActiveElement refer to it.
	/// </summary>
	private List<DiverObject> divers = new List<DiverObject>();
	/// <summary>
	/// Used as a set: AddPlayerCondition skips duplicates, so one RemovePlayerCondition call clears
	/// a condition fully.
	/// </summary>
	private List<PlayerCondition> conditions = new List<PlayerCondition>();

	// パーティのHP (表示は DispHitpoint が追いかける)
	public int Hitpoint;
	public int MaxHitpoint;
	public int DispHitpoint;

	// パーティの回復力
	public int Healpoint;

	// このターンに溜めた回復と, マルチ宝石のコンボ分
	public int ChargePoint;
	public int ChargePointCombo;
	// 選択中の宝石で回復する見込み
	public int HealPointEstimate;

	// スキル攻撃中 (顔アイコンのタッチを受けない)
	private bool skillAtk;
	// 全員ロック中 (敵ターン等)
	private bool lockAll;

	// 最後に受けたダメージ (反撃用)
	private int lastDamage;
	/// <summary>
	/// Element of the last hit, which Counter uses when counterElement is NONE.
	/// </summary>
	private ELEMENT lastDamageElement = ELEMENT.NONE;

	// 反撃スキル: 残りターンの間, 受けたダメージの counterRate ％を返す
	public int counterTurn;
	public int counterRate;
	public ELEMENT counterElement = ELEMENT.NONE;
	/// <summary>
	/// Starts at -1 so the first enemy turn Counter sees differs from it.
	/// </summary>
	private int counterEnemyTurn = -1;	// 反撃している敵ターン

	// HPゲージ
	private UISlider hpGauge;
	private UILabel hpLabel;

	public DiverManager()
	{
	}

	public void Add(DiverObject diver)
	{
		divers.Add(diver);
	}

	public void SetGauge(UISlider gauge, UILabel label)
	{
		hpGauge = gauge;
		hpLabel = label;
	}

	public DiverObject Diver(int index)
	{
		// An out-of-range index gives null rather than throwing.
		return (0 <= index && index < divers.Count) ? divers[index] : null;
	}

	public int GetDiverNum()
	{
		return divers.Count;
	}

	public List<DiverObject> GetDivers()
	{
		// Returns the live list, not a copy, so changes made by the caller change the party.
		return divers;
	}

	public int DiverIndex(DiverObject diver)
	{
		return divers.IndexOf(diver);
	}

	//--------------------
	// 能力
	//--------------------
	// リーダースキル込みのパーティHP. 今のHPは最大HPの増減に合わせる
	public void CalcPartyHitpoint()
	{
		int max = 0;
		foreach (DiverObject diver in divers)
		{
			// Each diver's HP is scaled by its leader-skill life rate and truncated before
			// summing, e.g. 1500 at rate 1.5 adds 2250.
			max += (int)(diver.Hitpoint * RateUpSkill.LifeRate(diver.Element, diver.ElementSub, diver.DiverType));
		}
		// Keeps the amount of HP already lost, not the ratio: with max 1000 and HP 700 the loss is
		// 300, so a new max of 1200 gives HP 900 and a new max of 200 gives 0.
		int lost = MaxHitpoint - Hitpoint;
		// Kept at least 1, so the party never has a zero maximum after this call.
		MaxHitpoint = Mathf.Max(max, 1);
		Hitpoint = Mathf.Clamp(MaxHitpoint - lost, 0, MaxHitpoint);
	}

	// 攻撃力は宝石の攻撃の計算でリーダースキルを掛けるので, 姿の変化をHPに反映するだけ
	public void CalcPartyAttackPower()
	{
		CalcPartyHitpoint();
	}

	// リーダースキル込みのパーティ回復力
	public void CalcPartyHealPoint()
	{
		int heal = 0;
		// With the game's NoHeal flag set, the party heal power is 0 whatever the divers have.
		if (!SingletonMonoBehaviour<GameSystem>.Instance.NoHeal)
		{
			foreach (DiverObject diver in divers)
			{
				heal += (int)(diver.Healpoint * RateUpSkill.HealRate(diver.Element, diver.ElementSub, diver.DiverType));
			}
		}
		Healpoint = heal;
	}

	//--------------------
	// HP
	//--------------------
	public bool CheckDiversAlive()
	{
		return Hitpoint > 0;
	}

	// 回復 (bDisp: 表示もすぐ合わせる)
	public void SetHealPoint(int heal, bool bDisp)
	{
		// Clamped to 0..MaxHitpoint, so a negative heal lowers HP; with bDisp false the gauge
		// catches up gradually in update.
		Hitpoint = Mathf.Clamp(Hitpoint + heal, 0, MaxHitpoint);
		if (bDisp)
		{
			DispHitpoint = Hitpoint;
		}
	}

	// ダメージ
	public void SetDamagePoint(int point, ELEMENT elem)
	{
		Hitpoint = Mathf.Clamp(Hitpoint - point, 0, MaxHitpoint);
		// The raw point is stored, not the clamped loss, so a 500 hit on 200 HP still counts as
		// 500 for a counter.
		lastDamage = point;
		lastDamageElement = elem;
	}

	// ガードタイプのダイバーの防御: 攻撃と同じ属性のガードタイプ1人につき2割減らす
	public int Guard(int point, ELEMENT elem)
	{
		float rate = 1.0f;
		foreach (DiverObject diver in divers)
		{
			if (diver.DiverType == DiverObject.DIVER_TYPE.GUARD && diver.Status == DiverObject.STATUS.NORMAL
				&& (diver.Element == elem || diver.ElementSub == elem))
			{
				// Reductions multiply: two matching guards give 0.8 × 0.8 = 0.64, so 1000 becomes
				// 640. A diver matching on both main and sub element still counts once, and locked
				// or weakened guards do not count.
				rate *= 0.8f;
			}
		}
		return (int)(point * rate);
	}

	// 反撃スキル中なら, 受けたダメージを敵へ返す. 攻撃を受けた敵ターンごとに残りターンが1つ減る
	public void Counter()
	{
		int turn = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.EnemyTotalTurn;
		// Remaining turns drop only on the first call in a new enemy turn; further hits in the
		// same enemy turn reuse it without spending another.
		if (turn != counterEnemyTurn && 0 < counterTurn)
		{
			counterEnemyTurn = turn;
			counterTurn--;
		}
		// If counterTurn was already 0 at a new enemy turn, counterEnemyTurn stays old and the hit
		// is dropped; it is also dropped when no damage was taken or the party is dead.
		if (turn != counterEnemyTurn || lastDamage <= 0 || !CheckDiversAlive())
		{
			lastDamage = 0;
			return;
		}
		ELEMENT elem = (counterElement != ELEMENT.NONE) ? counterElement : lastDamageElement;
		// Integer percent: 300 damage at rate 50 gives 150, and rate 0 sends nothing.
		int dmg = lastDamage * counterRate / 100;
		lastDamage = 0;
		if (dmg > 0)
		{
			SingletonMonoBehaviour<GameSystem>.Instance.field.CounterAttack(elem, dmg);
		}
	}

	// HP表示を今のHPへ近づける
	public void update()
	{
		if (DispHitpoint != Hitpoint)
		{
			int diff = Hitpoint - DispHitpoint;
			// Moves an eighth of the gap per call, at least 1: going from 1000 to 800 the gap of
			// 200 gives a step of 25, then 21, and so on, and Min/Max stops it overshooting.
			int step = Mathf.Max(Mathf.Abs(diff) / 8, 1);
			DispHitpoint += (diff > 0) ? Mathf.Min(step, diff) : Mathf.Max(-step, diff);
		}
		if (hpGauge != null)
		{
			hpGauge.value = (MaxHitpoint > 0) ? (float)DispHitpoint / MaxHitpoint : 0f;
		}
		if (hpLabel != null)
		{
			hpLabel.text = string.Format("{0}/{1}", DispHitpoint, MaxHitpoint);
		}
	}

	//--------------------
	// チャージ
	//--------------------
	public void ClearChargePoint()
	{
		ChargePoint = 0;
		ChargePointCombo = 0;
		// Resets the party totals and each diver's own charges, including its per-element totals.
		foreach (DiverObject diver in divers)
		{
			diver.ClearChargePoint();
		}
	}

	// 見込みを消す (bHeal: 回復の見込みも)
	public void ClearChargePointEstimate(bool bHeal)
	{
		foreach (DiverObject diver in divers)
		{
			diver.ChargePointEstimate = 0;
		}
		if (bHeal)
		{
			HealPointEstimate = 0;
		}
	}

	// 属性の宝石で攻撃するダイバー (主属性 / 副属性)
	public void GetDiversIndex(ELEMENT elem, ref List<int> list, ref List<int> list_sub)
	{
		// Locked divers are skipped. The lists are not cleared and Contains stops duplicates, so
		// one call per element collects the union; a diver whose main and sub both equal elem
		// lands in both lists.
		for (int i = 0; i < divers.Count; i++)
		{
			DiverObject diver = divers[i];
			if (diver.Status == DiverObject.STATUS.LOCK)
			{
				continue;
			}
			if (diver.Element == elem && !list.Contains(i))
			{
				list.Add(i);
			}
			if (diver.ElementSub != ELEMENT.NONE && diver.ElementSub == elem && !list_sub.Contains(i))
			{
				list_sub.Add(i);
			}
		}
	}

	// 攻撃できるダイバー全員
	public void GetDiversIndexAll(ref List<int> list)
	{
		// Same rule as above: locked divers are left out and indexes already in the list are not
		// added again.
		for (int i = 0; i < divers.Count; i++)
		{
			if (divers[i].Status != DiverObject.STATUS.LOCK && !list.Contains(i))
			{
				list.Add(i);
			}
		}
	}

	//--------------------
	// 攻撃する属性の強調表示
	//--------------------
	private List<ELEMENT> activeElements = new List<ELEMENT>();

	public void BeginDiversActiveElement()
	{
		activeElements.Clear();
	}

	public void SetDiversActiveElement(ELEMENT elem)
	{
		// NONE clears every element added so far.
		if (elem == ELEMENT.NONE)
		{
			activeElements.Clear();
		}
		else if (!activeElements.Contains(elem))
		{
			activeElements.Add(elem);
		}
	}

	public void EndDiversActiveElement()
	{
		UpdateDiversActiveElement();
	}

	public void UpdateDiversActiveElement()
	{
		foreach (DiverObject diver in divers)
		{
			if (diver.FaceIcon == null)
			{
				continue;
			}
			// Locked divers are never lit, even when their element is active.
			bool main = activeElements.Contains(diver.Element) && diver.Status != DiverObject.STATUS.LOCK;
			bool sub = diver.ElementSub != ELEMENT.NONE && activeElements.Contains(diver.ElementSub) && diver.Status != DiverObject.STATUS.LOCK;
			diver.FaceIcon.GemCharge(main);
			diver.FaceIcon.GemChargeSub(sub);
		}
	}

	// スキルを使うダイバーだけを強調
	public void SetDiverSkillActiveElement(int index)
	{
		for (int i = 0; i < divers.Count; i++)
		{
			if (divers[i].FaceIcon != null)
			{
				// Only the diver at index is lit; an index of -1 or one out of range unlights all.
				divers[i].FaceIcon.GemCharge(i == index);
				divers[i].FaceIcon.GemChargeSub(false);
			}
		}
	}

	public void ClearDiversActiveElement()
	{
		activeElements.Clear();
		foreach (DiverObject diver in divers)
		{
			if (diver.FaceIcon != null)
			{
				diver.FaceIcon.GemCharge(false);
				diver.FaceIcon.GemChargeSub(false);
				// Also turns off the attack display.
				diver.FaceIcon.Attack(false);
			}
		}
	}

	//--------------------
	// スキル
	//--------------------
	public void AddDiverSkillGauge(int num)
	{
		foreach (DiverObject diver in divers)
		{
			// 行動不能の間はゲージが溜まらない
			if (diver.Status != DiverObject.STATUS.LOCK)
			{
				diver.AddSkillGauge(num);
			}
		}
	}

	/// <summary>
	/// 顔アイコンのタッチでスキルの発動を決めたダイバー (無ければ null)
	/// </summary>
	public DiverObject CheckDiversSkillStarted()
	{
		foreach (DiverObject diver in divers)
		{
			// A touch starts a skill only outside a skill attack and the all-lock, and only for a
			// NORMAL diver whose skill is charged and not yet used this turn.
			if (diver.FaceIcon != null && diver.FaceIcon.TouchTest() && !skillAtk && !lockAll)
			{
				if (diver.skill != null && diver.Status == DiverObject.STATUS.NORMAL
					&& diver.skill.IsSkillCharged() && !diver.currentTurnInSkillUsed)
				{
					diver.skill.StartSkill();
				}
			}
			// This check is apart from the touch, so a diver whose skill is already started is
			// returned on later calls too. The first started skill ends the scan, and later icons'
			// touches go untested in that call.
			if (diver.skill != null && diver.skill.IsSkillStarted())
			{
				return diver;
			}
		}
		return null;
	}

	public void SetSkillAtk(bool bAtk)
	{
		skillAtk = bAtk;
	}

	public void ResetCurrentTurnInSkillUsed()
	{
		foreach (DiverObject diver in divers)
		{
			// Without this, a diver that used its skill stays barred from starting one.
			diver.currentTurnInSkillUsed = false;
		}
	}

	// 全員のタッチを止める / 戻す
	public void SetDiversLockAll(bool bLock)
	{
		lockAll = bLock;
		foreach (DiverObject diver in divers)
		{
			if (diver.FaceIcon != null)
			{
				// Pending touches are cancelled both when locking and when unlocking.
				diver.FaceIcon.TouchCancel();
			}
		}
	}

	// 負けた時: 全員のアイコンを暗くする
	public void SetDiversDisableAll()
	{
		// Only SetDiversLockAll(false) clears this lock again.
		lockAll = true;
		foreach (DiverObject diver in divers)
		{
			if (diver.FaceIcon != null)
			{
				diver.FaceIcon.TouchIcon(-1);
			}
		}
	}

	// 顔アイコンの一時的な表示制限
	public void SetIPFiltering(bool isFiltering)
	{
		foreach (DiverObject diver in divers)
		{
			if (diver.FaceIcon != null)
			{
				diver.FaceIcon.SetIPFiltering(0, diver.DiverID, isFiltering);
			}
		}
	}

	// 毒攻撃のターンを進める
	public void ClearPoison()
	{
		foreach (DiverObject diver in divers)
		{
			if (0 < diver.poisonTurnLeft)
			{
				// Stops at 0.
				diver.poisonTurnLeft--;
			}
		}
	}

	//--------------------
	// プレイヤーの状態
	//--------------------
	public bool IsCondition(PlayerCondition condition)
	{
		return conditions.Contains(condition);
	}

	public void AddPlayerCondition(PlayerCondition condition)
	{
		if (!conditions.Contains(condition))
		{
			conditions.Add(condition);
		}
	}

	public void RemovePlayerCondition(PlayerCondition condition)
	{
		conditions.Remove(condition);
	}
}
