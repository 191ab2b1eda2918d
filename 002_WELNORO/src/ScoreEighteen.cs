/*
 * Adds to the inherited 18 rate 0.1 per goddess continue count (count 5 gives +0.5), and a flat +2
 * from count 17 up; aggregation returns b18.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ScoreEighteen : ScoreBase
{
	public ScoreEighteen() : base()
	{
	}
	
	public override ObscuredBool CanAggregate( ScorePointData data = null )
	{
		return b18;
	}
	
	//18コンボ達成 倍率
	public override ObscuredFloat score_rate_18
	{
		get
		{
			// ゲーム開始時に1がセットされているので、1を引く
			int val = Mathf.Min( SingletonMonoBehaviour<GameSystem>.Instance.field.goddessContinueCount + 1, 18 );
			ObscuredFloat result = m_score_rate_18 + (val == 18 ? 2f : (int)(val-1) * 0.1f);
			return result;
		}
	}
}
