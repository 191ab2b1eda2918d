/*
 * Runs a menu screen where the player types an invite code and sends it to the server, driven as a
 * two-level state machine: Update switches on Seq, and each handler switches on SubSeq, so step 0
 * sets a phase up and later steps poll or wait. The screen first requests the invite master and
 * invite count lists, builds one InviteInfo from the replies, then lays out a scrolling column of
 * prefabs for it. Button callbacks route through selectCallback, which moves the machine to
 * sending or back to the menu. Every outcome, success included, is shown in a one-button popup
 * that returns the machine to the saved step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuInviteCodeInputRoot : MonoBehaviour
{
    /// <summary>
    /// Phase values held in Seq. Several double as button callBackParam values: ERROR_POPUP tags
    /// the popup OK button, 1 tags the back button, invite buttons start at 11 (INVITE_ST), and
    /// SEND and END bound the param ranges tested in selectCallback.
    /// </summary>
    public enum SEQ
    {
        ERROR_POPUP = -2,
        WAITE = -1,
        SC_CHECK = 0,
        SELECT = 1,
        INVITE_ST = 11,
        SEND = 10000,
        END = 99999,
    }
    /// <summary>
    /// Chooses which title and message InitErrorPopup shows; SEND_OK is the success message, shown
    /// through the same popup path as the errors.
    /// </summary>
    private enum ERROR_ID
    {
        NONE = 0,
        NETWORK_ERROR,
        SEND_OK,
        NO_EVENT_CODE,
        REGISTERED_CODE,
        CODE_EMPTY,
        NO_EVENT,
    }
    /// <summary>
    /// Current phase, one of the SEQ values; Update dispatches on it each frame.
    /// </summary>
    private int Seq = 0;
    /// <summary>
    /// Phase to resume once a WAITE countdown set by SetWait runs out.
    /// </summary>
    private int BackSeq = 0;
    /// <summary>
    /// Step within the current phase; 0 runs the phase's Init method, which then advances it.
    /// </summary>
    private int SubSeq = 0;
    /// <summary>
    /// Layout values in the scroll's local units: grid_sx and grid_sy are the column's x and
    /// starting y, and each *_dy is the height a block takes as the column grows downward, so they
    /// are negative.
    /// </summary>
    private float grid_sx = 0f;
    private float grid_sy = 100.0f;
    private float top_dy = -358.0f;
    private float present_dy = -106.0f;
    private float nowinvite_dy = -228.0f;
    private float item_dy = -128.0f;
    private float endlist_notice_dy = -48.0f;
    private float last_banner_dy = -256.0f;
    private float last_notice_dy = -150.0f;

    /// <summary>
    /// Frames left in a WAITE phase; Update decrements it before testing, so a count of 30 lasts 31
    /// frames.
    /// </summary>
    private int WaitCount = 0;
    /// <summary>
    /// inviteList index chosen by the last invite OK press, read by InitSendCode.
    /// </summary>
    private int selectInvite = 0;

    /// <summary>
    /// Prefabs loaded in Awake: slots 0 to 4 are the top, present, current-count, banner and notice
    /// blocks, and slot 5 is one reward row.
    /// </summary>
    private GameObject []inviteObj = new GameObject[6];

    /// <summary>
    /// Invite campaign settings copied from the master reply, the invite counts from the count
    /// reply, and the blocks spawned for this campaign.
    /// </summary>
    public class InviteHeader {
        public int master_id;
        public long invite_end_at;
        public int condition_rank_invite;
        public int condition_clear_stage_id_invite;
        public int condition_limit_invite_count_invite;
        public int condition_rank_invited;
        public int condition_clear_stage_id_invited;
        public int condition_limit_invite_count_invited;
        public string banner_url_to;
        public string banner_url_from;
        public int invite_count;
        public int invite_count_accu;

        public GameObject topObj;
        public GameObject nowInviteObj;
        public GameObject endBannerObj;
        public GameObject noticeObj;
    }

    /// <summary>
    /// One reward line shown on screen, with num holding the amount chosen by GetNum and obj the
    /// spawned row.
    /// </summary>
    public class RewardItem {
        public int invite_master_id;
        public int target_count;
        public int item_category;
        public int item_icon;
        public int item_id;
        public int item_level;
        public int item_amount;

        public int num;
        public string subject;
        public string message;

        public GameObject obj;
    }

    /// <summary>
    /// One campaign with its code input field, the single reward shown for entering a code
    /// (input_reward) and the rewards listed for inviting (reward_list).
    /// </summary>
    public class InviteInfo {
        public InviteHeader header = new InviteHeader();
        public InputObject input = null;
        public RewardItem input_reward = null;
        public List<RewardItem> reward_list = new List<RewardItem>();
    }
    /// <summary>
    /// Filled by setInviteInfo and indexed by callback param minus 11 in selectCallback and by
    /// selectInvite in InitSendCode.
    /// </summary>
    private List<InviteInfo> inviteList = new List<InviteInfo>();

    /// <summary>
    /// Set only through callErrorPopup, together with the phase and step to restore when the popup
    /// is closed.
    /// </summary>
    private int ErrorID = (int)ERROR_ID.NONE;
    private int ErrorPopupNextSeq = (int)SEQ.ERROR_POPUP;
    private int ErrorPopupNextSubSeq = 0;


	/// <summary>
	/// Loads the six prefabs before any layout runs, since setInviteInfoGameObject instantiates
	/// from these slots.
	/// </summary>
	void Awake()
	{
        inviteObj[0] = Resources.Load("menu/menu_option/option_invite_01") as GameObject;
        inviteObj[1] = Resources.Load("menu/menu_option/option_invite_02") as GameObject;
        inviteObj[2] = Resources.Load("menu/menu_option/option_invite_03") as GameObject;
        inviteObj[3] = Resources.Load("menu/menu_option/option_invite_04") as GameObject;
        inviteObj[4] = Resources.Load("menu/menu_option/option_invite_05") as GameObject;
        inviteObj[5] = Resources.Load("menu/menu_option/option_invite_list") as GameObject;

        Seq = 0;
        SubSeq = 0;
        WaitCount = 0;
    }

	// Use this for initialization
	void Start()
	{
        Seq = (int)SEQ.SC_CHECK;
	}

	// Update is called once per frame
	void Update()
	{
        // Seq values with no case here, such as END set by ChangeScreen, leave the component doing
        // nothing each frame.
        switch (Seq) {
        case (int)SEQ.WAITE:
            // Pre-decrement: a count of 30 reaches -1 on the 31st frame, then the saved phase
            // resumes.
            if (--WaitCount < 0) {
                Seq = BackSeq;
                WaitCount = 0;
            }
            break;
        case (int)SEQ.ERROR_POPUP: UpdateErrorPopup();break;
        case (int)SEQ.SC_CHECK:    UpdateSCCheck();   break;
        case (int)SEQ.SELECT:      UpdateInviteSelect();break;
        case (int)SEQ.SEND:        UpdateSendCode(); break;
        }
    }

    /// <summary>
    /// Wires the back button and starts both list requests; SubSeq moves to 1 so UpdateSCCheck then
    /// polls for the replies.
    /// </summary>
    private void InitSCCheck() {
        GameObject scene = this.gameObject;
        ButtonObject back_button = scene.transform.Find("btn_back").GetComponent<ButtonObject>();
        if (back_button != null) {
            // Param 1 is the back action in selectCallback. Its SubSeq == 1 test already holds
            // while the lists load, so back works during loading too.
            back_button.callBackParam = 1;
            back_button.callBack = (ButtonObject.callbackButton)this.selectCallback;
            back_button.enableBack();
        }

        ServerClient client = SingletonMonoBehaviour<ServerClient>.Instance;
        client.Request(ServerClient.SEQ.INVITEMASTAER_LIST);
        client.Request(ServerClient.SEQ.INVITECOUNT_LIST);
    
        SubSeq++;
    }

    /// <summary>
    /// Builds one InviteInfo from the single master record and adds it to inviteList, then attaches
    /// rewards to every entry of the list by matching invite_master_id.
    /// </summary>
    private void setInviteInfo() {
        SCAPI_InviteMasterList._INVITE_MASTER_DATA master = SCAPI_InviteMasterList.Data.INVITE_MASTER_DATA;
        InviteInfo info = new InviteInfo();
        info.header.master_id = master.id;
        info.header.invite_end_at = master.invite_end_at;
        info.header.condition_rank_invite = master.condition_rank_invite;
        info.header.condition_clear_stage_id_invite = master.condition_clear_stage_id_invite;
        info.header.condition_limit_invite_count_invite = master.condition_limit_invite_count_invite;
        info.header.condition_clear_stage_id_invited = master.condition_clear_stage_id_invited;
        info.header.condition_limit_invite_count_invited = master.condition_limit_invite_count_invited;
        info.header.banner_url_to = master.banner_url_to;
        info.header.banner_url_from = master.banner_url_from;
        info.header.invite_count = 0;
        info.header.invite_count_accu = 0;
        SCAPI_InviteCountList._INVITE_COUNT_DATA count = SCAPI_InviteCountList.Data.INVITE_COUNT_DATA;
        // Counts come from a separate reply and are used only when it names the same campaign;
        // otherwise both stay 0.
        if (count.invite_master_id == info.header.master_id) {
            info.header.invite_count = count.invite_count;
            info.header.invite_count_accu = count.invite_count_accu;
        }
        inviteList.Add(info);

        foreach (InviteInfo partent in inviteList) {
            foreach (SCAPI_InviteMasterList._INVITE_REWARD_DATA reward in SCAPI_InviteMasterList.Data.INVITE_REWARD_FOR_INVITED_USER) {
                if (reward.invite_master_id != partent.header.master_id) {
                    continue;
                }
                RewardItem item = new RewardItem();
                item.invite_master_id = reward.invite_master_id;
                item.item_category = reward.item_category;
                item.item_icon = reward.item_icon;
                item.item_id = reward.item_id;
                item.item_level = reward.item_level;
                item.item_amount = reward.item_amount;
                item.num = GetNum(reward);
                item.subject = reward.reward_item_info;
                item.message = reward.reward_info_text;
                partent.input_reward = item;
                // Only the first matching entry becomes input_reward; later matches for the same
                // campaign are ignored.
                break;
            }
            // Unlike the loop above, every matching entry is appended, one row each on screen.
            foreach (SCAPI_InviteMasterList._INVITE_REWARD_DATA reward in SCAPI_InviteMasterList.Data.INVITE_REWARD_FOR_INVITE_USER) {
                if (reward.invite_master_id != partent.header.master_id) {
                    continue;
                }
                RewardItem item = new RewardItem();
                item.invite_master_id = reward.invite_master_id;
                item.item_category = reward.item_category;
                item.item_icon = reward.item_icon;
                item.item_id = reward.item_id;
                item.item_level = reward.item_level;
                item.item_amount = reward.item_amount;
                item.num = GetNum(reward);
                item.subject = reward.reward_item_info;
                item.message = reward.reward_info_text;
                partent.reward_list.Add(item);
            }
        }
    }

    /// <summary>
    /// Chooses which reply field holds the amount from item_category: 1 gems, 2 coins, 3 gacha
    /// points, 4 and 5 item_amount, and 0 or any other category gives 0. For example category 2
    /// with game_coin 500 gives 500.
    /// </summary>
    private int GetNum(SCAPI_InviteMasterList._INVITE_REWARD_DATA info) {
        switch (info.item_category) {
        case 0: return 0;
        case 1: return info.game_gem;
        case 2: return info.game_coin;
        case 3: return info.gacha_point;
        case 4: return info.item_amount;
        case 5: return info.item_amount;
        }
        return 0;
    }

    private string GetIconSpriteName(RewardItem info) {
        return SaveData.GetIconSpriteName(info.item_icon);
    }

    /// <summary>
    /// Step 1 runs every frame until the client is idle, connected and both replies report RESULT
    /// 1; only then is the list built and the screen moved to SELECT.
    /// </summary>
    private void UpdateSCCheck() {
        switch (SubSeq) {
        case 0: InitSCCheck(); break;
        case 1: {
                ServerClient client = SingletonMonoBehaviour<ServerClient> .Instance;
                if (client.IsBusy() == false) {
                    if (client.IsError()) {
                        ;
                    } else if (client.ConnectActive) {
                        if (SCAPI_InviteMasterList.Data.RESULT == 1
                            && SCAPI_InviteCountList.Data.RESULT == 1) {
                            setInviteInfo();
                            ChangeScreen("select");
                        }
                    }
                }
            }
            break;
        }
    }

    /// <summary>
    /// Category 4 shows a face icon built from the diver entry at index item_id, category 6 a face
    /// icon filled by MakeCSItem, and every other category just renames the plain sprite. The two
    /// face-icon cases hide the plain sprite and its mat so only the added icon shows.
    /// </summary>
    private void setItemIcon(GameObject obj, RewardItem info) {
        if (info.item_category == 4) {
            DiversData.DiverData diverdata = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.item_id];
            GameObject face_icon_all = obj.transform.Find("item_icon").gameObject;
            GameObject icon = NGUITools.AddChild(face_icon_all, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
            if (icon != null) {
                // The image id is zero-padded to four digits, so 37 gives "chF_0037".
                MenuUtil.TextureASync(icon, "faceicon", "chF_" + string.Format("{0:D4}", diverdata.image_id));
                MenuUtil.SpriteName(icon, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diverdata.attribution));
                MenuUtil.SpriteName(icon, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)diverdata.attribution));
                MenuUtil.SpriteName(icon, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diverdata.rarity));
            }
            MenuUtil.Active(obj, "item_icon/item_icon", false);
            MenuUtil.Active(obj, "item_icon/item_icon_mat", false);
        } else if(info.item_category == 6) {
            GameObject face_icon_all = obj.transform.Find("item_icon").gameObject;
            GameObject icon = NGUITools.AddChild(face_icon_all, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
            if (icon != null) {
                FaceIconSimpleObject battleskillmasterDataparam = icon.GetComponent<FaceIconSimpleObject>();
                battleskillmasterDataparam.MakeCSItem(info.item_id);
            }
            MenuUtil.Active(obj, "item_icon/item_icon", false);
            MenuUtil.Active(obj, "item_icon/item_icon_mat", false);
        } else {
            MenuUtil.SpriteName(obj, "item_icon/item_icon", GetIconSpriteName(info));
        }
    }

    /// <summary>
    /// Stacks each campaign's blocks down the scroll: offset_y starts at grid_sy and each placed
    /// block lowers it by its height, so a block that fails to instantiate leaves no gap.
    /// </summary>
    private void setInviteInfoGameObject(GameObject parent) {
        float offset_y = grid_sy;
        int i = 0;
        foreach (InviteInfo value in inviteList) {
            GameObject instobj = NGUITools.AddChild(parent, inviteObj[(int)0]);
            if(instobj!=null) {
                GameObject hoge = instobj.transform.Find("input/input_txt").gameObject;
                value.input = hoge.gameObject.GetComponent<InputObject>();
                // The code field takes at most 10 characters from an ASCII keyboard and starts
                // empty.
                value.input.MaxText = 10;
                value.input.keyboardType = TouchScreenKeyboardType.ASCIICapable;
                value.input.InputString = string.Empty;
                value.input.callBack = (InputObject.callbackInput)null;
                // selectCallback subtracts 11 from this param to get the inviteList index; the OK
                // button below carries the same value.
                value.input.callBackParam = 11 + i;
                UILabel hoge_label = hoge.GetComponent<UILabel>();
                if (hoge_label != null) {
                    hoge_label.text = value.input.InputString;
                }

                ButtonObject button = instobj.transform.Find("btn_ok").GetComponent<ButtonObject>();
                if (button != null) {
                    button.callBackParam = 11 + i;
                    button.callBack = (ButtonObject.callbackButton)this.selectCallback;
                }
                if (!string.IsNullOrEmpty(value.header.banner_url_from)) {
                    SingletonMonoBehaviour<WebFileManager>.Instance.Texture(instobj, "invite_banner", value.header.banner_url_from, WebFileManager.TYPE.BANNER);
                }

                instobj.transform.localPosition = new Vector3((float)grid_sx, offset_y, 0f);
                value.header.topObj = instobj;
                offset_y += this.top_dy;
            }

            // The present block is added only if the campaign has a reward for entering a code.
            if (value.input_reward != null) {
                instobj = NGUITools.AddChild(parent, inviteObj[(int)1]);
                if (instobj != null) {
                    instobj.transform.localPosition = new Vector3((float)grid_sx, offset_y, 0f);

                    MenuUtil.LabelText(instobj, "info_item_txt", value.input_reward.subject);
                    setItemIcon(instobj, value.input_reward);
                    value.input_reward.obj = instobj;

                    offset_y += this.present_dy;
                }
            }

            instobj = NGUITools.AddChild(parent, inviteObj[(int)2]);
            float nowinvidt_y = 0;
            if (instobj != null) {
                instobj.transform.localPosition = new Vector3((float)grid_sx, offset_y, 0f);
                // The message text is a format string filled with the campaign's invite_count.
                string tmp_text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_invite_times"), value.header.invite_count);
                MenuUtil.LabelText(instobj, "invite_times_value", tmp_text);

                value.header.nowInviteObj = instobj;

                offset_y += nowinvite_dy;

                // Marks the y just below the current-count block, used below to place its bottom
                // text under the reward rows.
                nowinvidt_y = offset_y;
            }

            for (int j=0; j<value.reward_list.Count; j++) {
                instobj = NGUITools.AddChild(parent, inviteObj[(int)5]);
                if (instobj != null) {
                    instobj.transform.localPosition = new Vector3((float)grid_sx, offset_y, 0f);

                    MenuUtil.LabelText(instobj, "invite_times_txt", value.reward_list[j].subject);
                    MenuUtil.LabelText(instobj, "info_item_txt", value.reward_list[j].message);

                    setItemIcon(instobj, value.reward_list[j]);

                    value.reward_list[j].obj = instobj;
                    offset_y += item_dy;
                }
            }

            // Moves the block's bottom text below the reward rows. The block sits at nowinvidt_y
            // minus nowinvite_dy, so the expression is the distance from it to offset_y. For
            // example, starting at 100 with a present block and two rewards: the block is at -364,
            // the rows end at -848, and the text goes to -484 relative to the block.
            if (value.header.nowInviteObj != null) {
                GameObject hoge_all = value.header.nowInviteObj.transform.Find("txt_02_bottom").gameObject;
                hoge_all.transform.localPosition = new Vector3((float)grid_sx, offset_y - nowinvidt_y + nowinvite_dy, 0f);
                offset_y += endlist_notice_dy;
            }

            instobj = NGUITools.AddChild(parent, inviteObj[(int)3]);
            if (instobj != null) {
                // Unlike the blocks above, the banner and notice are placed at the middle of their
                // band (half the dy), so continuing that example the banner sits at -1024.
                instobj.transform.localPosition = new Vector3((float)grid_sx, offset_y + last_banner_dy / 2f, 0f);

                // Reassigned here and below, so nowInviteObj ends up pointing at the notice block;
                // the bottom-text move above must run before this.
                value.header.nowInviteObj = instobj;

                offset_y += last_banner_dy;

                if (!string.IsNullOrEmpty(value.header.banner_url_to)) {
                    SingletonMonoBehaviour<WebFileManager>.Instance.Texture(instobj, "invite_banner_special", value.header.banner_url_to, WebFileManager.TYPE.BANNER);
                }
            }

            instobj = NGUITools.AddChild(parent, inviteObj[(int)4]);
            if (instobj != null) {
                instobj.transform.localPosition = new Vector3((float)grid_sx, offset_y + last_notice_dy / 2f, 0f);

                value.header.nowInviteObj = instobj;

                offset_y += last_notice_dy;
            }
        }
    }


    /// <summary>
    /// Builds the list once, then holds the SELECT phase in a 30-count wait so button presses are
    /// ignored while the new blocks settle.
    /// </summary>
    private void InitInviteSelect()
    {
        GameObject scene = this.gameObject;

        GameObject parent = scene.transform.Find("scroll_offset/scroll").gameObject;
        setInviteInfoGameObject(parent);

        SetWait((int)SEQ.SELECT, 30);
        SubSeq++;

        // callErrorPopup sets Seq directly, so with no campaigns the popup replaces the wait just
        // started.
        if (inviteList.Count <= 0) {
            callErrorPopup((int)ERROR_ID.NO_EVENT, (int)SEQ.SELECT, 1);
        }
    }

    /// <summary>
    /// Step 1 is idle; progress comes only from button callbacks.
    /// </summary>
    private void UpdateInviteSelect() {
        switch (SubSeq) {
        case 0: InitInviteSelect(); break;
        case 1:; break;
        }
    }

    /// <summary>
    /// The code is sent only if RequestString returns non-empty text; otherwise the popup returns
    /// to SELECT step 1 and nothing is sent.
    /// </summary>
    private void InitSendCode() {
        InviteInfo info = inviteList[selectInvite];
        string code = ServerClient.RequestString(info.input.InputString);
        if (!string.IsNullOrEmpty(code)) {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.INVITEREGIST, code);
            SubSeq++;
        } else {
            callErrorPopup((int)ERROR_ID.NO_EVENT_CODE, (int)SEQ.SELECT, 1);
        }
    }

    /// <summary>
    /// Polls until the client is idle; every result opens a popup that returns to SELECT step 1 so
    /// another code can be entered.
    /// </summary>
    private void WaitSendCode() {
        ServerClient client = SingletonMonoBehaviour<ServerClient>.Instance;
        if (client.IsBusy() == false) {
            if (client.IsError()) {
                callErrorPopup((int)ERROR_ID.NETWORK_ERROR, (int)SEQ.SELECT, 1);
            } else if (client.ConnectActive) {
                // Result 1 is success, -1331 gets the registered-code message, and every other
                // value, including those listed, gets the no-event-code message.
                switch (SCAPI_InviteRegist.Data.RESULT) {
                case 1:
                    callErrorPopup((int)ERROR_ID.SEND_OK, (int)SEQ.SELECT, 1);

                    // Requested after a successful code, while the success popup is showing.
                    client.Request(ServerClient.SEQ.PRESENTBOX_LIST);
                    break;
                case -1331:
                    callErrorPopup((int)ERROR_ID.REGISTERED_CODE, (int)SEQ.SELECT, 1);
                    break;
                case -1332:
                    callErrorPopup((int)ERROR_ID.NO_EVENT_CODE, (int)SEQ.SELECT, 1);
                    break;
                case -1342:
                case -9112:
                default:
                    callErrorPopup((int)ERROR_ID.NO_EVENT_CODE, (int)SEQ.SELECT, 1);
                    break;
                }
            }
        }
    }

    private void UpdateSendCode()
    {
        switch (SubSeq) {
        case 0: InitSendCode(); break;
        case 1: WaitSendCode(); break;
        }
    }

    /// <summary>
    /// Opens the one-button popup, points its OK button at selectCallback with param ERROR_POPUP,
    /// fills its text from ErrorID, then moves to step 1 to wait for the press.
    /// </summary>
    private void InitErrorPopup() {
        Menu.MenuSubRoot.OpenPopup(4);	// 4: 1ボタンポップアップ
        // The popup instance is found by name as a sibling of this object, so OpenPopup must have
        // created it first.
        GameObject popup = this.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
        ButtonObject button = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        if (button != null) {
            button.callBackParam = (int)SEQ.ERROR_POPUP;
            button.callBack = (ButtonObject.callbackButton)this.selectCallback;
        }

        switch (ErrorID) {
        case (int)ERROR_ID.SEND_OK:         MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_complete_title"), false);
                                            MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_complete_txt"), false);
                                            break;
        // NO_EVENT shows an empty title with only the message.
        case (int)ERROR_ID.NO_EVENT:        MenuUtil.LabelText(popup, "pos/title_txt", string.Empty, false);
                                            MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_no_event_txt"), false);
                                            break;
        case (int)ERROR_ID.NO_EVENT_CODE:   MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_error_title"), false);
                                            MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_error_no_event_code"), false);
                                            break;
        case (int)ERROR_ID.REGISTERED_CODE: MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_error_title"), false);
                                            MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_error_registered_code"), false);
                                            break;
        case (int)ERROR_ID.CODE_EMPTY:      MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_error_title"), false);
                                            MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_error_code_empty"), false);
                                            break;
        // Network errors and any unlisted ErrorID share the connection-error message.
        case (int)ERROR_ID.NETWORK_ERROR:
        default:                            MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_error_title"), false);
                                            MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_error_connect_net"), false);
                                            break;
        }
        SubSeq++;
    }

    /// <summary>
    /// Step 1 waits for the OK press, which moves to step 2; step 2 restores the phase and step
    /// saved by callErrorPopup.
    /// </summary>
    private void UpdateErrorPopup() {
        switch (SubSeq) {
        case 0: InitErrorPopup(); break;
        case 1: break;
        case 2: Seq = ErrorPopupNextSeq; SubSeq = ErrorPopupNextSubSeq; break;
        }
    }

    /// <summary>
    /// Saves where to go after the popup and switches to ERROR_POPUP step 0, which overrides any
    /// running wait or send.
    /// </summary>
    private void callErrorPopup(int error_id, int next_seq, int next_subseq) {
        ErrorID = error_id;
        ErrorPopupNextSeq = next_seq;
        ErrorPopupNextSubSeq = next_subseq;
        Seq = (int)SEQ.ERROR_POPUP;
        SubSeq = 0;
    }


    /// <summary>
    /// True if any campaign's code field has its on-screen keyboard open; selectCallback ignores
    /// every button while it is.
    /// </summary>
    private bool IsShowKeyboard() {
        foreach (InviteInfo info in inviteList) {
            if (info.input != null
                && info.input.IsShowKeyboard())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Shared handler for the back, invite OK and popup OK buttons, told apart by param.
    /// </summary>
    void selectCallback(int idx, int param) {
        if (this.IsShowKeyboard()) {
            return;
        }
        // Presses during a WAITE countdown are dropped.
        if (this.Seq == (int)SEQ.WAITE) { return; }

        if (param == (int)SEQ.ERROR_POPUP) {
            // Acts only while the popup waits in step 1, so a second press cannot advance past
            // step 2.
            if (this.SubSeq == 1) {
                Menu.MenuSubRoot.ClosePopup();
                SubSeq++;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            }
        } else if (param >= 1 && param < (int)SEQ.SEND ) {
            // Both the back and invite buttons need SubSeq 1, so they are ignored while a phase is
            // still starting, and the Seq check blocks them while a code is being sent.
            if (this.SubSeq == 1 && this.Seq != (int)SEQ.SEND) {
                if (param == 1) {
                    ChangeScreen("back_to_menu");
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                } else if (param >= 11) {
                    // A blank field is caught here with the code-empty message before any request;
                    // InitSendCode checks the converted code again.
                    int invite_idx = param - 11;
                    selectInvite = invite_idx;

                    InviteInfo info = inviteList[invite_idx];
                    if (!string.IsNullOrEmpty(info.input.InputString)) {
                        ChangeScreen("send");
                    } else {
                        callErrorPopup((int)ERROR_ID.CODE_EMPTY, (int)SEQ.SELECT, 1);
                    }
                    // The OK sound plays whether the code goes to sending or the code-empty popup
                    // opens.
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
            }
        } else if (param >= (int)SEQ.SEND && param < (int)SEQ.END) {
        }
    }

    private void callbackInput(string str, int param) {
    }


    /// <summary>
    /// Parks the machine in WAITE for Count plus one frames, then resumes nextSeq at whatever
    /// SubSeq is set.
    /// </summary>
    private void SetWait(int nextSeq, int Count){
        WaitCount = Count;
        BackSeq = nextSeq;
        Seq = (int)SEQ.WAITE;
    }

    /// <summary>
    /// Moves to a named phase at step 0; calls made during a WAITE countdown and unknown tags
    /// change nothing.
    /// </summary>
    private void ChangeScreen(string tag){
	    if (this.Seq == (int)SEQ.WAITE) { return;}

        switch (tag) {
            case "back_to_menu":
                    // After the menu switch the phase is END, which Update does not handle, so
                    // this screen stops acting.
                    Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SELECT, false);
                    Seq = (int)SEQ.END;
                    SubSeq = 0;
                break;
            case "select":
                    Seq = (int)SEQ.SELECT;
                    SubSeq = 0;
                break;
            case "send":
                    Seq = (int)SEQ.SEND;
                    SubSeq = 0;
                break;
        }
    }
}
