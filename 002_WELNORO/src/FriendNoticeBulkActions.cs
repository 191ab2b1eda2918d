/*
 * Relays the bulk friend-request buttons to the MenuFriendRoot found near the zoom area, and plays
 * the two button scale tweens when bulk mode opens. Start must run before any button handler,
 * because every handler calls through m_friendRoot. The class also recolours the OK, reset and
 * reject widgets, and it resets the scroll view's position and clip offset.
 */
using UnityEngine;

//フレンド申請の一括操作スクリプト
//FriendNoticeBulkActions
public class FriendNoticeBulkActions : MonoBehaviour {

	//ZoomArea
	[SerializeField] private Transform m_transform;

	//ボタンのスケールアニメーショントゥイーン
	//BulkActionButtonScale
	[SerializeField] private TweenScale m_bulkActionButtonScale;

	//OKとリセットボタンのスケールアニメーショントゥイーン
	//VariousActionsButtonScale
	[SerializeField] private TweenScale m_variousActionsButtonScale;

	//ワイヤフレームテクスチャの各ウィジット
	//Ok
	[SerializeField] private UIWidget m_okWidget;
	//Reset
	[SerializeField] private UIWidget m_resetWidget;
	//AllRejectsDrag
	[SerializeField] private UIWidget m_allRejectWidget;

	//ScrollRect
	[SerializeField] private UIScrollView m_scrollView;

	//MenuFriendRoot
	private MenuFriendRoot m_friendRoot;

	/// <summary>
	/// The lookup searches the whole subtree of m_transform's parent, so the first MenuFriendRoot
	/// found there is the one used.
	/// </summary>
	void Start(){
		//MenuFriendRoot
		m_friendRoot =
			m_transform.parent.gameObject.GetComponentInChildren<MenuFriendRoot>();
	}

	//一括操作アニメーションに移行
	//ToBulkActionsButtonScale
	public void StateToBulkActions()
	{
		//トゥイーンオブジェクトを有効化
		//ToBulkActionTween
		m_bulkActionButtonScale.enabled = true;
		m_variousActionsButtonScale.enabled = true;

		//トゥイーン開始
		m_bulkActionButtonScale.Play();
		m_variousActionsButtonScale.Play();

		//MenuFriendRoot
		m_friendRoot.StateToBulkActions();
	}

	//全チェックリセット
	public void Reset(){
		m_friendRoot.ResetCheck();
	}

	//全拒否
	public void AllRejects(){
		m_friendRoot.AllRejects();
	}

	//一括操作
	public void BulkActionsOK(){
		//通信
		m_friendRoot.RequestToAssentsOrRejects();
	}


	//ボタンカラー

	//押下不可カラー
	//DisabledColor
	private Color GetDisabledColor(){
		return new Color(0x40 / 255f, 0x40 / 255f, 0x40 / 255f);
	}

	//一括操作ボタンの有効切替
	public void BulkActionsButtonEnabled(bool isEnabled){
		// Both widgets always switch together, and the disabled branch gives them the one colour
		// from GetDisabledColor.
		if (isEnabled) {
			//OK
			m_okWidget.color 		= new Color(0x17 / 255f, 0xC7 / 255f, 0x7E / 255f);
			//Reset
			m_resetWidget.color 	= new Color(0xA5 / 255f, 0x13 / 255f, 0x13 / 255f);
		} else {
			//OK
			m_okWidget.color = GetDisabledColor();
			//Reset
			m_resetWidget.color = GetDisabledColor();
		}
	}


	//全拒否ドラッグボタンの有効切替
	public void AllRejectButttonDisabled(){
		// Only a disabled colour is ever set for this widget.
		m_allRejectWidget.color = GetDisabledColor();
	}

	//スクロールの座標をリセット
	//ScrollViewReset
	public void ScrollViewReset(){
		//スクロール座標
		m_scrollView.transform.localPosition = new Vector3(0f, 0f, 0f);
		// The panel's clip offset is zeroed along with the local position, so the clipped region
		// moves back together with the content.
		m_scrollView.panel.clipOffset = new Vector2(0f, 0f);
	}
}
