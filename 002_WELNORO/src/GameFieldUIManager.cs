/*
 * Builds the battle field's own popups under GameSystem's Panel_Center_Center from Resources
 * prefabs and wires their buttons to the callbacks the caller passes in. Popups opened through
 * OpenPopup share one slot, `popup`, so opening any of them destroys the one shown before. The
 * lose screen lives in its own field and stays up while continue popups open over it, until
 * CloseLoseUI removes it. The over-dive skill list bypasses the slot: its lifetime belongs to the
 * PopupInGameOverDiveSkill component it returns.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The field's own screens: the pause button and pause menu, the party-down screen, and the
/// continue, give-up, turn-over and game-over popups. Each popup closes itself before it calls
/// back.
/// </summary>
public class GameFieldUIManager : SingletonMonoBehaviour<GameFieldUIManager>
{
	/// <summary>
	/// コンティニューの方法.
	/// </summary>
	public enum ContinueMode
	{
		UseItem,	//!< コンティニューチケットを使う
		UseDrop,	//!< 宝石を使う
		BuyDrop,	//!< 宝石が足りないのでショップへ
	}

	const float c_loseUIWait = 1.0f;	//!< 全滅表示からコンティニュー確認までの秒数

	[SerializeField] private GameObject btn_pause;	//!< ポーズボタン

	/// <summary>
	/// Set by the continue popup's yes button just before yes runs, so the yes callback reads the
	/// mode chosen from the counts taken when that popup opened.
	/// </summary>
	public ContinueMode selectedMode;

	/// <summary>
	/// The popup shown now. SetButton's handlers compare against it, so a button of a replaced or
	/// already closed popup does nothing.
	/// </summary>
	GameObject popup;
	/// <summary>
	/// Kept apart from popup because OpenPopup only destroys popup, which lets the continue popups
	/// open over the lose screen without removing it.
	/// </summary>
	GameObject loseUI;

	/// <summary>
	/// ポーズボタンを押した時に callback を呼ぶようにする.
	/// </summary>
	public void ResetPauseButton(System.Action callback)
	{
		btn_pause.SetActive(true);
		// EventDelegate.Set replaces the handlers on onClick instead of adding one, so calling
		// this again swaps the callback.
		EventDelegate.Set(btn_pause.GetComponent<UIButton>().onClick, delegate { callback(); });
	}

	/// <summary>
	/// ポーズメニュー. ギブアップは確認してから giveUp, 戻るは resume, ODスキルは odSkill.
	/// </summary>
	public void OpenPopupPause(System.Action giveUp, System.Action resume, System.Action odSkill)
	{
		GameObject obj = OpenPopup("INGame/popup_pause", null);
		// Giving up goes through a confirmation whose no runs resume, so declining acts like the
		// resume button.
		SetButton(obj, "pos/btn_giveup", () =>
		{
			OpenPopupGiveUp(giveUp, resume);
		});
		SetButton(obj, "pos/btn_resume", resume);
		SetButton(obj, "pos/btn_odskill", odSkill);
	}

	/// <summary>
	/// ODスキル一覧. 閉じた時に close を呼ぶ.
	/// </summary>
	public PopupInGame2Btn OpenPopupOverDiveSkillList(System.Action close)
	{
		// Not opened through OpenPopup, so it is neither stored in popup nor closed when another
		// popup opens.
		GameObject prefab = Resources.Load("popup/PopupInGameOverDiveSKill") as GameObject;
		GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, prefab);
		MenuUtil.SetLayer(obj, prefab.layer);
		PopupInGameOverDiveSkill list = obj.GetComponent<PopupInGameOverDiveSkill>();
		list.SetText(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "over_dive_skill_popup_title"), string.Empty);
		// Only the first callback is given; the second is null.
		list.SetCallback(delegate () { close(); }, null, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng);
		return list;
	}

	/// <summary>
	/// 全滅表示. 表示し終わったら onOpened を呼ぶ.
	/// </summary>
	public void OpenLoseUI(System.Action onOpened)
	{
		// A second call reuses the screen already shown without firing start again, but still
		// schedules onOpened again.
		if (loseUI == null)
		{
			GameObject prefab = Resources.Load("INGame/lose_root") as GameObject;
			loseUI = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, prefab);
			MenuUtil.SetLayer(loseUI, prefab.layer);
			MenuUtil.SetTrigger(loseUI, null, "start");
		}
		// onOpened is called after c_loseUIWait seconds, whether or not the screen was just
		// created.
		StartCoroutine(WaitAndCall(c_loseUIWait, onOpened));
	}

	public void CloseLoseUI()
	{
		if (loseUI != null)
		{
			Destroy(loseUI);
			loseUI = null;
		}
	}

	/// <summary>
	/// コンティニュー確認. はいの時は方法を selectedMode に入れてから yes を呼ぶ.
	/// チケットがあればチケット, 無ければ宝石（ステージのコンティニュー価格）, 宝石も足りなければショップ.
	/// </summary>
	public void OpenPopupContinue(System.Action yes, System.Action no)
	{
		SaveData.ItemInfo ticket = SaveData.FindItem((int)ShopItemID.CONTINUE_TICKET);
		// With no ticket item saved, the count is 0.
		int ticketNum = ticket != null ? ticket.ItemNum : 0;
		int dcNum = SaveData.GetDCNum();
		MapData.StageInfo stage = SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info;
		// With no stage info, the cost falls back to 1 gem.
		int cost = stage != null ? stage.continue_cost : 1;

		// The counts and cost above are read once here, when the popup opens, and are not read
		// again when yes is pressed.
		GameObject obj = OpenPopup("INGame/popup_continue", null);
		MenuUtil.LabelText(obj, "pos/ticket_num", ticketNum.ToString());
		MenuUtil.LabelText(obj, "pos/dc_num", dcNum.ToString());
		MenuUtil.LabelText(obj, "pos/cost_num", cost.ToString());
		SetButton(obj, "pos/btn_yes", () =>
		{
			// A ticket always wins, even with gems to spare. With 0 tickets, 5 gems and cost 3 the
			// mode is UseDrop; with 2 gems it is BuyDrop.
			if (ticketNum > 0)
			{
				selectedMode = ContinueMode.UseItem;
			}
			else if (dcNum >= cost)
			{
				selectedMode = ContinueMode.UseDrop;
			}
			else
			{
				selectedMode = ContinueMode.BuyDrop;
			}
			yes();
		});
		SetButton(obj, "pos/btn_no", no);
	}

	/// <summary>
	/// 選んだ方法（チケットか宝石）で本当にコンティニューするかの確認.
	/// </summary>
	public void OpenPopupContinueConfirm(System.Action yes, System.Action no)
	{
		GameObject obj = OpenPopup("menu/menu_common/common_popup_2btn", "gf_continue_yn_info");
		SetButton(obj, "pos/btn_yes", yes);
		SetButton(obj, "pos/btn_no", no);
	}

	public void OpenPopupGiveUp(System.Action yes, System.Action no)
	{
		GameObject obj = OpenPopup("menu/menu_common/common_popup_2btn", "pause_yn");
		SetButton(obj, "pos/btn_yes", yes);
		SetButton(obj, "pos/btn_no", no);
	}

	/// <summary>
	/// このステージはコンティニューできない.
	/// </summary>
	public void OpenPopupDisableContinue(System.Action ok)
	{
		GameObject obj = OpenPopup("menu/menu_common/common_popup_1btn", "gf_continue_disable_info");
		SetButton(obj, "pos/btn_ok", ok);
	}

	/// <summary>
	/// ターン数を使い切った.
	/// </summary>
	public void OpenPopupTurnOver(System.Action ok)
	{
		GameObject obj = OpenPopup("menu/menu_common/common_popup_1btn", "gf_turn_over_info");
		SetButton(obj, "pos/btn_ok", ok);
	}

	/// <summary>
	/// ゲームオーバー. 動画ボタンは movie を呼んで開いたまま, OK は閉じて close を呼ぶ.
	/// </summary>
	public void OpenPopupGameOver(System.Action movie, System.Action close)
	{
		GameObject obj = OpenPopup("INGame/popup_gameover", null);
		// Wired directly, not through SetButton, so the press skips the current-popup check, the
		// close and the OK sound.
		EventDelegate.Set(obj.transform.Find("pos/btn_movie").GetComponent<UIButton>().onClick, delegate { movie(); });
		SetButton(obj, "pos/btn_ok", close);
	}

	/// <summary>
	/// 開いているポップアップを閉じて, 新しいポップアップを開く. textKey があればメニューの文言を本文にする
	/// (無ければプレハブの文言のまま).
	/// </summary>
	GameObject OpenPopup(string prefabName, string textKey)
	{
		// Closing first keeps at most one popup in the slot.
		ClosePopup();
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		popup = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, prefab);
		MenuUtil.SetLayer(popup, prefab.layer);
		if (textKey != null)
		{
			MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", textKey), false);
		}
		MenuUtil.SetTrigger(popup, null, "start");
		return popup;
	}

	/// <summary>
	/// ボタンを押すとポップアップを閉じて callback を呼ぶ.
	/// </summary>
	void SetButton(GameObject obj, string path, System.Action callback)
	{
		UIButton button = obj.transform.Find(path).GetComponent<UIButton>();
		EventDelegate.Set(button.onClick, delegate
		{
			// After the first press ClosePopup sets popup to null, so a double press or a press on
			// a replaced popup returns here.
			if (popup != obj)
			{
				return;
			}
			// Closing before the callback lets the callback open the next popup, such as the
			// give-up confirmation, without it being destroyed right after.
			ClosePopup();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			callback();
		});
	}

	void ClosePopup()
	{
		if (popup != null)
		{
			Destroy(popup);
			popup = null;
		}
	}

	IEnumerator WaitAndCall(float seconds, System.Action callback)
	{
		yield return new WaitForSeconds(seconds);
		callback();
	}
}
