using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on "menu_sub_root/scroll_side", the parent of the diver profile window, and pages the
/// window through a list of divers with a sideways flick: left shows the next entry, right the
/// previous one. Each page builds a new window from the prefab under this object, fills it the way
/// the screen that opened the first one did (Set*), and destroys the old one; when the window
/// belongs to a MenuPopup, the popup is pointed at the new one.
/// The list holds what the Set* call names: diver list indexes (SetDiverIndex, SetDiverInfoSelect),
/// diver master ids (SetDiverID; a negative id is a diver not got yet and is skipped), friend or
/// friend notice indexes, or slots of SaveData.friendPartySets (SetFriendPartyID).
/// </summary>
public class DiverProfileScroller : MonoBehaviour
{
	private enum MODE
	{
		NONE,
		DIVER_INDEX,
		DIVER_ID,
		FRIEND,
		FRIEND_NOTICE,
		FRIEND_PARTY,
		DIVER_INFO_SELECT,
	}

	/// <summary>
	/// Sideways movement, in pixels, that counts as a flick.
	/// </summary>
	private const float FLICK_RANGE = 40.0f;

	private MODE _mode = MODE.NONE;
	private List<int> _list = new List<int>();
	private List<int> _skipList = new List<int>();
	private int _current = -1;

	private GameObject _prefab = null;
	private GameObject _window = null;
	private MenuPopup _popup = null;

	private DiverProfileWindow.callbackProfile _callBack = null;
	private int _callBackParam = 0;
	private bool _bCallBack = false;

	// per mode
	private int _curMenuID = -1;
	private bool _hideSound = false;

	private bool _enable = true;
	private bool _bPress = false;
	private Vector3 _pressPos;

	/// <summary>
	/// The entries to page through. Entries also in skipList are passed over.
	/// </summary>
	public void CreateList(List<int> list, List<int> skipList = null)
	{
		_list = new List<int>(list);
		_skipList = (skipList != null) ? new List<int>(skipList) : new List<int>();
		_current = -1;
		_mode = MODE.NONE;
		_bCallBack = false;
	}

	/// <summary>
	/// The window prefab and the window now shown.
	/// </summary>
	public void SetChildObject(GameObject prefab, GameObject window)
	{
		_prefab = prefab;
		_window = window;
	}

	/// <summary>
	/// The callback set on each new window (otherwise the old window's is kept).
	/// </summary>
	public void SetCallback(DiverProfileWindow.callbackProfile callBack, int param = 0)
	{
		_callBack = callBack;
		_callBackParam = param;
		_bCallBack = true;
	}

	/// <summary>
	/// An owned diver by list index. curMenuID is the menu that power-up and evolve go back to; -1
	/// offers neither.
	/// </summary>
	public void SetDiverIndex(int diverIndex, MenuPopup popup, int curMenuID)
	{
		start(MODE.DIVER_INDEX, diverIndex, popup);
		_curMenuID = curMenuID;
	}

	/// <summary>
	/// A diver of the master data (the gallery).
	/// </summary>
	public void SetDiverID(int diverID, MenuPopup popup, bool hideSound)
	{
		start(MODE.DIVER_ID, diverID, popup);
		_hideSound = hideSound;
	}

	public void SetFriendID(int friendIndex, MenuPopup popup)
	{
		start(MODE.FRIEND, friendIndex, popup);
	}

	public void SetFriendNoticeID(int noticeIndex, MenuPopup popup)
	{
		start(MODE.FRIEND_NOTICE, noticeIndex, popup);
	}

	public void SetFriendPartyID(int slot, MenuPopup popup)
	{
		start(MODE.FRIEND_PARTY, slot, popup);
	}

	/// <summary>
	/// A diver chosen for a party slot: the window set by SetChildObject shows diverIndex with the
	/// yes/no buttons.
	/// </summary>
	public void SetDiverInfoSelect(int diverIndex, int partyIndex, int slotIndex)
	{
		start(MODE.DIVER_INFO_SELECT, diverIndex, null);
		initWindow(_window, diverIndex);
	}

	/// <summary>
	/// The position in the list of the diver shown.
	/// </summary>
	public int GetCurrentListIndex()
	{
		return _current;
	}

	/// <summary>
	/// Destroys the window shown (one that no popup owns) and stops paging.
	/// </summary>
	public void DestroyObject()
	{
		if (_window != null)
		{
			Destroy(_window);
		}
		Close();
	}

	public void EnableScroll()
	{
		_enable = true;
	}

	public void DisableScroll()
	{
		_enable = false;
	}

	/// <summary>
	/// The window has closed: forget it and stop paging.
	/// </summary>
	public void Close()
	{
		_mode = MODE.NONE;
		_window = null;
		_popup = null;
		_bPress = false;
		_enable = true;
	}

	//-------------------------------------------------------.

	private void start(MODE mode, int value, MenuPopup popup)
	{
		_mode = mode;
		_current = _list.IndexOf(value);
		_popup = popup;
		_curMenuID = -1;
		_hideSound = false;
		_enable = true;
		if (popup != null)
		{
			_window = popup.Object;
		}
	}

	private void OnPress(bool pressed)
	{
		if (pressed)
		{
			_bPress = true;
			_pressPos = Input.mousePosition;
			return;
		}
		if (!_bPress)
		{
			return;
		}
		_bPress = false;
		float dx = Input.mousePosition.x - _pressPos.x;
		if (Mathf.Abs(dx) >= FLICK_RANGE)
		{
			Page((dx > 0.0f) ? -1 : 1);
		}
	}

	/// <summary>
	/// Shows the entry dir (1 next, -1 previous) steps away; nothing happens at either end, while
	/// paging is off, or while a menu moves.
	/// </summary>
	private void Page(int dir)
	{
		if (_mode == MODE.NONE || !_enable || _prefab == null || _window == null || _current < 0)
		{
			return;
		}
		if (Menu.MenuSubRoot != null && Menu.MenuSubRoot.IsMoveMenu())
		{
			return;
		}
		int next = _current + dir;
		while (0 <= next && next < _list.Count && (_list[next] < 0 || _skipList.Contains(_list[next])))
		{
			next += dir;
		}
		if (next < 0 || next >= _list.Count)
		{
			return;
		}

		GameObject obj = NGUITools.AddChild(gameObject, _prefab);
		MenuUtil.SetLayer(obj, _prefab);
		DiverProfileWindow old = _window.GetComponent<DiverProfileWindow>();
		DiverProfileWindow win = obj.GetComponent<DiverProfileWindow>();
		win.callBack = _bCallBack ? _callBack : old.callBack;
		win.callBackParam = _bCallBack ? _callBackParam : old.callBackParam;
		initWindow(obj, _list[next]);
		MenuUtil.SetBool(obj, null, "switch", true);

		Destroy(_window);
		_window = obj;
		_current = next;
		if (_popup != null)
		{
			_popup.Object = obj;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// Fills the window with the entry value, as the Open* call of MenuSubRoot for the mode does.
	/// </summary>
	private void initWindow(GameObject obj, int value)
	{
		DiverProfileWindow win = obj.GetComponent<DiverProfileWindow>();
		Dictionary<int, DiversData.DiverData> divers = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets;
		SaveData.DiverInfo info = null;
		SaveData.FriendInfo friend = null;
		switch (_mode)
		{
			case MODE.DIVER_INDEX:
			case MODE.DIVER_INFO_SELECT:
				info = SaveData.GetDiverInfoIndex(value);
				break;
			case MODE.DIVER_ID:
				info = new SaveData.DiverInfo();
				info.DiverID = value;
				info.Level = 1;
				SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(info);
				info.bLock = false;
				info.InventoryDID = 0;
				info.SkillLevel = 1;
				info.overlap_count = 0;
				break;
			case MODE.FRIEND:
				friend = SaveData.GetFriendIndex(value);
				info = SaveData.GetFriendInfoToDiverInfo(friend);
				break;
			case MODE.FRIEND_NOTICE:
				friend = SaveData.GetFriendNoticeIndex(value);
				info = SaveData.GetFriendInfoToDiverInfo(friend);
				break;
			case MODE.FRIEND_PARTY:
				info = SaveData.friendPartySets[value];
				break;
		}
		win.initWithDiverProfile(win.makeDiverProfileWithDiverInfoData(info, divers[info.DiverID]));

		switch (_mode)
		{
			case MODE.DIVER_INDEX:
				if (_curMenuID != -1 && MenuUtil.isDiverCategory(info.DiverID, 1))
				{
					if (MenuUtil.canPowerup(value))
					{
						win.setDiverPowerup(true, _curMenuID);
					}
					if (MenuUtil.IsEvolve(value))
					{
						win.setDiverEvolve(true, _curMenuID);
					}
				}
				break;
			case MODE.DIVER_INFO_SELECT:
				win.setTwoButtons();
				break;
			case MODE.DIVER_ID:
				if (_hideSound)
				{
					win.hideSound();
				}
				win.hideLock();
				break;
			case MODE.FRIEND:
			case MODE.FRIEND_NOTICE:
				win.setDiverName(friend.UserName);
				win.hideLock();
				win.hideSound();
				break;
			case MODE.FRIEND_PARTY:
				if (info.DiverID == 1)
				{
					win.setDiverName(SaveData.friendPartySetsUserName);
				}
				win.hideLock();
				win.hideSound();
				break;
		}
	}
}
