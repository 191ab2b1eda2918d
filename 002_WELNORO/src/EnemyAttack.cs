using UnityEngine;

/**
 * 敵攻撃スキルの基底
 * EnemyAttackManager が攻撃IDごとに1つずつ持ち, フィールドの進行に合わせて呼び出す.
 * 専用クラスを持たない攻撃IDはこのクラスのまま (何もしない) で並ぶ.
 */
public class EnemyAttack
{
	// このフィールド更新で処理済み (EndField で戻す)
	protected bool b_done = false;

	// オーバーダイブスキルで防げる攻撃の種類
	protected virtual EnemyAttackManager.ATTACK_TYPE attackType
	{
		get { return EnemyAttackManager.ATTACK_TYPE.NONE; }
	}

	public EnemyAttack()
	{
	}

	~EnemyAttack(){}

	// 生成直後の初期化
	public virtual void Init()
	{
	}

	// 毎フレーム更新
	public virtual void update()
	{
	}

	// 敵ターン開始
	public virtual void BeginField()
	{
	}

	// 敵ターンのフィールド更新 (ブロック攻撃が起きたら true)
	public virtual bool UpdateField()
	{
		return false;
	}

	// 敵の行動後のフィールド更新 (演出待ちがあれば true)
	public virtual bool UpdateFieldAfter()
	{
		return false;
	}

	// ターン終了
	public virtual void EndField()
	{
		b_done = false;
	}

	// フィールドを変化させている最中か
	public virtual bool IsChangeField()
	{
		return false;
	}

	// カウントにターンを加える
	public virtual void AddTurn(int turn)
	{
	}

	// 全攻撃を元に戻す
	public virtual void Reset()
	{
	}

	// 攻撃の無効化 (num の意味は攻撃ごと)
	public virtual void Cancel(int num)
	{
	}

	// 攻撃開始 (対象マスの設定前)
	public virtual void SetEnemyAttackStart()
	{
	}

	// 攻撃パラメータ
	public virtual void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
	}

	// 指定マスに攻撃
	public virtual void SetEnemyAttack(int x, int y, int enemy_guid)
	{
	}

	// 攻撃終了 (対象マスの設定後)
	public virtual void SetEnemyAttackEnd()
	{
	}

	// ブロックが消された
	public virtual void CheckBlockDelete(int x, int y)
	{
	}

	// ブロックがスキルで消された
	public virtual void CheckBlockDeleteBySkill(int x, int y)
	{
		CheckBlockDelete(x, y);
	}

	// ブロックがフィールドの下段に落ちた
	public virtual void CheckFieldBottom(int x, int y)
	{
	}

	// 指定マスの攻撃を解除
	public virtual void ReleaseAttackBlock(int x, int y)
	{
	}

	// 中断からの復帰 (リスト復元後)
	public virtual void Restore()
	{
	}

	// 中断からの復帰 (ブロック単位)
	public virtual void Restore(BlockObject block, int x, int y)
	{
	}

	// フィールドのブロック
	protected BlockObject getBlock(int x, int y)
	{
		return SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y];
	}
}
