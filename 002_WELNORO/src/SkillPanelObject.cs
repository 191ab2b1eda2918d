/*
 * Drives a skill confirmation panel for one diver, and a skill that adds turns to enemy attacks.
 * The setters fill the panel's labels, gauge, leader-skill block, over-dive skill list and element
 * tint. SetSkillGauge uses bSkillActive to decide whether the panel shows the start button or the
 * charge path, and SetSkillItemEnable then reads that flag. Update polls the buttons each frame; a
 * closing choice records b_Ok or b_Charge and moves seq to 1, after which updateSkillPanel counts
 * waitCount down and sets b_End, which callers read through IsEnd, IsOk, IsCharge and
 * GetChargeIdx. SkillAddTurn plays its cut-in on one Update and applies its effect on the next.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillPanelObject : MonoBehaviour {

    /// <summary>
    /// waitCountMin only seeds waitCount in Awake; every button path that closes the panel resets
    /// it to waitCountMax, so the close delay in use is the count traced in updateSkillPanel.
    /// </summary>
    const int waitCountMin = 4;
    const int waitCountMax = 30;

    private ButtonObject closeButton;
    private ButtonObject okButton;
    /// <summary>
    /// seq is 0 while the panel waits for input, 1 while the closing countdown runs and 2 once it
    /// has finished; Yes is honoured only at 0.
    /// </summary>
    int seq;
    bool b_End;
    bool b_Ok;
    /// <summary>
    /// bSkillActive is true when the last gauge setter saw a full gauge; it selects which buttons
    /// Update polls and whether SetSkillItemEnable offers the charge options.
    /// </summary>
    bool bSkillActive;
    int waitCount;
    /// <summary>
    /// GaugeMax is kept from the last gauge call so the start button can skip the skill trigger
    /// when the gauge has no capacity.
    /// </summary>
    int GaugeMax;

    /// <summary>
    /// skillChargeIdx is 0 for the single-diver charge and 1 for the all-diver charge; it chooses
    /// which item SetSkillItemUse and the Yes handler look up.
    /// </summary>
    int skillChargeIdx;
    /// <summary>
    /// b_Charge becomes true only after Yes has issued an item-use request.
    /// </summary>
    bool b_Charge;
    GameObject btn_skill;
    GameObject btn_skill_charge;
    GameObject btn_skill_charge_yesno;
    ButtonObject skill_charge_diver_Button;
    ButtonObject skill_charge_all_diver_Button;
    GameObject skill_charge_closeButton;
    GameObject skill_charge_itemButton;
    ButtonObject skill_charge_yesButton;
    ButtonObject skill_charge_noButton;

    [SerializeField]
    private GameObject onceLock;

    [SerializeField]
    [Header("Frames - ウィンドウフレーム")]
    private UIWidget Frame;

    [SerializeField]
    private UIWidget FrameLTUIWidget;

    [SerializeField]
    private UIWidget FrameLBUIWidget;

    [SerializeField]
    private UIWidget FrameRTUIWidget;

    [SerializeField]
    private UIWidget FrameRBUIWidget;

    [SerializeField]
    private UIWidget FrameBaseUIWidget;

    [SerializeField]
    [Header("LeaderSkill - リーダースキル表示")]
    private GameObject LeaderSkillRootGameObject;

    [SerializeField]
    private UILabel LeaderSkillTitleUILabel;

    [SerializeField]
    private UILabel LeaderSkillNameUILabel;

    [SerializeField]
    private UILabel LeaderSkillInfoUILabel;

    [SerializeField]
    [Header("OverDiveSkills - オーバーダイブスキル一覧")]
    private UIViewOverDiveSkillList viewOverDiveSkillList;

    void Awake() {
        // The paths are fixed strings into the prefab hierarchy; Transform.Find returns null for a
        // missing child and the chained GetComponent would then throw, so renaming a node in the
        // prefab needs the matching path changed here.
        closeButton = gameObject.transform.Find("ds_confimation/btn_back/backmat_01").GetComponent<ButtonObject>();
        okButton = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start/zc_skill_start").GetComponent<ButtonObject>();
        seq = 0;
        bSkillActive = false;
        waitCount = waitCountMin;

        btn_skill = gameObject.transform.Find("ds_confimation/skill/btn_skill").gameObject;
        btn_skill_charge = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge").gameObject;
        btn_skill_charge_yesno = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno").gameObject;
        skill_charge_diver_Button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_diver/zc_skill_charge").GetComponent<ButtonObject>();
        skill_charge_all_diver_Button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_all_diver/zc_skill_all_charge").GetComponent<ButtonObject>();
        skill_charge_yesButton = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_yes/zc_skill_yes").GetComponent<ButtonObject>();
        skill_charge_noButton = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_no/zc_skill_no").GetComponent<ButtonObject>();
        skill_charge_closeButton = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_short").gameObject;
        skill_charge_itemButton = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_item").gameObject;

        // enableBack is called on the close button's ButtonObject, fetched again from its own
        // GameObject.
        if (closeButton != null) {
            ButtonObject script = closeButton.gameObject.GetComponent<ButtonObject>();
            if (script != null) {
                script.enableBack();
            }
        }

    }

	/// <summary>
	/// Clears the short-charge text and both cost labels to empty strings; the gauge setters write
	/// them again afterwards.
	/// </summary>
	public void SetDiverInfo(int diverID) {
        MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill/button_skill_short/skill_short_fx/skill_short_txt", "", false);
        MenuUtil.LabelText(gameObject, "ds_confimation/skill/cost/cost_charge", "", false);
        MenuUtil.LabelText(gameObject, "ds_confimation/skill/cost/cost_value", "", false);
    }

    /// <summary>
    /// Resets the charge choice, then picks the visible button group. A full gauge shows only the
    /// start group. Otherwise the charge group shows when the stage info allows charge tickets,
    /// with each charge button enabled only while its ticket count is above zero. The yes/no group
    /// is hidden on both paths. bSkillActive is read here, so SetSkillGauge or SetSkillGaugeEx has
    /// to run first for the result to match the gauge.
    /// </summary>
    public void SetSkillItemEnable() {
        skillChargeIdx = 0;
        b_Charge = false;

        if (bSkillActive) {
            btn_skill.SetActive(true);
            btn_skill_charge_yesno.SetActive(false);
            btn_skill_charge.SetActive(false);
            return;
        }

        btn_skill.SetActive(true);

        MapData.AreaStageInfo area = GlobalParamObject.Instance.stageInfo;
        var info = area.info;
        UILabel shortText = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short/skill_short_fx/skill_charge_short_txt").GetComponent<UILabel>();
        // A null info or a zero flag takes the else branch, which shows the short text and hides
        // the charge group.
        if (info != null && info.skill_charge_ticket_enable_flag != 0) {
            shortText.gameObject.SetActive(false);
            btn_skill_charge.SetActive(true);

            // A ticket count of 0 disables the button below, and set_element_color gives disabled
            // charge buttons a gray tint.
            MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill_charge/button_skill_diver/skill_charge_txt_02", string.Format(EvtaFen.ClientTranslate.UI_Text_TW.skill_panel_obj_charge_label_A, GameSystem.Instance.skill_charge_ticket_limit_count), false);
            UIButton button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_diver/zc_skill_charge").GetComponent<UIButton>();
            if (button != null) {
                if (GameSystem.Instance.skill_charge_ticket_limit_count > 0) {
                    button.isEnabled = true;
                } else {
                    button.isEnabled = false;
                }
            }

            MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill_charge/button_skill_all_diver/skill_charge_txt_02", string.Format(EvtaFen.ClientTranslate.UI_Text_TW.skill_panel_obj_charge_label_B, GameSystem.Instance.skill_all_charge_ticket_limit_count), false);
            button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_all_diver/zc_skill_all_charge").GetComponent<UIButton>();
            if (button != null) {
                if (GameSystem.Instance.skill_all_charge_ticket_limit_count > 0) {
                    button.isEnabled = true;
                } else {
                    button.isEnabled = false;
                }
            }

        } else {
            shortText.gameObject.SetActive(true);
            btn_skill_charge.SetActive(false);
        }
        btn_skill_charge_yesno.SetActive(false);
    }

    /// <summary>
    /// Swaps the charge choice for the yes/no confirmation. Index 0 looks up one item ID and any
    /// other index looks up the other. With a held count above zero, Yes, No and the item-count
    /// label show and the start group hides. Otherwise Yes and No hide and the start group and
    /// short button return, so the charge cannot be confirmed from this screen.
    /// </summary>
    public void SetSkillItemUse(int idx) {
        btn_skill_charge.SetActive(false);
        btn_skill_charge_yesno.SetActive(true);

        SaveData.ItemInfo item = null;
        if (idx == 0) {
            item = SaveData.FindItem(1006);
        } else {
            item = SaveData.FindItem(1007);
        }

        // An item record with a count of zero is treated the same as a missing one.
        if (item != null && item.ItemNum > 0) {
            skill_charge_yesButton.transform.parent.gameObject.SetActive(true);
            skill_charge_noButton.transform.parent.gameObject.SetActive(true);
            skill_charge_itemButton.SetActive(true);
            btn_skill.SetActive(false);
            skill_charge_closeButton.SetActive(false);
            if (idx == 0) {
                MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill_charge_yesno/button_skill_item/skill_short_fx/skill_short_txt", string.Format(EvtaFen.ClientTranslate.UI_Text_TW.skill_panel_obj_skill_short_txt_A, item.ItemNum), false);
            } else {
                MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill_charge_yesno/button_skill_item/skill_short_fx/skill_short_txt", string.Format(EvtaFen.ClientTranslate.UI_Text_TW.skill_panel_obj_skill_short_txt_B, item.ItemNum), false);
            }
        } else {
            skill_charge_yesButton.transform.parent.gameObject.SetActive(false);
            skill_charge_noButton.transform.parent.gameObject.SetActive(false);
            skill_charge_itemButton.SetActive(false);
            btn_skill.SetActive(true);
            skill_charge_closeButton.SetActive(true);
        }
    }

    /// <summary>
    /// Runs the same steps as SetSkillGauge. gaugeMax 0 hides both the short and start buttons.
    /// gaugeNow equal to gaugeMax marks the skill active and fills the gauge. Any other value
    /// clears the flag and shows the short button with a partial fill. b ends true in all three
    /// branches, so the cost labels are always rewritten.
    /// </summary>
    public void SetSkillGaugeEx(int skillType, int gaugeNow, int gaugeMax) {
        // ゲージに状況に応じて、カットイン開始ボタンもしくは、ゲージ溜め開始ボタンを表示します。（相方や、ゲージ上限１回も与えていない場合は、空ゲージ）
        bool b = false;
        this.GaugeMax = gaugeMax;

        // 相方や、ゲージ上限１回も与えていない場合は、空ゲージ
        if (gaugeMax == 0)
        {
            // bSkillActive is not touched in this branch, so it keeps the value from any earlier
            // call.
            GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
            obj.SetActive(false);
            obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
            obj.SetActive(false);
            b = true;
        }
        else if (gaugeNow == gaugeMax)
        {
            bSkillActive = true;
            GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
            obj.SetActive(false);
            obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
            obj.SetActive(true);
            obj = gameObject.transform.Find("ds_confimation/skill/cost/zc_costguage").gameObject;
            UISprite sprite = obj.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.fillAmount = 1.0f;
            }
            b = true;
        }
        else
        {
            bSkillActive = false;

            // The close button and the frame base are hidden here and shown again later in this
            // same branch, so both end up active.
            if (closeButton != null)
            {
                closeButton.gameObject.SetActive(false);
            }
            GameObject tgt = gameObject.transform.Find("ds_confimation/skill/skill_bg/zc_skill_frame/btn_base").gameObject;
            if (tgt != null)
            {
                tgt.SetActive(false);
            }

            GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
            obj.SetActive(true);
            obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
            obj.SetActive(false);
            obj = gameObject.transform.Find("ds_confimation/skill/cost/zc_costguage").gameObject;
            UISprite sprite = obj.GetComponent<UISprite>();
            if (sprite != null)
            {
                // gaugeMax is nonzero here because zero took the first branch; gaugeNow 3 and
                // gaugeMax 10 give a fill of 0.3, and the short label below then reads 10 - 3 = 7.
                sprite.fillAmount = (float)gaugeNow / (float)gaugeMax;
            }
            b = true;

            if (closeButton != null)
            {
                closeButton.gameObject.SetActive(true);
            }
            tgt = gameObject.transform.Find("ds_confimation/skill/skill_bg/zc_skill_frame/btn_base").gameObject;
            if (tgt != null)
            {
                tgt.SetActive(true);
            }
        }

        if (b)
        {
            MenuUtil.LabelText(gameObject, "ds_confimation/skill/cost/cost_charge", string.Format(EvtaFen.ClientTranslate.UI_Text_TW.skill_panel_obj_skill_cost_charge, gaugeMax), false);
            MenuUtil.LabelText(gameObject, "ds_confimation/skill/cost/cost_value", string.Format("{0}", gaugeNow), false);
            if (bSkillActive == false)
            {
                // The remaining amount is written only when the skill is not active, so a full
                // gauge keeps the earlier short text.
                MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill/button_skill_short/skill_short_fx/skill_short_txt", string.Format(EvtaFen.ClientTranslate.UI_Text_TW.skill_panel_obj_skill_short_txt_C, gaugeMax - gaugeNow), false);
            }
        }
    }

    /// <summary>
    /// Skill ID 0 shows the no-skill message and an empty description; the level label is written
    /// only for a real skill and otherwise keeps its earlier text.
    /// </summary>
    public void SetSkillID(int skillID, int leaderSkillID, int skillLevel) {
        if (skillID == 0) {
            MenuUtil.LabelText(gameObject, "ds_confimation/skill/skill_name", MessageData.Instance.Get("menu", "cmn_not_skill"), false);
            MenuUtil.LabelText(gameObject, "ds_confimation/skill/skill_info", "", false);
        } else {
            // A nonzero ID is looked up directly, with no check of its own.
            SkillsData.SkillData skill = GameSystem.Instance.skillData.SkillSets[skillID];
            MenuUtil.LabelText(gameObject, "ds_confimation/skill/skill_name", skill.name, false);
            MenuUtil.LabelText(gameObject, "ds_confimation/skill/skill_info", skill.info_text, false);
            MenuUtil.LabelText(gameObject, "ds_confimation/skill/skill_level", string.Format("Lv.{0}", skillLevel), false);
        }
    }

    /// <summary>
    /// Only leader and friend divers show the leader-skill block, and the title text tells these
    /// two apart; any other diver type hides the block and leaves its labels as they were.
    /// </summary>
    public void SetLeaderSkillID(int leaderSkillID, DiverObject.TYPE diverType)
    {
        if (diverType == DiverObject.TYPE.LEADER ||
            diverType == DiverObject.TYPE.FRIEND)
        {
            LeaderSkillRootGameObject.SetActive(true);

            if (leaderSkillID == 0)
            {
                LeaderSkillNameUILabel.text = MessageData.Instance.Get("menu", "cmn_not_skill");
                LeaderSkillInfoUILabel.text = "";
            }
            else
            {
                // As with SetSkillID, a nonzero leader skill ID is looked up with no check of its
                // own.
                SkillsData.LeaderSkillData skillData = GameSystem.Instance.skillData.LeaderSkillSets[leaderSkillID];
                LeaderSkillNameUILabel.text = skillData.name;
                LeaderSkillInfoUILabel.text = skillData.info_text;
            }

            if (diverType == DiverObject.TYPE.LEADER)
            {
                LeaderSkillTitleUILabel.text = MessageData.Instance.Get("menu", "stage_leader_skill");
            }
            else
            {
                LeaderSkillTitleUILabel.text = MessageData.Instance.Get("menu", "stage_friend_skill");
            }
        }
        else
        {
            LeaderSkillRootGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the list from overDiveSkillList in order and appends customSkillId, keeping only IDs
    /// found in the shared dictionary and cloning each with diverIndex. The frame is then shortened
    /// by 90 when one to five entries show and by 200 when none do and the view is hidden. It is
    /// not shortened for six or more.
    /// </summary>
    public void SetOverDiveSkill(int diverIndex, int diverId, List<int> overDiveSkillList, int customSkillId)
    {
        List<OverDiveSkillData> currentOverDiveSkillDataList = new List<OverDiveSkillData>();

        Dictionary<int, OverDiveSkillData> overDiveSkillDictionary = RootController.Instance.overDiveSkillDictionary;

        foreach (int overDiveSkillId in overDiveSkillList)
        {
            if (true == overDiveSkillDictionary.ContainsKey(overDiveSkillId))
            {
                currentOverDiveSkillDataList.Add(overDiveSkillDictionary[overDiveSkillId].Clone(diverIndex));
            }
        }

        if (true == overDiveSkillDictionary.ContainsKey(customSkillId))
        {
            currentOverDiveSkillDataList.Add(overDiveSkillDictionary[customSkillId].Clone(diverIndex));
        }

        if (0 < currentOverDiveSkillDataList.Count)
        {
            this.viewOverDiveSkillList.Setup(currentOverDiveSkillDataList, diverId);
            if (currentOverDiveSkillDataList.Count <= 5)
            {
                // The change is relative to the frame's current height; a frame of 600 with three
                // entries ends at 510.
                Frame.height -= 90;
            }
        }
        else
        {
            this.viewOverDiveSkillList.gameObject.SetActive(false);
            Frame.height -= 200;            
        }
    }

    /// <summary>
    /// Takes the diver's current and maximum gauge, chooses between the start button and the
    /// short-charge button, and sets bSkillActive, which Update and SetSkillItemEnable read. The
    /// branches match SetSkillGaugeEx.
    /// </summary>
    public void SetSkillGauge(int skillType, int gaugeNow, int gaugeMax) {
        // ゲージに状況に応じて、カットイン開始ボタンもしくは、ゲージ溜め開始ボタンを表示します。（相方や、ゲージ上限１回も与えていない場合は、空ゲージ）
        bool b = false;
        this.GaugeMax = gaugeMax;

        // 相方や、ゲージ上限１回も与えていない場合は、空ゲージ
        if (gaugeMax == 0) {
            GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
            obj.SetActive(false);
            obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
            obj.SetActive(false);
            b = true;
        } else if (gaugeNow == gaugeMax) {
            bSkillActive = true;
            GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
            obj.SetActive(false);
            obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
            obj.SetActive(true);
            obj = gameObject.transform.Find("ds_confimation/skill/cost/zc_costguage").gameObject;
            UISprite sprite = obj.GetComponent<UISprite>();
            if (sprite != null) {
                sprite.fillAmount = 1.0f;
            }
            b = true;
        } else {
            bSkillActive = false;

            if (closeButton != null) {
                closeButton.gameObject.SetActive(false);
            }
            GameObject tgt = gameObject.transform.Find("ds_confimation/skill/skill_bg/zc_skill_frame/btn_base").gameObject;
            if (tgt != null) {
                tgt.SetActive(false);
            }

            GameObject obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
            obj.SetActive(true);
            obj = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
            obj.SetActive(false);
            obj = gameObject.transform.Find("ds_confimation/skill/cost/zc_costguage").gameObject;
            UISprite sprite = obj.GetComponent<UISprite>();
            if (sprite != null) {
                // gaugeNow 0 with gaugeMax 5 leaves the gauge empty and the short label at 5.
                sprite.fillAmount = (float)gaugeNow/(float)gaugeMax;
            }
            b = true;
        }

        if (b) {
            MenuUtil.LabelText(gameObject, "ds_confimation/skill/cost/cost_charge", string.Format(EvtaFen.ClientTranslate.UI_Text_TW.skill_panel_obj_skill_cost_charge, gaugeMax), false);
            MenuUtil.LabelText(gameObject, "ds_confimation/skill/cost/cost_value", string.Format("{0}", gaugeNow), false);
            if (bSkillActive == false) {
                MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill/button_skill_short/skill_short_fx/skill_short_txt", string.Format(EvtaFen.ClientTranslate.UI_Text_TW.skill_panel_obj_skill_short_txt_C, gaugeMax - gaugeNow), false);
            }
        }
    }

    void Start () {
    }
    	
	// Update is called once per frame
	void Update () {
        // Buttons are polled every frame, and seq is only checked for Yes. A press during the closing
        // countdown resets waitCount to waitCountMax and may overwrite b_Ok or b_Charge. When
        // several buttons report on in the same frame, the last branch wins.
        if (!bSkillActive) {
            // Backing out clears b_Ok only; b_Charge keeps its value.
            if (closeButton != null && closeButton.IsOn()) {
                gameObject.GetComponent<Animator>().SetTrigger("back");
                b_Ok = false;
                waitCount = waitCountMax;
                seq = 1;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            }

            // With tickets left, a charge button moves to the yes/no confirmation without closing.
            // With none, it plays the error sound and starts closing.
            if (skill_charge_diver_Button != null && skill_charge_diver_Button.IsOn()) {
                if (GameSystem.Instance.skill_charge_ticket_limit_count > 0) {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                    skillChargeIdx = 0;
                    b_Charge = false;
                    SetSkillItemUse(skillChargeIdx);
                } else {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                    gameObject.GetComponent<Animator>().SetTrigger("back");
                    b_Charge = b_Ok = false;
                    waitCount = waitCountMax;
                    seq = 1;
                }
            }
            if (skill_charge_all_diver_Button != null && skill_charge_all_diver_Button.IsOn()) {
                if (GameSystem.Instance.skill_all_charge_ticket_limit_count > 0) {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                    skillChargeIdx = 1;
                    b_Charge = false;
                    SetSkillItemUse(skillChargeIdx);
                } else {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                    gameObject.GetComponent<Animator>().SetTrigger("back");
                    b_Charge = b_Ok = false;
                    waitCount = waitCountMax;
                    seq = 1;
                }
            }
            // The seq check keeps a second Yes press during the countdown from sending another
            // item-use request.
            if (seq == 0 && skill_charge_yesButton != null && skill_charge_yesButton.IsOn()) {
                MapData.AreaStageInfo area = GlobalParamObject.Instance.stageInfo;
                var info = area.info;

                SaveData.ItemInfo item = null;
                int itemID = 0;
                int itemNum = 1;
                int useType = 0;
                int useStageID = 0;
                int eventMasterID = 0;

                if (skillChargeIdx == 0) {
                    item = SaveData.FindItem(1006);
                } else {
                    item = SaveData.FindItem(1007);
                }

                // useType is 1 on a normal stage (SpecialStageType zero or less), 3 on a HARD
                // special stage and 2 on any other special stage. The special-stage path also
                // swaps the stage number for the event stage and event master IDs.
                if (item != null) {
                    if (GlobalParamObject.Instance.SpecialStageType <= 0) {
                        itemID = item.ID;
                        itemNum = 1;
                        useType = 1;
                        useStageID = GlobalParamObject.Instance.stageNo;
                        eventMasterID = 0;
                    } else {
                        itemID = item.ID;
                        itemNum = 1;
                        useType = (GlobalParamObject.Instance.SpecialStageType == GlobalParamObject.SPEICAL_STAGE_TYPE.HARD) ? 3 : 2;
                        useStageID = GlobalParamObject.Instance.EventStageID;
                        eventMasterID = GlobalParamObject.Instance.EventMasterID;
                    }
                    // Requests the use of one of the looked-up item. b_Charge is set as soon as
                    // this call returns, not from any reply.
                    ServerClient.Instance.Request(ServerClient.SEQ.ITEM_USE, item.ID, 1, useType, useStageID, eventMasterID);
                    b_Charge = true;
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Charge", 0);
                    gameObject.GetComponent<Animator>().SetTrigger("charge");

                    EventManager.Instance.Touch(0);
                    waitCount = waitCountMax;
                    seq = 1;
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                } else {
                    // With no matching item, the panel closes with the error sound and both result
                    // flags false.
                    gameObject.GetComponent<Animator>().SetTrigger("back");
                    b_Ok = b_Charge = false;
                    waitCount = waitCountMax;
                    seq = 1;
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                }
            }
            if (skill_charge_noButton != null && skill_charge_noButton.IsOn()) {
                gameObject.GetComponent<Animator>().SetTrigger("back");
                b_Ok = b_Charge = false;
                waitCount = waitCountMax;
                seq = 1;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            }

        } else {
            // カットイン開始ボタンを表示している場合の処理
            if (closeButton != null && closeButton.IsOn()) {
                gameObject.GetComponent<Animator>().SetTrigger("back");
                b_Ok = false;
                waitCount = waitCountMax;
                seq = 1;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            }
            // Starting needs at least one living diver; without one, the panel closes as a cancel.
            if (okButton != null && okButton.IsOn()) {
                // ガイドの存在チェックを行う。いない場合は開始させません。
                if (SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.CheckDiversAlive()) {
                    // With GaugeMax 0, no skill trigger fires and b_Ok is left as it was, but the
                    // panel still closes after the countdown.
                    if (GaugeMax > 0) {
                        gameObject.GetComponent<Animator>().SetTrigger("skill");
                        b_Ok = true;
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                    }
                    EventManager.Instance.Touch(0);
                    waitCount = waitCountMax;
                    seq = 1;
                } else {
                    gameObject.GetComponent<Animator>().SetTrigger("back");
                    b_Ok = false;
                    waitCount = waitCountMax;
                    seq = 1;
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                }
            }
        }

        // Runs after input handling, so a press that sets seq to 1 starts counting down in the
        // same frame.
        updateSkillPanel();
	}

    /// <summary>
    /// Frame-based close timer. With waitCount 30 after a press, the press frame takes it to 29 and
    /// the thirtieth frame reaches 0 and moves seq to 2. The next frame sets b_End, so IsEnd turns
    /// true on the thirty-first Update, counting the press frame.
    /// </summary>
    void updateSkillPanel() {
        switch (seq) {
        case 0:
            break;
        case 1:
            if ((--waitCount) <= 0) {
                seq++;
            }
            break;
        case 2:
            b_End = true;
            break;
        }
    }

    /// <summary>
    /// Expose the result flags set in Update. b_Ok means the skill trigger fired, b_Charge means an
    /// item-use request went out, and GetChargeIdx gives 0 or 1 for the chosen charge.
    /// </summary>
    public bool IsEnd() { return b_End; }
    public bool IsOk() { return b_Ok; }
    public bool IsCharge() { return b_Charge; }
    public int GetChargeIdx() { return skillChargeIdx; }

    /// <summary>
    /// Picks the gem sprite by appending the element's suffix to a fixed prefix, then tints the
    /// rest of the panel in the element's color.
    /// </summary>
    public void SetElementInfo(ELEMENT elementID) {
        Transform elementObj = this.transform.Find("ds_confimation/skill/cost/zi_gem");
        UISprite elementSp = elementObj.GetComponent<UISprite>();
        elementSp.spriteName = "dsc_gems_" + ElementUtil.Suffix(elementID);

        set_element_color(elementID);
    }

    //once_lock用のゲームオブジェクトをアクティブにする
    public void SetOnceLockActive()
    {
        // The lock is shown only while the start button is active, which follows a full-gauge call
        // to a gauge setter.
        var OkButton = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
        if (OkButton.activeSelf)
        {
            onceLock.SetActive(true);
        }
    }

    //once_lock用のゲームオブジェクトをインアクティブにする
    public void SetOnceLockInactive()
    {
        // Hides the lock whatever the start button's state.
        onceLock.SetActive(false);
    }

    /// <summary>
    /// Takes the element's color by index from GlobalParamObject and applies it through MenuUtil,
    /// then to the leader-skill title, the frame pieces and five buttons. The two charge buttons
    /// get gray as their disabled color, so one disabled for lack of tickets looks gray. The start,
    /// yes and no buttons keep the element color in every state.
    /// </summary>
    void set_element_color(ELEMENT elementID) {
        var idx = ElementUtil.ToIndex(elementID);
        var color = GlobalParamObject.Instance.getElementColor(idx);
        MenuUtil.ChildListWidgetColor(gameObject, "zc", color);
        MenuUtil.WidgetColor(gameObject, "ds_confimation/skill/skill_bg/zc_skill_frame/btn_base", color);

        this.LeaderSkillTitleUILabel.color = color;
        this.FrameLTUIWidget.color = color;
        this.FrameLBUIWidget.color = color;
        this.FrameRTUIWidget.color = color;
        this.FrameRBUIWidget.color = color;
        this.FrameBaseUIWidget.color = color;

        UIButton button = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start/zc_skill_start").GetComponent<UIButton>();
        if (button != null) {
            UIButtonColor cornerColor = button.GetComponent<UIButtonColor>();
            cornerColor.hover = color;
            cornerColor.disabledColor = color;
            cornerColor.defaultColor = color;
            cornerColor.pressed = color;
        }

        button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_diver/zc_skill_charge").GetComponent<UIButton>();
        if (button != null) {
            UIButtonColor cornerColor = button.GetComponent<UIButtonColor>();
            cornerColor.hover = color;
            cornerColor.disabledColor = Color.gray;
            cornerColor.defaultColor = color;
            cornerColor.pressed = color;
        }

        button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_all_diver/zc_skill_all_charge").GetComponent<UIButton>();
        if (button != null) {
            UIButtonColor cornerColor = button.GetComponent<UIButtonColor>();
            cornerColor.hover = color;
            cornerColor.disabledColor = Color.gray;
            cornerColor.defaultColor = color;
            cornerColor.pressed = color;
        }

        button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_yes/zc_skill_yes").GetComponent<UIButton>();
        if (button != null) {
            UIButtonColor cornerColor = button.GetComponent<UIButtonColor>();
            cornerColor.hover = color;
            cornerColor.disabledColor = color;
            cornerColor.defaultColor = color;
            cornerColor.pressed = color;
        }

        button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_no/zc_skill_no").GetComponent<UIButton>();
        if (button != null) {
            UIButtonColor cornerColor = button.GetComponent<UIButtonColor>();
            cornerColor.hover = color;
            cornerColor.disabledColor = color;
            cornerColor.defaultColor = color;
            cornerColor.pressed = color;
        }
    }

}

/// <summary>
/// ターン付与スキル
/// </summary>
public class SkillAddTurn : Skill
{
    /// <summary>
    /// b_Active marks a started skill that has not yet finished; b_Ready marks that its cut-in has
    /// begun.
    /// </summary>
    bool b_Active;
    bool b_Ready;
    string type;
    int num;

    /// <summary>
    /// Stores the ID and element, creates the cut-in from the image and element IDs, and keeps the
    /// type and turn count used when the skill takes effect.
    /// </summary>
    public SkillAddTurn(int skillID, int imageID, int elementID, string type, int num)
    {
        this.Id = skillID;
        ElementID = elementID;
        this.createCutin(skillID, imageID, elementID);
        this.num = num;
        this.type = type;
    }

    ~SkillAddTurn()
    {
    }

    /// <summary>
    /// Arms the skill for the following Update calls; calling it again restarts from the cut-in.
    /// </summary>
    public override void StartSkill()
    {
        b_Active = true;
        b_Ready = false;
    }

    /// <summary>
    /// Returns IDLE while inactive or while the texture has not loaded. The first Update after that
    /// starts the cut-in and returns IDLE; the next deactivates the skill and returns DIRECT. Only
    /// the type "bomb" changes anything, calling AddTurn(num) on both the "fire_bomb" and "bomb"
    /// enemy attacks; any other type returns DIRECT with no effect.
    /// </summary>
    public override RESULT Update()
    {
        if (!b_Active) return RESULT.IDLE;
        if (!IsLoadTexture) return RESULT.IDLE;

        if (!b_Ready)
        {
            b_Ready = true;
            this.startCutin();
        }
        else
        {
            b_Active = false;
            if (type == "bomb")
            {
                EnemyAttack enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEnemyAttack("fire_bomb");
                enemy.AddTurn(num);
                enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEnemyAttack("bomb");
                enemy.AddTurn(num);
            }
            return RESULT.DIRECT;
        }
        return RESULT.IDLE;
    }
}
