/*
 * Puts poison on gems, tracked in poisonList by gem uid. Each entry holds the power and element
 * fixed by the last SetEnemyAttackParam. When a poisoned gem is deleted normally, CheckBlockDelete
 * sends negative life of that power to the party and removes the poison. CheckBlockDeleteBySkill
 * and Cancel remove the poison with no damage. Restore makes new effects for the kept entries
 * after a resume.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 毒宝石: 宝石に毒を付ける. 毒の宝石を消すとパーティが毒の攻撃力分のダメージを受ける.
/// </summary>
public class EnemyAttackPoison : EnemyAttack
{
	public class poisonInfo
	{
		public int uid = -1;
		public int power;
		public ELEMENT element = ELEMENT.PURPLE;
		public GameObject effect;

		public poisonInfo()
		{
		}

		/// <summary>
		/// Copies uid, power and element but not effect, so Restore must create a new effect.
		/// </summary>
		public poisonInfo(poisonInfo info)
		{
			uid = info.uid;
			power = info.power;
			element = info.element;
		}
	}

	public List<poisonInfo> poisonList = new List<poisonInfo>();

	private GameObject pfEffect;
	private int poisonPower;
	private ELEMENT poisonElement = ELEMENT.PURPLE;
	private int px, py;

	public EnemyAttackPoison()
	{
	}

	~EnemyAttackPoison()
	{
	}

	public override void Init()
	{
		pfEffect = Resources.Load("INGame/Gem_Poison") as GameObject;
	}

	protected override EnemyAttackManager.ATTACK_TYPE attackType
	{
		get { return EnemyAttackManager.ATTACK_TYPE.POISON; }
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enmy_guid);
		// param があればその値, 無ければ敵の毒攻撃力
		poisonPower = (0 < param) ? param : ((enemy != null) ? enemy.PoisonAttack : 0);
		// The enemy's own element is never used here; with no element given, the poison is PURPLE.
		poisonElement = (elem != ELEMENT.NONE) ? elem : ELEMENT.PURPLE;
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		BlockObject block = getBlock(x, y);
		// Allows one poison per gem. A gem already showing this attack's effect is skipped, as are
		// non-normal and locked gems.
		if (block == null || !block.IsNormal() || block.GetEffect(this) != null
			|| block.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK))
		{
			return;
		}
		poisonInfo info = new poisonInfo();
		info.uid = block.uid;
		info.power = poisonPower;
		info.element = poisonElement;
		info.effect = createEffect(x, y);
		block.SetEffect(this, info.effect, true);
		poisonList.Add(info);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_poison");
	}

	private GameObject createEffect(int x, int y)
	{
		GameObject effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.PanelGemTop, pfEffect);
		effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
		effect.transform.localScale = Vector3.one;
		return effect;
	}

	// 毒の宝石が消された: ダメージ
	public override void CheckBlockDelete(int x, int y)
	{
		poisonInfo info = find(x, y);
		if (info == null)
		{
			return;
		}
		// Damage is passed as negative life, so power 120 gives -120 in the poison's element.
		SingletonMonoBehaviour<GameSystem>.Instance.field.CreateEffectToLife(x, y, -info.power, info.element);
		release(info, x, y);
	}

	// スキル等で消された時は毒を受けない
	public override void CheckBlockDeleteBySkill(int x, int y)
	{
		poisonInfo info = find(x, y);
		if (info != null)
		{
			release(info, x, y);
		}
	}

	public override void Cancel(int num)
	{
		// Runs backwards over a list that release shrinks. Entries whose gem is gone are not
		// released here; the Clear below drops them.
		for (int i = poisonList.Count - 1; i >= 0; i--)
		{
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, poisonList[i].uid))
			{
				release(poisonList[i], px, py);
			}
		}
		poisonList.Clear();
	}

	private poisonInfo find(int x, int y)
	{
		BlockObject block = getBlock(x, y);
		if (block == null)
		{
			return null;
		}
		// Matches by uid, so the poison follows the gem when it moves.
		return poisonList.Find(p => p.uid == block.uid);
	}

	private void release(poisonInfo info, int x, int y)
	{
		// getBlock must return a block here, and every caller has already found one at x, y.
		getBlock(x, y).RemoveEffect(this, true);
		poisonList.Remove(info);
	}

	public override void Restore()
	{
		for (int i = poisonList.Count - 1; i >= 0; i--)
		{
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, poisonList[i].uid))
			{
				poisonList[i].effect = createEffect(px, py);
				getBlock(px, py).SetEffect(this, poisonList[i].effect, false);
			}
			else
			{
				poisonList.RemoveAt(i);
			}
		}
	}
}
