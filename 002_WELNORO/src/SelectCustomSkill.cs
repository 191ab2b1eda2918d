/*
 * A popup for choosing the custom skill to equip on one diver. initWithID shows the current skill,
 * or a "none" title, and fills the grid from the diver list response. Tapping an entry opens a
 * confirmation popup. Its confirm callback starts a coroutine that sends SET_CUSTOM_SKILL and
 * polls ServerClient until it is no longer busy. On RESULT 1 it reports the new inventory id
 * through callBack and destroys the popup. Cancel destroys it without calling back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectCustomSkill : MonoBehaviour
{
	[SerializeField,HideInInspector] public int callBackParam;
	[SerializeField,HideInInspector] public callbackSelect callBack;
	[HideInInspector] public delegate void callbackSelect( int sid );
	
	[SerializeField] private CSItem _curItem;
	[SerializeField] private GameObject _titleNone;
	[SerializeField] private UIScrollView _scrollView;
	[SerializeField] private UIGrid _grid;
	[SerializeField] private GameObject _prefabItem;
	[SerializeField] private GameObject _prefabConfirm;
	[SerializeField] private ButtonObject _cancelButton;

	private int _diverID;
	private int _curItemID;
	
	void Start()
	{
		// スクロールビューの初期化
		_scrollView.ResetPosition();
		_cancelButton.callBack = new ButtonObject.callbackButton( onClickCancel );
		_cancelButton.enableBack();
	}

	public void initWithID( int mid, int sid )
	{
		_diverID = mid;
		// 装着してない場合の処理
		if ( sid == 0 ) {
			_titleNone.SetActive( true );
			_curItem.gameObject.SetActive( false );
		}
		else {
			_curItemID = sid;
			// 装着している場合の処理
			_titleNone.SetActive( false );
			_curItem.gameObject.SetActive( true );
			// アイコン情報の初期化
			_curItem.initWithSid( sid );
		}
		makeItemList();
	}

	// リストの生成
	private void makeItemList()
	{
		List<SCAPI_DiverList._USER_CUSTOM_SKILL> dic = SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST;
		if ( 0 < dic.Count ) {
			for ( int i = 0; i < dic.Count; i++ ) {
				// 生成と基準座標の登録
				var item = NGUITools.AddChild( _grid.gameObject, _prefabItem );
				SCAPI_DiverList._USER_CUSTOM_SKILL data = dic[i];
				// 情報の登録
				item.GetComponent<CSItem>().initWithSid( dic[i].skill_id );
				ButtonObject button = item.GetComponent<ButtonObject>();
				button.callBack = new ButtonObject.callbackButton( callBackSelectItem );
				// The index i, not the skill id, reaches callBackSelectItem as param and is handed
				// to the confirmation popup.
				button.callBackParam = i;
			}
		}
	}

	// 生成したアイテムを選択した時の処理
	public void callBackSelectItem( int idx, int param )
	{
		GameObject obj = NGUITools.AddChild( this.transform.parent.gameObject, _prefabConfirm );
		MenuUtil.SetLayer( obj, _prefabConfirm );
		PopupConfirm p = obj.GetComponent<PopupConfirm>();
		// The popup receives the equipped skill id together with the chosen list index.
		p.initWithID( _curItemID, param );
		p.callBack = new PopupConfirm.callbackSelect( callbackSetItem );
		p.callBackParam = param;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	// 装着ボタンを押した時の処理
	public void callbackSetItem( int sid )
	{
		StartCoroutine( requestSetItem( sid ) );
	}


	// 装着時の処理
	private IEnumerator requestSetItem( int sid )
	{
		ServerClient.Instance.Request(
			ServerClient.SEQ.SET_CUSTOM_SKILL,
			_diverID,
			sid
		);
		// Polls the server client every 0.1 seconds until the request finishes.
		while ( ServerClient.Instance.IsBusy() ) {
			yield return new WaitForSeconds( 0.1f );
		}
		yield return null;
		// 装着成功の処理
		if ( SCAPI_SetCustomSkill.Data.RESULT == 1 ) {
			if ( callBack != null ) {
				// The caller receives the inventory id returned by the server, not the list index.
				callBack( SCAPI_SetCustomSkill.Data.USED_SKILL_INVENTORY_DATA.id );
			}
			NGUITools.Destroy( this.gameObject );
		}
	}

	public void onClickCancel( int idx, int param )
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		NGUITools.Destroy( this.gameObject );
	}
}
