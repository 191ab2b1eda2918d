using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// 女神情報
/// The goddesses (xml/goddess_data: a list of GoddessData elements), keyed by goddess id: one for
/// each area, with the area's id (3 has no area), and 99 for the battle without a goddess.
/// </summary>
public class GoddessesData : SingletonMonoBehaviour<GoddessesData>
{
	private const string FILE_NAME = "goddess_data";

	private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<GoddessData>), new XmlRootAttribute("goddesses"));

	public class GoddessData
	{
		public const int DIALOGUE_ATK_NUM = 3;				// 攻撃時の台詞
		public const int DIALOGUE_DEF_NUM = 5;				// 開始, 延長, 待機(3)

		public int		id;
		public string	god_name;
		public int		image_id;
		public int		attribution;						// 1:白 2:赤 3:青 4:緑 5:紫 99:全属性
		public Color	bg_color = Color.white;
		public string[]	dialogue_atk = new string[DIALOGUE_ATK_NUM];
		public string[]	dialogue_def = new string[DIALOGUE_DEF_NUM];
		public string	voice_home;
		public string	voice_select;
		public string	voice_18_extend;
		public string	voice_18_bye;
		public string[]	voice_18 = new string[3];
		public string[]	voice_18_battle = new string[3];
		public string[]	voice_result = new string[3];
		public int		skill;								// 女神スキル (GoddessSkill.SKILL) 0:女神の加護 1:ダメージカット 2:追撃 3:スコアアップ
		public float	skill_rate = 1.0f;					// ダメージカットは受けるダメージの倍率, スコアアップはスコアの倍率
		public int		skill_point;						// 追撃の攻撃力
	}

	public Dictionary<int, GoddessData> GoddessDataSets = new Dictionary<int, GoddessData>();

	/// <summary>
	/// Reads the table again, replacing the one in memory.
	/// </summary>
	public void Load()
	{
		GoddessDataSets.Clear();
		foreach (GoddessData data in (List<GoddessData>)serializer.Deserialize(new StringReader(GameResourceManager.Instance.LoadXML(FILE_NAME))))
		{
			GoddessDataSets[data.id] = data;
		}
	}
}
