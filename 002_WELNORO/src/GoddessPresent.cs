/// <summary>
/// リーダースキル: 女神がいるターンの終わりごとに, パーティの最大HPの rate 分を回復する.
/// </summary>
public class GoddessPresent : LeaderSkill
{
	public void Present()
	{
		DiverManager divers = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		int heal = (int)(divers.MaxHitpoint * skillData.rate);
		if (heal > 0)
		{
			divers.SetHealPoint(heal, false);
		}
	}
}
