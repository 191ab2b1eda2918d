/*
 * Counter stance per enemy. SetEnemyAttackParam stores the turns, power, element and enemy guid,
 * and SetEnemyAttackStart then creates or refreshes that enemy's entry in counterList and
 * subscribes to its OnDamage. onDamage marks the entry as hit. BeginField fires the counter
 * through CreateEffectToLife and counts the stance down. DeleteIcon removes the icon, the handler
 * and the entry, and Restore resubscribes after a resume.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 反撃 (ビーム): 敵が指定ターンの間反撃の構えを取る. 構えの間に攻撃を受けると,
/// 次の敵ターンの始めにパーティへ反撃する.
/// </summary>
public class EnemyAttackCounterAttack : EnemyAttack
{
	public class CounterAttackInfo
	{
		public int enemy_guid;
		public int turn;				// 構えの残りターン
		public int power;				// 反撃の攻撃力
		public ELEMENT element = ELEMENT.NONE;
		public bool hit;				// 構えの間に攻撃を受けた
		public GameObject icon;

		public CounterAttackInfo()
		{
		}

		/// <summary>
		/// The icon is not copied; Restore's call to watch creates a new one.
		/// </summary>
		public CounterAttackInfo(CounterAttackInfo info)
		{
			enemy_guid = info.enemy_guid;
			turn = info.turn;
			power = info.power;
			element = info.element;
			hit = info.hit;
		}
	}

	public List<CounterAttackInfo> counterList = new List<CounterAttackInfo>();

	private GameObject pfIcon;
	private int counterTurn = 1;
	private int counterPower;
	private ELEMENT counterElement = ELEMENT.NONE;
	private int counterEnemy;

	public EnemyAttackCounterAttack()
	{
	}

	~EnemyAttackCounterAttack()
	{
	}

	public override void Init()
	{
		pfIcon = Resources.Load("INGame/Icon_Counter") as GameObject;
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enmy_guid);
		// A param of zero or less gives a one-turn stance.
		counterTurn = (0 < param) ? param : 1;
		counterPower = (enemy != null) ? enemy.BaseAttack : 0;
		counterElement = (elem != ELEMENT.NONE) ? elem : ((enemy != null) ? enemy.Element : ELEMENT.NONE);
		counterEnemy = enmy_guid;
	}

	public override void SetEnemyAttackStart()
	{
		// An enemy that takes the stance again reuses its entry, so its turn count is reset
		// instead of a second entry being added.
		CounterAttackInfo info = counterList.Find(c => c.enemy_guid == counterEnemy);
		if (info == null)
		{
			info = new CounterAttackInfo();
			info.enemy_guid = counterEnemy;
			counterList.Add(info);
		}
		info.turn = counterTurn;
		info.power = counterPower;
		info.element = counterElement;
		// Damage taken before this stance does not count.
		info.hit = false;
		watch(info);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_counter");
	}

	// 敵のダメージを見張り, アイコンを出す
	private void watch(CounterAttackInfo info)
	{
		EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(info.enemy_guid);
		if (enemy == null)
		{
			return;
		}
		// Removing before adding keeps a single subscription when watch runs again for the same
		// enemy.
		enemy.OnDamage -= onDamage;
		enemy.OnDamage += onDamage;
		// The icon is created only once per entry.
		if (info.icon == null && enemy.enemy_disp != null && pfIcon != null)
		{
			info.icon = NGUITools.AddChild(enemy.enemy_disp.GetPanelRoot(), pfIcon);
		}
	}

	private void onDamage(int guid, int hp)
	{
		CounterAttackInfo info = counterList.Find(c => c.enemy_guid == guid);
		// Damage is recorded only when hp is positive.
		if (info != null && 0 < hp)
		{
			info.hit = true;
		}
	}

	// 敵ターンの始め: 攻撃を受けていた敵が反撃し, 構えのターンを減らす
	public override void BeginField()
	{
		EnemyManager enemy_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		// Iterates backwards because DeleteIcon removes entries from counterList.
		for (int i = counterList.Count - 1; i >= 0; i--)
		{
			CounterAttackInfo info = counterList[i];
			EnemyObject enemy = enemy_manager.GetEnemy(info.enemy_guid);
			// A missing or defeated enemy loses its stance without countering.
			if (enemy == null || enemy.isNoHp())
			{
				DeleteIcon(info.enemy_guid);
				continue;
			}
			if (info.hit)
			{
				info.hit = false;
				SingletonMonoBehaviour<GameSystem>.Instance.field.CreateEffectToLife(enemy_manager.GetEnemyIndex(info.enemy_guid), info.power, info.element);
			}
			// The counter fires before the decrement, so a hit in the last stance turn still
			// counters. For example, turn 2 is kept once and removed on the second BeginField.
			if (--info.turn <= 0)
			{
				DeleteIcon(info.enemy_guid);
			}
		}
	}

	// 反撃の構えを解く
	public void DeleteIcon(int enemy_guid)
	{
		CounterAttackInfo info = counterList.Find(c => c.enemy_guid == enemy_guid);
		if (info == null)
		{
			return;
		}
		if (info.icon != null)
		{
			Object.Destroy(info.icon);
		}
		EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enemy_guid);
		if (enemy != null)
		{
			enemy.OnDamage -= onDamage;
		}
		counterList.Remove(info);
	}

	public override void Cancel(int num)
	{
		// Ignores num and ends every stance.
		for (int i = counterList.Count - 1; i >= 0; i--)
		{
			DeleteIcon(counterList[i].enemy_guid);
		}
	}

	public override void Restore()
	{
		// Only the handler and icon are rebuilt; turn, power and hit come from the restored
		// entries.
		foreach (CounterAttackInfo info in counterList)
		{
			watch(info);
		}
	}
}
