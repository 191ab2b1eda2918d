/*
 * A confirmation popup for a custom skill. initWithID shows the current skill, or the "none"
 * object when mid is 0 or less, beside the entry at index sidx. OK passes the id of the entry at
 * callBackParam, not sidx, to callBack. OK and Cancel both destroy the popup.
 */
using UnityEngine;

public class PopupConfirm : MonoBehaviour
{ 
	/// <summary>スキル決定後のコールバック</summary>
	[SerializeField]
	[HideInInspector]
	public callbackSelect callBack = null;
	[SerializeField]
	[HideInInspector]
	public int callBackParam = 0;
	
	[SerializeField]
	CSItem _curItem = null;
	[SerializeField]
	GameObject _curNone = null;
	[SerializeField]
	CSItem _newItem = null;
	[SerializeField]
	ButtonObject _btnCancel = null;
	
	[SerializeField]
	[HideInInspector]
	public delegate void callbackSelect(int select);

	void Start()
	{
		_btnCancel.callBack = onClickCancel;
		_btnCancel.enableBack();
	}
	
	public void initWithID(int mid, int sidx)
	{
		if (0 < mid) {
			_curItem.initWithSid(mid);
		} else {
			_curNone.SetActive(true);
		}
		
		_newItem.initWithSid(SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST[sidx].skill_id);
	}
	
	public void onClickOK()
	{
		if (null != callBack) {
			callBack(SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST[callBackParam].id);
		}
		
		NGUITools.Destroy(this.gameObject);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 15);
	}
	
	public void onClickCancel(int idx, int param)
	{
		NGUITools.Destroy(this.gameObject);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}
}
