/*
 * Fills the skill card through CSItem and shows the skill's sell coins and exchange points from
 * the same master dictionary. Start hooks the close button, which also answers the back key, and
 * starts the window's switch animation.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 持っているカスタムスキル一つの詳細 (ダイバー一覧のカスタムスキルのタブから開く).
/// スキルの表示と売った時のコイン, 交換ポイント. 閉じるボタンで消える.
/// </summary>
public class CsSkillProfileWindow : MonoBehaviour
{
	[SerializeField] private CSItem _item;
	[SerializeField] private UILabel _sellCoin;
	[SerializeField] private UILabel _sellPoint;
	[SerializeField] private ButtonObject _btnClose;

	void Start()
	{
		_btnClose.callBack = onClickClose;
		_btnClose.enableBack();
		MenuUtil.SetBool( gameObject, null, "switch", true );
	}

	/// <summary>
	/// sid はスキルのマスター ID.
	/// </summary>
	public void setItem( int sid )
	{
		_item.initWithSid( sid );
		Dictionary<int,OverDiveSkillData> dic = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		// An unknown ID leaves both labels as they were, just as CSItem leaves its card unchanged.
		if ( dic.ContainsKey( sid ) ) {
			_sellCoin.text = dic[sid].sell_get_coin.ToString();
			_sellPoint.text = dic[sid].sell_exchange_point.ToString();
		}
	}

	public void onClickClose( int idx, int param )
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		NGUITools.Destroy( gameObject );
	}
}
