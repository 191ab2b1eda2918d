/*
 * Marks field cells, not gems, as void for some turns; voidList holds each cell, its remaining
 * turns and its effect. Placing on a cell that is already void keeps the longer turn count without
 * adding a second effect. BeginField counts every entry down and releases those that reach zero,
 * Cancel releases all of them, and IsVoid answers the manager's IsVoidField.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 無効マス: 指定マスを一定ターン無効にする. 無効マスの宝石は消しても攻撃・回復にならない.
/// </summary>
public class EnemyAttackVoid : EnemyAttack
{
	public class voidInfo
	{
		public int x;
		public int y;
		public int turn;			// 残りターン
		public GameObject effect;

		public voidInfo()
		{
		}

		/// <summary>
		/// effect is not copied, and Restore recreates it.
		/// </summary>
		public voidInfo(voidInfo info)
		{
			x = info.x;
			y = info.y;
			turn = info.turn;
		}
	}

	public List<voidInfo> voidList = new List<voidInfo>();

	private GameObject pfEffect;
	private int voidTurn = 3;

	public EnemyAttackVoid()
	{
	}

	~EnemyAttackVoid()
	{
	}

	public override void Init()
	{
		pfEffect = Resources.Load("INGame/Effect_Void") as GameObject;
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		voidTurn = (0 < param) ? param : 3;
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		voidInfo info = voidList.Find(v => v.x == x && v.y == y);
		if (info != null)
		{
			// Example: with 1 turn left and voidTurn 3, the cell gets 3 turns, with no new effect
			// or sound.
			info.turn = Mathf.Max(info.turn, voidTurn);
			return;
		}
		info = new voidInfo();
		info.x = x;
		info.y = y;
		info.turn = voidTurn;
		info.effect = createEffect(x, y);
		voidList.Add(info);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_void");
	}

	private GameObject createEffect(int x, int y)
	{
		GameObject effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.PanelGemTop, pfEffect);
		effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
		effect.transform.localScale = Vector3.one;
		return effect;
	}

	// 無効マスか
	public bool IsVoid(int x, int y)
	{
		return voidList.Exists(v => v.x == x && v.y == y);
	}

	// 敵ターンの始めに残りターンを減らす
	public override void BeginField()
	{
		for (int i = voidList.Count - 1; i >= 0; i--)
		{
			// Runs backwards because release removes entries; a turn count of 3 ends on the third
			// BeginField.
			if (--voidList[i].turn <= 0)
			{
				release(i);
			}
		}
	}

	public override void Cancel(int num)
	{
		for (int i = voidList.Count - 1; i >= 0; i--)
		{
			release(i);
		}
	}

	private void release(int i)
	{
		if (voidList[i].effect != null)
		{
			Object.Destroy(voidList[i].effect);
		}
		voidList.RemoveAt(i);
	}

	public override void Restore()
	{
		foreach (voidInfo info in voidList)
		{
			// Every entry gets a new effect, because effects are not part of the copied data.
			info.effect = createEffect(info.x, info.y);
		}
	}
}
