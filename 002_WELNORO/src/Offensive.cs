/// <summary>
/// スキル:攻撃の歓び
/// ATK上昇と引き替えに自動回復0に
/// </summary>
public class Offensive : RateUpSkill
{
	/// <summary>
	/// Load sets the game's NoHeal flag and zeroes every diver's heal point. Attack queries then
	/// return skillData.rate regardless of element.
	/// </summary>
	protected override void CallOnLoad(int index)
	{
		// 回復0
		GameSystem.Instance.NoHeal = true;
		for (int i = 0; i < GameFieldDiverManager.Instance.diver_manager.GetDiverNum(); i++)
		{
			var diver = GameFieldDiverManager.Instance.diver_manager.Diver(i);
			diver.Healpoint = 0;
		}
	}

	protected override float AtkRate(ELEMENT elem)
	{
		return skillData.rate;
	}
}
