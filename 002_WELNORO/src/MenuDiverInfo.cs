/*
 * Fills one diver card on the menu from a saved diver (SaveData.DiverInfo) and its master data
 * (DiversData.DiverData): header stars and frame type, face icon, attribute, level and three
 * stats. The two fields hold the current pair, and every private setter skips its work when either
 * is null. Click and press on the card call ButtonObject's onButton and onTap through the event
 * trigger. An empty slot can have those listeners removed, and a later init adds them back.
 */
using UnityEngine;

using Enemy;

public class MenuDiverInfo : MonoBehaviour {

    [SerializeField]
    private GameObject _rootObject = null;  // ルートオブジェクト

    [SerializeField]
    private ButtonObject _buttonObject;     // コールバック用

    [SerializeField]
    private UIEventTrigger _eventTrigger = null;    // リスナー類

    [SerializeField]
    private DiverInfo_Header _topHeader = null; // 上部ヘッダー

    [SerializeField]
    private DiverInfo_Header _leftHeader = null; // 左部ヘッダー

    [SerializeField]
    private DiverInfo_Body _body = null;    // ダイバー画像とか

    [SerializeField]
    private DiverInfo_States _states = null;    // ステータス3項目

    /// <summary>
    /// The ordinal values 1, 2 and 3 match the material types that setInvisible, setLeader and
    /// setCooperator pass to the top header.
    /// </summary>
    public enum Type
    {
        None,
        Invisible,  // メンバーじゃないやつ
        Leader,     // リーダー
        Cooperator  // ヘルプ
    }

    private SaveData.DiverInfo diverInfo;
    private DiversData.DiverData diverData;

	// Use this for initialization
	void Awake ()
    {
        // Non-null objects from the start, so the null checks in setTop, setBody and setStates
        // pass before any init.
        diverInfo = new SaveData.DiverInfo();
        diverData = new DiversData.DiverData();
	}

    // ダイバー情報をセットする
    public void initWithDiverInfo(SaveData.DiverInfo info)
    {
        // Uses material type 0 with buttons disabled, so an empty slot (DiverID 0) also loses its
        // listeners.
        initWithDiverInfo(info, 0);
    }

    public void initWithDiverInfo(SaveData.DiverInfo info, int type, bool enablebutton = false)
    {
        // ダイバーIDが0だったらデフォルト設定(Null設定)
        if (info.DiverID == 0)
        {
            _topHeader.setMatType(0);
            _body.SetDefault(-1);

            // ボタン無効時は非表示にする
            if (!enablebutton)
            {
                setDiverOff();
            }

            return;
        }

        diverInfo = info;
        // Master data is looked up by the saved diver's ID, so the shared RootController must
        // already hold DiverSets.
        diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];

		// Restores listeners that setDiverOff may have cleared on an earlier empty init.
		resetEventTrigger ();

        setTop(type);
        setBody();
        setStates();
    }

    // 図鑑などからダイバー情報のみセット
    public void initWithDiverData(DiversData.DiverData data)
    {
        // Level and stats shown on this path come from a newly built DiverInfo, not from save
        // data.
        diverInfo = new SaveData.DiverInfo();   // 空候補
        diverData = data;

        resetEventTrigger();

        setTop(0);
        setBody();
        setStates();
    }

    // 上部情報をセットする
    private void setTop(int type)
    {
        if (diverInfo != null && diverData != null)
        {
            _topHeader.setMatType(type);
            // Stars are rarity plus one, so rarity 2 shows 3 stars.
            _topHeader.setStars(diverData.rarity + 1);
        }
    }

    // 本体情報とかダイバー画像セットする
    private void setBody(int main = -1)
    {
        if (diverInfo != null && diverData != null)
        {
            _body.SetFaceIcon(diverInfo, diverData);
            // A main of 0 or more overrides the master attribute, and the default -1 keeps
            // diverData.attribution.
            _body.SetAttributeMat(-1 < main ? main : diverData.attribution);
            _body.SetLevel(diverInfo.Level);
        }
    }

    // ステータス情報セットする
    private void setStates()
    {
        if (diverInfo != null && diverData != null)
        {
            _states.setHP(diverInfo.hp);
            _states.setAtk(diverInfo.atk);
            _states.setHeal(diverInfo.heal);
        }
    }

    // フレームもマスターだけ共通
    public void setFrameMaster(int frame = 0)
    {
        _body.SetMaster(frame);
    }

    // このダイバーを表示しない(基本Loopだけする)
    private void setDiverOff()
    {
        _topHeader.setStars(0);
        _body.SetDefault(-1);
        _states.setActive(false);

        // With both lists cleared, the card ignores taps until resetEventTrigger runs again.
        _eventTrigger.onClick.Clear();
        _eventTrigger.onPress.Clear();
    }

    private void resetEventTrigger()
    {
        // Each handler is added only when its list is empty, so repeated inits never stack
        // duplicate callbacks.
        if (_eventTrigger.onClick.Count == 0)
        {
            EventDelegate d1 = new EventDelegate(_buttonObject, "onButton");
            _eventTrigger.onClick.Add(d1);
        }

        if (_eventTrigger.onPress.Count == 0)
        {
            EventDelegate d2 = new EventDelegate(_buttonObject, "onTap");
            _eventTrigger.onPress.Add(d2);
        }
    }

    public void showStars(bool flag = false)
    {
        _topHeader.setActive(flag);
    }

    public void setLeader()
    {
        _topHeader.setMatType(2);
    }

    public void setInvisible()
    {
        _topHeader.setMatType(1);
    }

    public void setCooperator()
    {
        _topHeader.setMatType(3);
    }

    public void setLevel(int level)
    {
        _body.SetLevel(level);
    }

    public void showStates(bool flag = false)
    {
        _states.setActive(flag);
    }

	public void initWithDiverElementDefaultInfo(ELEMENT element)
	{
		_topHeader.setDefault ();
		_body.SetDefault ((int)element);
		_states.setDefault ();
	}
	
	public void setMiniMode()
	{
		_topHeader.setActive (false);
        _body.HideLevel();
		showStates (false);
	}

    // 左部にダイバーレア度
    public void showStarLeft(bool flag = false)
    {
        _leftHeader.setActive(true);
        _leftHeader.setStars(diverData.rarity + 1);
    }
}
