/*
 * Shows the login bonus calendar and wires the back button to return to the menu select screen. It
 * writes the total and consecutive login counts into a label, then fills 18 day slots and a 19th
 * next-day slot from ServerClientDB.LoginBonusDayLists. If the cached bonus list is empty, it
 * first requests it and lets the Connecting coroutine fill the slots once the reply arrives
 * without error. Card rewards get a face icon instantiated from m_faceIcon; other rewards get an
 * item sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuLoginBonusConfrimation : MonoBehaviour {
	[SerializeField]
	private GameObject		m_faceIcon;

    [SerializeField]
    private Transform       m_particle;

    [SerializeField]
    private UILabel         m_totalLoginLabel;

    [SerializeField]
    private UILabel         m_tomorrowItemLabel;

    [SerializeField]
    private Animator        m_animator;

    /// <summary>
    /// Indices 0 to 17 are the day slots and 18 is the next-day slot; the inspector may resize
    /// these arrays.
    /// </summary>
    [SerializeField]
	private GameObject[]	m_itemObjects = new GameObject[19];

	[SerializeField]
	private GameObject[]	m_itemImages = new GameObject[19];

	[SerializeField]
	private GameObject[]	m_faceIconImages = new GameObject[19];

	private const int FRAME_MAX = 19;

	private void Start() {
		// 設定
		UIButton _btn = transform.FindChild("btn_back").GetComponent<UIButton>();
		if(_btn != null) {
			ButtonObject _btnObject = _btn.GetComponent<ButtonObject>();
			if(_btnObject == null) {
				_btnObject = _btn.gameObject.AddComponent<ButtonObject>();
			}
			_btnObject.callBack = BackCallbackEx;
			_btnObject.enableBack();
		}

        // Fills the format with the accumulated login count and the profile's consecutive day
        // count.
        m_totalLoginLabel.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "menu_login_bonus_total_login"),
                            SCAPI_Login.Data.LOGIN_COUNT.accu, 
                            SCAPI_UserProfile.Data.USER_PROFILE.login_count_day_cons);

        // ログインボーナスリストを取得していなかったら取得する
        if (SCAPI_LoginBonusList.Data.GAME_DATA.gameDataLoginBonusItem.Count == 0) {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN_BONUS_LIST);
            StartCoroutine(Connecting());
        }
        else {
            SetLoginBonusImages();
        }
	}

    private void SetLoginBonusImages() {
        // Turns the consecutive count into a 1-based slot from 1 to 18: cons 1 gives 1, cons 18
        // gives 18 and cons 30 gives 18. Cons 0 gives -1 % 18 + 1 = 0, because C# keeps the sign
        // of the remainder.
        int _index = Mathf.Min(SCAPI_Login.Data.LOGIN_COUNT.cons - 1, 17);
        _index = _index % 18 + 1;

        // 次回サプライズアイテムの設定
        {   _index = _index == 18 ? 1 : _index + 1;
            // Example: slot 1 becomes next slot 2 (array index 1), while slot 18 wraps to slot 1
            // (index 0).
            int _idx = _index - 1;
            m_animator.SetInteger(Animator.StringToHash("item_num"), _index);
            Vector3 localPos = m_itemObjects[_idx].transform.localPosition;
            // The particle follows that slot's x and y but keeps its own z.
            m_particle.localPosition = new Vector3(localPos.x, localPos.y, m_particle.localPosition.z);
        }
        // 各日のアイテムの設定
		for (int i = 0, c = System.Math.Min(18, SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists.Count); i < c; ++i) { 
			SetItemImages (i, i);
		}
        // 次回のアイテムの設定
        SetItemImages(_index - 1, 18);
        // LoginBonusDayLists must hold at least _index entries for this lookup.
        m_tomorrowItemLabel.text = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists[_index - 1].subject;
    }

	/** 
	* アイコンのイメージの設定をする
	**/
	private void SetItemImages(int target, int index) {
		ServerClientDB.LoginBonusInfo _info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists [target];
		GameObject _item = m_itemObjects[index];

		// Anything but a card shows a sprite icon. If the icon name is empty, the item image is
		// neither shown nor hidden.
		if (_info.category != "card") {
			m_faceIconImages[index].SetActive(false);
		
			string icon = SaveData.GetIconSpriteName(_info.item_icon);
			if(! string.IsNullOrEmpty(icon)) {
				m_itemImages[index].SetActive (true);
				MenuUtil.SetItemIcon(_item, "item_img"
				                     , icon
				                     , SaveData.GetIconFrameSpriteName(_info.item_icon)
				                     , SaveData.GetIconBGSpriteName(_info.item_icon)
				                     , SaveData.GetIconSpriteColor(_info.item_icon)
				                     , 15, 128);
			}
		} else {
			m_itemImages [index].SetActive (false);
			m_faceIconImages [index].SetActive (true);
			// DiverSets is indexed by the entry's item_id, and each call adds one more face icon
			// child under the slot.
			DiversData.DiverData _data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets [_info.item_id];
			GameObject _icon = NGUITools.AddChild(m_faceIconImages [index], m_faceIcon);
			FaceIconSimpleObject _object = _icon.GetComponent<FaceIconSimpleObject>();
			_object.SetFaceIcon(_data.image_id);
			_object.SetAttribute((ELEMENT)_data.attribution);
			_object.SetSubAttribute((ELEMENT)_data.attribution_sub);
			_object.SetRarity(_data.rarity);
		}
	}

    /** 通信中のコルーチン */
    private IEnumerator Connecting()
    {
        // Polls once per frame until the request finishes; on error the slots are never filled.
        while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) { yield return null; }

        if (!SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
            SetLoginBonusImages();
        }
    }
	
	/** 戻るボタンコールバック*/
	public void BackCallback()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SELECT, false, 20);
	}

	/// <summary>
	/// Does the same as BackCallback but has the (int, int) signature that ButtonObject.callBack
	/// takes.
	/// </summary>
	public void BackCallbackEx(int idex, int param) {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SELECT, false, 20);
	}
}
