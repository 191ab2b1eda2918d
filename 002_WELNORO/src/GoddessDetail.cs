/*
 * Fills the goddess detail window for the id given by SetID, so SetID must come before SetDetail.
 * Data comes from RootController's goddessData and from SaveData's pieces, ownership and set
 * goddess. The resize and button setters may be called in any order before the window is used.
 */
using UnityEngine;

/// <summary>
/// ゴッデス詳細ポップアップ (megami_detail). 名前と画像, そのエリアで集めたピース, 使用中かどうかを出し,
/// 持っているゴッデスなら選ぶボタンを出す
/// </summary>
public class GoddessDetail : MonoBehaviour
{
	[SerializeField]
	private ButtonObject m_cancelButton;
	[SerializeField]
	private ButtonObject m_selectButton;
	[SerializeField]
	private UIWidget m_window;
	[SerializeField]
	private Transform m_scaleRoot;
	[SerializeField]
	private UILabel m_name;
	[SerializeField]
	private GameObject m_useMark;

	// ピースは 6 個 (switch_01..06)
	private const int PIECE_NUM = 6;

	private int m_id;

	public void SetID(int id)
	{
		m_id = id;
	}

	/// <summary>
	/// 縦長の画面: 窓の高さと中身の拡大率
	/// </summary>
	public void SetResize(int height, float scale)
	{
		m_window.SetDimensions(m_window.width, height);
		m_scaleRoot.localScale = new Vector3(scale, scale, 1f);
	}

	public void SetCancelButton(ButtonObject.callbackButton callback, int param)
	{
		m_cancelButton.callBackParam = param;
		m_cancelButton.callBack = callback;
		// Only the cancel button calls enableBack.
		m_cancelButton.enableBack();
	}

	public void SetSelectButton(ButtonObject.callbackButton callback, int param)
	{
		m_selectButton.callBackParam = param;
		m_selectButton.callBack = callback;
	}

	public void SetDetail()
	{
		// m_id must be a key of GoddessDataSets, since the indexer is used directly.
		GoddessesData.GoddessData data = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[m_id];
		m_name.text = data.god_name;
		// The image id is padded to four digits: 12 becomes "chG_0012".
		MenuUtil.TextureASync(gameObject, "goddess_img", "chG_" + string.Format("{0:D4}", data.image_id), "megami", ".png");
		for (int i = 1; i <= PIECE_NUM; i++)
		{
			// Piece i from 1 to 6 drives the bool switch_0i, on when at least one is held.
			MenuUtil.SetBool(gameObject, null, "switch_" + string.Format("{0:D2}", i), SaveData.GoddessPiece(m_id, i) > 0);
		}
		bool owned = SaveData.CheckGoddessID(m_id);
		// The select button and the in-use mark both require ownership. The mark also needs this
		// goddess to be the one set in SaveData.
		m_selectButton.gameObject.SetActive(owned);
		m_useMark.SetActive(owned && SaveData.Data.setGoddess == m_id);
	}
}
