/// <summary>
/// 女神封印: 指定ターンの間, 女神を呼べなくする (プレイヤー状態 SealGoddess).
/// 敵ターンの始めに1ターンずつ減り, 0 で解除.
/// </summary>
public class EnemyAttackSealGoddess : EnemyAttack
{
	// 封印の残りターン
	public int SealTurn = 0;

	/// <summary>
	/// Default length when param is 0 or less.
	/// </summary>
	private int sealParam = 1;

	public EnemyAttackSealGoddess()
	{
	}

	~EnemyAttackSealGoddess()
	{
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		sealParam = (0 < param) ? param : 1;
	}

	public override void SetEnemyAttackStart()
	{
		// 重ねがけは長い方
		if (SealTurn < sealParam)
		{
			// Example: with 2 turns left and param 3, the seal becomes 3; with 4 left and param 3,
			// it stays 4.
			SealTurn = sealParam;
		}
		// The condition is added on every start, even while the player is already sealed.
		SingletonMonoBehaviour<GameSystem>.Instance.field.AddPlayerCondition(DiverManager.PlayerCondition.SealGoddess);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("seal_goddess");
	}

	public override void BeginField()
	{
		if (SealTurn <= 0)
		{
			return;
		}
		// Counts down at each BeginField, so a seal of 1 ends at the next one and the condition is
		// removed then.
		if (--SealTurn <= 0)
		{
			SealTurn = 0;
			SingletonMonoBehaviour<GameSystem>.Instance.field.RemovePlayerCondition(DiverManager.PlayerCondition.SealGoddess);
		}
	}

	// 攻撃の無効化
	public override void Cancel(int num)
	{
		if (SealTurn > 0)
		{
			SealTurn = 0;
			SingletonMonoBehaviour<GameSystem>.Instance.field.RemovePlayerCondition(DiverManager.PlayerCondition.SealGoddess);
		}
	}

	// 中断からの復帰
	public override void Restore()
	{
		if (SealTurn > 0)
		{
			// Only SealTurn is kept over a resume, so the player condition is put back from it.
			SingletonMonoBehaviour<GameSystem>.Instance.field.AddPlayerCondition(DiverManager.PlayerCondition.SealGoddess);
		}
	}
}
