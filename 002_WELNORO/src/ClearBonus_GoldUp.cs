using UnityEngine;


/// <summary>
/// スキル:[ザヴィエル]探求者の器
/// 獲得ゴールドUP（ゲーム内でゴールドが出てくるクエストP 2e7e1450838efd54d7557fd9fe342fff8ecada15)
/// </summary>
public class ClearBonus_GoldUp : OverDiveSkillData
{
}
