/*
 * Runs the goddess phase of a battle. Initialize spawns the skill-root and banner objects and must
 * come before any other call. Appear adds turns and plays the entry coroutine, Countdown spends
 * turns, and Disappear rebuilds the bottom row and resets the streak. While the goddess is out,
 * the bottom row of GameFieldGemManager's grid is emptied and its earlier statuses are parked in
 * bottomBlockStatus, which Disappear reads back. continuityCount indexes GODDESS_CONTINUE_RATE for
 * damage scaling and the banner rate, and it picks the cut-in delay and the start or extend
 * dialogue. OnWriteData and OnRestoreData carry the same fields, so a resumed game can redraw the
 * goddess state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;
using UnityEngine.Events;

public class GameFieldGoddessManager : GameFieldManager<GameFieldGoddessManager>
{
    /// <summary>
    /// Damage multipliers indexed by continuityCount. There are 18 entries, so indices run from 0
    /// to 17, and Appear stops raising continuityCount at 17 so a long streak stays at 3.0.
    /// </summary>
    public static readonly float[] GODDESS_CONTINUE_RATE = new float[] { 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2.0f, 2.1f, 2.2f, 2.3f, 2.4f, 2.5f, 2.6f, 2.7f, 3.0f };
    /// <summary>
    /// Added to lastTurn on each Appear and stacked onto any turns left, so calling Appear with 2
    /// turns remaining gives 5.
    /// </summary>
    private const int GoddessAppearAddTurn = 3;

    /// <summary>
    /// 女神が存在しないとき
    /// </summary>
    public const int INVALID_GODDESS_CONTINUE_COUNT = -1;

    /// <summary>
    /// 女神が召喚されているか
    /// </summary>
    public bool goddessExist
    {
        get;
        set;
    }

    /// <summary>
    /// 女神が出現するかしないか(<see cref="goddessExist"/> と関連)
    /// </summary>
    public bool goddessStart
    {
        // True from Appear until the end of DoAppear. While it is true, InGameGoddess returns
        // false even when turns remain.
        get;
        set;
    }

    /// <summary>
    /// 女神連続シーケンスストップ２が実行されているか
    /// </summary>
    public bool isSequenceStop
    {
        // True during the first 5 seconds of Appear and for the whole of Disappear. DoAppear
        // clears it, and so does the completion callback of Disappear.
        get;
        set;
    }

    /// <summary>
    /// 女神の残りターン数
    /// </summary>
    public int lastTurn
    {
        // Raised by Appear and lowered by Countdown with no lower bound. InGameGoddess and
        // IsGoddessExist treat any value above 0 as active, and only the displayed value is
        // clamped.
        get;
        set;
    }

    /// <summary>
    /// 女神が連続で呼ばれた回数
    /// </summary>
    public int continuityCount
    {
        // -1 while no goddess is out, set by Initialize and after Disappear. Appear raises it to 0
        // on a first appearance, then by one per consecutive appearance up to 17.
        get;
        set;
    }
    
    /// <summary>
    /// 今のターンは敵の攻撃ターンを飛ばすのかどうか
    /// </summary>
    public bool skipEnemyAttackReq
    {
        get;
        set;
    }

    /// <summary>
    /// ランダム追撃攻撃召喚処理を行うかどうか
    /// </summary>
    public bool addAttackReq
    {
        get;
        set;
    }

    /// <summary>
    /// 1ゲーム中の女神登場回数
    /// </summary>
    public int totalCount
    {
        // Incremented on each Appear and left untouched by Initialize and Disappear, unlike
        // continuityCount.
        get;
        set;
    }

    // 女神スキル
    public GoddessSkill goddessSkill
    {
        get;
        set;
    }

    [SerializeField]
    private GameObject goddessSkillRootPrefab;

    [SerializeField]
    private GameObject goddessAppearPrefab;

    /// <summary>
    /// Holds the instance of goddessSkillRootPrefab. Its goddess_skill_root component drives the
    /// start animation.
    /// </summary>
    private GameObject createdGoddessAppearEffectGameObject;

    /// <summary>
    /// Holds the instance of goddessAppearPrefab. Its goddes_advent component shows the turn count,
    /// the dialogue and the rate.
    /// </summary>
    private GameObject createdGoddessBannerGameObject;

    private goddess_skill_root createdGoddessSkillRoot;

    private goddes_advent createdGoddesAppear;

    private GoddessesData.GoddessData goddessData;

    /// <summary>
    /// Next index into dialogue_atk. It wraps at DIALOGUE_ATK_NUM.
    /// </summary>
    private int actionMessage;

    /// <summary>
    /// Next index into dialogue_def for wait lines. It stays between NORMAL_START and
    /// DIALOGUE_DEF_NUM - 1.
    /// </summary>
    private int waitMessage;

    /// <summary>
    /// Fixed indices into dialogue_def: 0 is the start line, 1 is the extend line, and 2 onward are
    /// the wait lines that GetMessageWait cycles through.
    /// </summary>
    private enum DIALOGUE
    {
        START = 0,
        EXTEND,
        NORMAL_START,
    }

    private void Start()
    {
    }

    private void Update()
    {

    }

    public override void OnRestoreData(PlayData data)
    {
        // Initialize must already have run, because the visual rebuild below uses
        // createdGoddesAppear, and goddessSkill is restored in place.
        lastTurn = data.RESUME_INFO.GODDESS_INFO.goddessCount;

        goddessExist = data.RESUME_INFO.GODDESS_INFO.goddessExist;
        goddessStart = data.RESUME_INFO.GODDESS_INFO.goddessStart;
        continuityCount = data.RESUME_INFO.GODDESS_INFO.continueCount;

        skipEnemyAttackReq = data.RESUME_INFO.GODDESS_INFO.skipEnemyAttackReq;
        addAttackReq = data.RESUME_INFO.GODDESS_INFO.addAttackReq;
        SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus = data.RESUME_INFO.GODDESS_INFO.bottomBlockStatus;

        goddessSkill.Restore(data.RESUME_INFO.GODDESS_INFO);

        totalCount = data.RESUME_INFO.GODDESS_INFO.totalCount;

        // A goddess that was mid-play has its visuals rebuilt without replaying the entry: the
        // barrier for DAMAGE_CUT, the turn count, an action line, the rate banner and the
        // in-animation.
        if (InGameGoddess())
        {
            if (goddessSkill.Skill == GoddessSkill.SKILL.DAMAGE_CUT)
            {
                goddessSkill.ToBehave<DamageCut>().BarrierEffect();
            }

            UpdateLastTurn();
            UpdateActionMessage();

            UpdateBottomBannerText();

            createdGoddesAppear.StartInAnimation();

            SingletonMonoBehaviour<GameFieldObject>.Instance.SetGoddessValidBottomIndex();

            // bottomBlockStatus was already restored above. The bottom row is therefore cleared at
            // once, with no status capture and no delay per column, unlike a first appearance in
            // DoAppear.
            for (int x = 0; x < GameFieldParam.PUZZLE_GRID_MAX_X; ++x)
            {
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.BreakGem(x, 0, true);
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[x, 0].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[x, 0].Clear(BlockObject.FIELD_STATUS.RANGE);
            }
        }
    }

    public override void OnWriteData(PlayData data)
    {
        // A fresh GODDESS_INFO replaces the old one and receives the fields that OnRestoreData
        // reads, with lastTurn stored as goddessCount. actionMessage and waitMessage are not
        // saved.
        data.RESUME_INFO.GODDESS_INFO = new PlayData._GODDESS_INFO();

        data.RESUME_INFO.GODDESS_INFO.goddessCount = lastTurn;
        data.RESUME_INFO.GODDESS_INFO.goddessExist = goddessExist;
        data.RESUME_INFO.GODDESS_INFO.goddessStart = goddessStart;
        data.RESUME_INFO.GODDESS_INFO.skipEnemyAttackReq = skipEnemyAttackReq;
        data.RESUME_INFO.GODDESS_INFO.addAttackReq = addAttackReq;
        data.RESUME_INFO.GODDESS_INFO.bottomBlockStatus = SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus;
        data.RESUME_INFO.GODDESS_INFO.continueCount = continuityCount;

        goddessSkill.Write(data.RESUME_INFO.GODDESS_INFO);

        data.RESUME_INFO.GODDESS_INFO.totalCount = totalCount;
    }

    /// <summary>
    /// 女神の召喚シーケンスの初期化
    /// </summary>
    /// <param name="goddessData">女神ステータスデータ</param>
    public void Initialize(GoddessesData.GoddessData goddessData)
    {
        // Each call instantiates both prefabs under Panel_Center_Center again and resets the
        // message indices, continuityCount and goddessSkill. lastTurn and totalCount are left as
        // they were.
        isSequenceStop = false;

        this.goddessData = goddessData;

        createdGoddessAppearEffectGameObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, this.goddessSkillRootPrefab);
        MenuUtil.SetLayer(createdGoddessAppearEffectGameObject, this.goddessSkillRootPrefab);
        // 女神スキル発動
        createdGoddessSkillRoot = createdGoddessAppearEffectGameObject.GetComponent<goddess_skill_root>();
        createdGoddessSkillRoot.Setup(this.goddessData.image_id);

        createdGoddessBannerGameObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, this.goddessAppearPrefab);
        createdGoddesAppear = createdGoddessBannerGameObject.GetComponent<goddes_advent>();
        createdGoddesAppear.Setup(this.goddessData);

        actionMessage = 0;
        // Wait lines start after the start and extend entries of dialogue_def.
        waitMessage = (int)DIALOGUE.NORMAL_START;

        // Set to -1 so that the next Appear raises it to 0, which DoAppear treats as a first
        // appearance.
        continuityCount = INVALID_GODDESS_CONTINUE_COUNT;

        // 女神スキル
        goddessSkill = GoddessSkill.Create();
    }
    
    /// <summary>
    /// 女神のボイスをセットアップ
    /// </summary>
    public void SetupVoice()
    {
        goddessSkill.SetupVoice();
    }

    /// <summary>
    /// 女神の召喚演出を開始する
    /// </summary>
    /// <param name="callback">コールバック関数</param>
    public void Appear(UnityAction callback)
    {
        lastTurn += GoddessAppearAddTurn;

        // 女神登場回数を増やす
        if (continuityCount < (GODDESS_CONTINUE_RATE.Length - 1))
        {
            ++continuityCount;
        }

        ++totalCount;

        // These flags are raised before the coroutine starts, so InGameGoddess is false and
        // isSequenceStop is true for the whole entry.
        goddessStart = true;
        isSequenceStop = true;
        goddessExist = true;

		SingletonMonoBehaviour<GameSystem>.Instance.playScore.Add18 ();
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.Enable18 (true);

        StartCoroutine(DoAppear(() =>
        {
            callback();
        }));
    }

    private IEnumerator DoAppear(UnityAction callback)
    {
        // Entry timeline: set the banner and rate, with the rate animation only on a repeat
        // appearance. Then wait 5 s, clear isSequenceStop, wait 1 s and slide in. A first
        // appearance also clears the bottom row. Then play the start or extend voice and line,
        // wait 0.8 s, clear goddessStart and call back.
        createdGoddessSkillRoot.StartAnimation(continuityCount);
        createdGoddesAppear.SetTurnCount(lastTurn);

        createdGoddesAppear.SetGoddessMessage(GetMessageStart());

        UpdateBottomBannerText();

        // 2回目以上の出撃なら演出を入れる
        if (continuityCount > 0)
        {
            createdGoddesAppear.StartRateAnimation();
        }

        yield return new WaitForSeconds(5.0f);

        isSequenceStop = false;

        yield return new WaitForSeconds(1.0f);

        createdGoddesAppear.StartInAnimation();

        SingletonMonoBehaviour<GameFieldObject>.Instance.SetGoddessValidBottomIndex();

        // 初回なら女神起動処理で降ってきたブロックをふっとばす
        if (continuityCount == 0)
        {
            // Each column's current bottom-row status is saved only where the saved slot is still
            // ZERO, so a status already held is not overwritten.
            for (int x = 0; x < GameFieldParam.PUZZLE_GRID_MAX_X; ++x)
            {
                if (SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[x] == BlockObject.BLOCK_STATUS.ZERO)
                {
                    SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[x] = SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[x, 0].getStatus();
                }
            }
            // Breaks the row right to left with 0.02 s between columns. With 7 columns the sweep
            // takes about 0.14 s.
            for (int x = GameFieldParam.PUZZLE_GRID_MAX_X - 1; x >= 0; --x)
            {
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.BreakGem(x, 0, true);
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[x, 0].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[x, 0].Clear(BlockObject.FIELD_STATUS.RANGE);

                yield return new WaitForSeconds(0.02f);
            }
        }

        if (continuityCount == 0)
        {
            PlayVoiceStart();
            UpdateStartMessage();
        }
        else
        {
            PlayVoiceExtend();
            UpdateExtendMessage();
        }
        yield return new WaitForSeconds(0.8f);

        goddessStart = false;

        callback();
    }

    /// <summary>
    /// 女神の退散演出を開始する
    /// </summary>
    /// <param name="callback">コールバック関数</param>
    public void Disappear(UnityAction callback)
    {
        isSequenceStop = true;

        // Columns whose saved status is anything but BLOCK_NOBLOCK become BLOCK_NONE and the rest
        // become BLOCK_NOBLOCK, each with no element. The saved slot goes back to ZERO so the next
        // first appearance records the row again.
        for (int x = 0; x < GameFieldParam.PUZZLE_GRID_MAX_X; ++x)
        {
            if (SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[x] != BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK)
            {
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[x, 0].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NONE);
            }
            else
            {
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[x, 0].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
            }

            SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[x, 0].setElement(ELEMENT.NONE);
            SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[x] = BlockObject.BLOCK_STATUS.ZERO;
        }

        SingletonMonoBehaviour<GameFieldObject>.Instance.CreateBgMesh();

        PlayVoiceBye();

        goddessSkill.InActivate();

		SingletonMonoBehaviour<GameSystem>.Instance.playScore.Enable18 (false);

        StartCoroutine(DoDisappear(() =>
        {
            // The streak is cleared only after the 1 s out-animation, so until then
            // continuityCount keeps its value and GetEighteenPowerUpDamage still scales damage.
            goddessExist = false;
            isSequenceStop = false;
            continuityCount = INVALID_GODDESS_CONTINUE_COUNT;
            callback();
        }));
    }

    private IEnumerator DoDisappear(UnityAction callback)
    {
        createdGoddesAppear.StartOutAnimation();

        yield return new WaitForSeconds(1.0f);

        callback();
    }

    /// <summary>
    /// 女神が出撃していて、プレイ中であれば、trueを返す
    /// </summary>
    public bool InGameGoddess()
    {
        // True only after the entry sequence has finished and turns remain. For example, lastTurn
        // 3 during DoAppear gives false.
        if (!goddessStart && lastTurn > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 女神が出撃中であれば、trueを返す
    /// </summary>
    public bool IsGoddessExist()
    {
        // Checks only lastTurn, so unlike InGameGoddess it is also true during the entry sequence.
        return lastTurn > 0;
    }

    private string GetMessageAction()
    {
        // Returns the current attack line, then advances. With DIALOGUE_ATK_NUM of 3 the indices
        // run 0, 1, 2, 0.
        int ret = actionMessage;
        actionMessage = (actionMessage + 1) % GoddessesData.GoddessData.DIALOGUE_ATK_NUM;

        return goddessData.dialogue_atk[ret];
    }

    private string GetMessageStart()
    {
        return goddessData.dialogue_def[(int)DIALOGUE.START];
    }

    private string GetMessageExtend()
    {
        return goddessData.dialogue_def[(int)DIALOGUE.EXTEND];
    }

    private string GetMessageWait()
    {
        // Returns the current wait line, then advances, wrapping to NORMAL_START rather than 0.
        // With DIALOGUE_DEF_NUM of 5 the indices run 2, 3, 4, 2 and skip the start and extend
        // lines.
        int ret = waitMessage;
        waitMessage = (waitMessage + 1) % GoddessesData.GoddessData.DIALOGUE_DEF_NUM;
        if (waitMessage == 0)
        {
            waitMessage = (int)DIALOGUE.NORMAL_START;
        }

        return goddessData.dialogue_def[ret];
    }

    public int GetGoddessCutInDelay()
    {
        int ret = 0;

        // The base delay falls by 24 per streak step, from 240 at 0 to 144 at 4, while -1 and 5 or
        // more use 120. The base is scaled by getMulTime(), halved and truncated, so streak 1 with
        // a multiplier of 1.0 gives 108.
        switch (continuityCount)
        {
            case 0:
                ret = (int)(240.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() * 0.5);
                break;
            case 1:
                ret = (int)(216.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() * 0.5);
                break;
            case 2:
                ret = (int)(192.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() * 0.5);
                break;
            case 3:
                ret = (int)(168.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() * 0.5);
                break;
            case 4:
                ret = (int)(144.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() * 0.5);
                break;
            default:
                ret = (int)(120.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() * 0.5);
                break;
        }

        return ret;
    }

    /// <summary>
    /// 女神が出てきている時に発動する攻撃スキル「女神の加護」で使用する
    /// </summary>
    public int GetEighteenPowerUpDamage(int damage)
    {
        // Returns 0 when no goddess is out, and the damage unchanged when setGoddess is 0.
        // Otherwise the damage is scaled by the streak rate and truncated, so 200 at
        // continuityCount 4 (rate 1.5) gives 300.
        if (continuityCount == INVALID_GODDESS_CONTINUE_COUNT)
        {
            return 0;
        }

        if(SaveData.Data.setGoddess == 0)
        {
            return damage;
        }

        return (int)((float)damage * GODDESS_CONTINUE_RATE[continuityCount]);
    }

    public void Countdown()
    {
        --lastTurn;

        if (lastTurn <= 0)
        {
        }

        UpdateLastTurn();
    }

    public void UpdateLastTurn()
    {
        // Only the display is clamped to 0–99: a lastTurn of -1 shows 0 and 120 shows 99.
        createdGoddesAppear.SetTurnCount(Mathf.Clamp(lastTurn, 0, 99));
    }

    public void UseDiverAfterSkill(UnityAction callback)
    {
        // The callback fires only after the shared cut-in wrapper and the activation after the
        // diver have both finished.
        StartCoroutine(ActivateIEnumerator(() =>
        {
            callback();
        }, SkillActivateDiverAfterIEnumerator()));
    }

    public void UseEnemyAfterSkill(UnityAction callback)
    {
        StartCoroutine(ActivateIEnumerator(() =>
        {
            callback();
        }, SkillActivateEnemyAfterIEnumerator()));
    }
    
    private IEnumerator ActivateIEnumerator(UnityAction callback, IEnumerator activateIEnumerator)
    {
        // Shared by both Use…AfterSkill methods. It plays the cut-in, the battle voice and a new
        // action line, pauses 1 s, then runs the given activation to completion before the
        // callback, about 2 s plus a frame in all.
        goddessSkill.CutIn_Attack();

        PlayVoiceBattle();

        UpdateActionMessage();

        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(activateIEnumerator);

        callback();
    }

    private IEnumerator SkillActivateDiverAfterIEnumerator()
    {
        // Waits for the end of the frame before activating, then holds 1 s before control returns
        // to ActivateIEnumerator.
        yield return new WaitForEndOfFrame();

        goddessSkill.ActivateDiverAfter();

        yield return new WaitForSeconds(1.0f);
    }

    private IEnumerator SkillActivateEnemyAfterIEnumerator()
    {
        yield return new WaitForEndOfFrame();

        goddessSkill.ActivateEnemyAfter();

        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// カットインスキル発動対象外ターンのスキル発動
    /// </summary>
    public void NotCutinTurnActivate()
    {
        goddessSkill.NotCutinTurnActivate();
    }

    /// <summary>
    /// 追撃の召喚処理を要求する
    /// </summary>
    public void AdditionalAttackReq()
    {
        // Only sets the flag. The request is saved and restored with the goddess state.
        addAttackReq = true;
    }

    /// <summary>
    /// 敵の攻撃ターンを飛ばすよう要求する
    /// </summary>
    public void SkipEnemyAttackReq()
    {
        skipEnemyAttackReq = true;
    }

	private void PlayVoiceStart()
	{
		goddessSkill.PlayVoiceStart();
	}

	private void PlayVoiceExtend()
	{
		goddessSkill.PlayVoiceExtend();
	}

	private void PlayVoiceBattle()
	{
		goddessSkill.PlayVoiceBattle();
	}

	private void PlayVoiceBye()
	{
		goddessSkill.PlayVoiceBye();
	}

    private void UpdateStartMessage()
    {
        createdGoddesAppear.SetGoddessMessage(GetMessageStart());
    }

    private void UpdateExtendMessage()
    {
        createdGoddesAppear.SetGoddessMessage(GetMessageExtend());
    }

    public void UpdateWaitMessage()
    {
        // The only public message updater, and each call advances the wait-line cycle.
        createdGoddesAppear.SetGoddessMessage(GetMessageWait());
    }

    private void UpdateActionMessage()
    {
        createdGoddesAppear.SetGoddessMessage(GetMessageAction());
    }

    private void UpdateBottomBannerText()
    {
        // The rate's invariant-culture text is split into whole and fraction digits, so the
        // separator is always '.'. 1.1 prints as "1.1" and gives (1, 1), while 2.0 prints as "2",
        // so the fraction defaults to 0. continuityCount must be between 0 and 17 here, as it is
        // after Appear.
        string[] strTab = GODDESS_CONTINUE_RATE[continuityCount].ToString(CultureInfo.InvariantCulture).Split('.');

        createdGoddesAppear.SetElementRate(int.Parse(strTab[0]), strTab.Length == 1 ? 0 : int.Parse(strTab[1]));
    }
}
