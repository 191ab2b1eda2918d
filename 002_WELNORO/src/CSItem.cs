using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カスタムスキル (オーバーダイブスキルのマスター) 一つの表示. アイコン, 名前, 説明.
/// </summary>
public class CSItem : MonoBehaviour
{
	[SerializeField] private GameObject _icon;
	[SerializeField] private UILabel _name;
	[SerializeField] private UILabel _description;

	/// <summary>
	/// sid はスキルのマスター ID. 知らない ID は何も変えない.
	/// </summary>
	public void initWithSid( int sid )
	{
		Dictionary<int,OverDiveSkillData> dic = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		if ( !dic.ContainsKey( sid ) ) {
			return;
		}
		if ( !string.IsNullOrEmpty( dic[sid].skill_icon ) ) {
			MenuUtil.TextureASync( _icon, null, dic[sid].skill_icon );
		}
		_name.text = dic[sid].skill_name;
		_description.text = dic[sid].ToString();
	}
}
