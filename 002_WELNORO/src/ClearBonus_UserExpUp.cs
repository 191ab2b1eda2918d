using UnityEngine;


/// <summary>
/// スキル:[ザヴィエル]探求者の士
/// クリア時UserEXPUP（EXもらえるクエストQ a12cdef5f496f1293dd1d6cfcd24b299a9d5f1d5)
/// </summary>
public class ClearBonus_UserExpUp : OverDiveSkillData
{
}
