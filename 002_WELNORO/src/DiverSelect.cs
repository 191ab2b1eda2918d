/*
 * Runs the briefing screen as a small state machine: Seq picks the phase, SubSeq the step within
 * it, and Update calls one phase method per frame. Friend select requests the stage's cooperator
 * list, waits for the reply, then builds one row per entry. Party check fills the leader, members
 * and chosen cooperator once. Game start fills GlobalParamObject, builds the score string and
 * sends the start request for the stage type; on success it saves and changes scene. Button
 * presses arrive in selectCallback, which acts only when the current phase has finished building
 * and waits at its idle step.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ブリーフィング（出撃準備）画面のルート (SUB_MENU 26)。
/// 協力者選択 (27) に SCAPI_CooperatorList の協力者を MenuCooperatorList の行で並べ、選んだら
/// パーティ確認 (28) にセーブデータの部隊と協力者を出し、出撃で GAME_START (特別ステージはその種類の
/// 開始) を送って MpStage へ移る。
/// パーティ確認 (28) を抜ける時に MenuSubRoot から EndStart で通知され、開始演出を終える。
/// </summary>
public class DiverSelect : MonoBehaviour
{
	private enum SEQ
	{
		FRIEND_SELECT = 0,
		PARTY_CHECK,
		GAME_START,
		END,
	};

	// ボタン (協力者の行は FRIEND + 協力者リストの番号)
	private const int BTN_BACK = 0;
	private const int BTN_START = 1;
	private const int FRIEND = 100;

	private static readonly string prefab_diver = "menu/menu_diver/diver_info"; // ダイバー顔アイコン

	/// <summary>
	/// Holds a SEQ value; END makes Update do nothing.
	/// </summary>
	private int Seq = 0;
	/// <summary>
	/// Step within a phase: for friend select 0 requests, 1 builds rows and 2 waits for input; for
	/// party check 0 builds and 1 waits.
	/// </summary>
	private int SubSeq = 0;

	private GameObject itemObject;
	private int backTab = 0;
	private bool bFriendSelect = false;
	/// <summary>
	/// Stays -1 until a cooperator row is picked.
	/// </summary>
	private int friendIndex = -1;

	void Awake()
	{
		// Loaded once here; each cooperator row is an instance of it.
		itemObject = Resources.Load("menu/menu_friend/friend_list_item") as GameObject;
	}

	void Start()
	{
		// 協力者のいないステージは直接パーティ確認から始まる
		backTab = Menu.MenuSubRoot.BackTab;
		// When the menu opened straight on party check, back skips friend select and goes to
		// backTab.
		bFriendSelect = (Menu.MenuSubRoot.Tab != (int)SUB_MENU.BRIEFING_PARTY_CHECK);
		Seq = bFriendSelect ? (int)SEQ.FRIEND_SELECT : (int)SEQ.PARTY_CHECK;
		SubSeq = 0;
	}

	void Update()
	{
		switch (Seq)
		{
		case (int)SEQ.FRIEND_SELECT:	UpdateFriendSelect();	break;
		case (int)SEQ.PARTY_CHECK:		UpdatePartyCheck();		break;
		case (int)SEQ.GAME_START:		UpdateGameStart();		break;
		}
	}

	/// <summary>
	/// 協力者選択: 一覧を取ってから行を並べる
	/// </summary>
	void UpdateFriendSelect()
	{
		// Waits until MenuSubRoot runs the friend select screen, so its clone exists for Find.
		if (!Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.BRIEFING_FRIEND_SELECT)) return;

		ServerClient client = SingletonMonoBehaviour<ServerClient>.Instance;
		switch (SubSeq)
		{
		case 0:
			// パスの区切りは引数が持つ
			client.Request(ServerClient.SEQ.COOPERATOR_LIST, "/" + SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo);
			SubSeq++;
			break;
		case 1:
			// Stays at this step while the request runs, then builds rows from SaveData's
			// cooperator list.
			if (client.IsBusy()) return;

			GameObject today = gameObject.transform.Find("../briefing_friend_select(Clone)").gameObject;
			SetButton(today, "btn_back", BTN_BACK);
			UIGrid grid = today.GetComponentInChildren<UIGrid>();
			// Without a UIGrid, rows go straight under the screen and are not repositioned.
			GameObject parent = grid != null ? grid.gameObject : today;
			for (int i = 0; i < SaveData.Data.cooperatorList.Count; i++)
			{
				GameObject row = NGUITools.AddChild(parent, itemObject);
				MenuCooperatorList item = row.GetComponent<MenuCooperatorList>();
				item.diverIndex = i;
				item.initWithFriendInfo(SaveData.Data.cooperatorList[i]);
				item.setParent(today);
				item.setFriendButton(0);
				// Each row button carries FRIEND plus the row index, so the third row sends 102
				// and selectCallback turns that back into friendIndex 2.
				SetButton(row, "base", FRIEND + i);
			}
			if (grid != null)
			{
				grid.Reposition();
			}
			// SubSeq 2 is the idle step where selectCallback accepts presses.
			SubSeq++;
			break;
		}
	}

	/// <summary>
	/// パーティ確認: セーブデータの部隊と協力者を出す
	/// </summary>
	void UpdatePartyCheck()
	{
		// Builds once per entry; SubSeq 1 afterwards both blocks rebuilding and opens input.
		if (SubSeq != 0 || !Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.BRIEFING_PARTY_CHECK)) return;

		GameObject today = gameObject.transform.Find("../briefing_party_check(Clone)").gameObject;
		SetButton(today, "btn_back", BTN_BACK);
		SetButton(today, "btn_ok", BTN_START);

		List<int> party = SaveData.GetPartySetsList(SaveData.Data.partyIndex);
		for (int i = 0; i < party.Count; i++)
		{
			// Slot paths use two digits: party position 0 fills "divers/diver_01" as the leader,
			// and position 1 fills "divers/diver_02".
			SetDiverInfo(today, "divers/diver_" + string.Format("{0:D2}", i + 1), SaveData.GetDiverInfoIndex(party[i]), (i == 0) ? MenuDiverInfo.Type.Leader : MenuDiverInfo.Type.None);
		}
		SaveData.FriendInfo friend = SaveData.GetCooperatorIndex(friendIndex);
		// If no cooperator is found for friendIndex, the cooperator slot stays empty.
		if (friend != null)
		{
			SetDiverInfo(today, "divers/cooperator", SaveData.GetFriendInfoToDiverInfo(friend), MenuDiverInfo.Type.Cooperator);
		}
		SubSeq++;
	}

	void SetDiverInfo(GameObject today, string path, SaveData.DiverInfo info, MenuDiverInfo.Type type)
	{
		GameObject item = NGUITools.AddChild(today.transform.Find(path).gameObject, Resources.Load(prefab_diver) as GameObject);
		item.GetComponent<MenuDiverInfo>().initWithDiverInfo(info, (int)type);
	}

	/// <summary>
	/// 出撃: 協力者とパーティを渡してステージの種類の開始を送り、通ったら MpStage へ
	/// </summary>
	void UpdateGameStart()
	{
		ServerClient client = SingletonMonoBehaviour<ServerClient>.Instance;
		GlobalParamObject global = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		switch (SubSeq)
		{
		case 0:
			global.friendIndex = friendIndex;
			// The party list handed to the stage is also the one listed in the request.
			global.divers = SaveData.GetPartySetsList(SaveData.Data.partyIndex);
			List<SCAPI_GameStart._SEND_USE_DIVER> useDivers = new List<SCAPI_GameStart._SEND_USE_DIVER>();
			foreach (int index in global.divers)
			{
				SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(index);
				useDivers.Add(new SCAPI_GameStart._SEND_USE_DIVER(info.DiverID, info.Level));
			}
			SaveData.FriendInfo friend = SaveData.GetCooperatorIndex(friendIndex);
			if (friend != null)
			{
				SCAPI_GameStart.MakeScoreString(friend.DiverID, friend.Level, friend.SkillLevel, useDivers);
			}
			else
			{
				// Without a cooperator, zeros are passed for its id, level and skill level.
				SCAPI_GameStart.MakeScoreString(0, 0, 0, useDivers);
			}

			switch ((StageType)global.SpecialStageType)
			{
			case StageType.Week:
				client.Request(ServerClient.SEQ.GAME_START_WEEK, global.EventMasterID, global.EventStageID);
				break;
			case StageType.Term:
				client.Request(ServerClient.SEQ.GAME_START_TERM, global.ScheduleMasterID, global.EventMasterID, global.EventStageID);
				break;
			case StageType.Substory:
				client.Request(ServerClient.SEQ.GAME_START_SUBSTORY, global.EventMasterID, global.EventStageID);
				break;
			// ランキングはマスターIDを EventStageID に持つ
			case StageType.Ranking:
				client.Request(ServerClient.SEQ.GAME_START_RANKING, global.EventStageID);
				break;
			default:
				// Any stage type not listed uses the normal start with stageNo.
				client.Request(ServerClient.SEQ.GAME_START, global.stageNo);
				break;
			}
			SubSeq++;
			break;
		case 1:
			if (client.IsBusy()) return;
			if (client.IsError())
			{
				// 通らなければパーティ確認に戻る
				Seq = (int)SEQ.PARTY_CHECK;
				// SubSeq 1 returns to the idle party check without rebuilding the icons already
				// shown, so start can be pressed again.
				SubSeq = 1;
				return;
			}
			// Saves before leaving for the stage scene.
			SaveData.Save();
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpStage");
			Seq = (int)SEQ.END;
			break;
		}
	}

	void SetButton(GameObject obj, string path, int param)
	{
		ButtonObject button = obj.transform.Find(path).GetComponent<ButtonObject>();
		button.callBackParam = param;
		button.callBack = selectCallback;
		// enableBack is called only for the back button.
		if (param == BTN_BACK)
		{
			button.enableBack();
		}
	}

	void selectCallback(int idx, int param)
	{
		// Presses while a menu moves or a popup shows are ignored.
		if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive()) return;
		// 画面の準備ができて入力を待っている時だけ
		if (!((Seq == (int)SEQ.FRIEND_SELECT && SubSeq == 2) || (Seq == (int)SEQ.PARTY_CHECK && SubSeq == 1))) return;

		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
		if (param == BTN_BACK)
		{
			// パーティ確認からは協力者選択へ、協力者選択からは来た画面へ
			if (Seq == (int)SEQ.PARTY_CHECK && bFriendSelect)
			{
				// ChangeScreen resets SubSeq to 0, so going back requests the cooperator list
				// again and builds a fresh set of rows.
				ChangeScreen((int)SUB_MENU.BRIEFING_FRIEND_SELECT, SEQ.FRIEND_SELECT);
			}
			else
			{
				Menu.MenuSubRoot.ChangeMenu(backTab, false);
				// END stops further updates while the menu changes.
				Seq = (int)SEQ.END;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		}
		else if (param == BTN_START)
		{
			// The start button is wired only on party check, and the state check above admits it
			// only at that phase's idle step.
			Seq = (int)SEQ.GAME_START;
			SubSeq = 0;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
		}
		else if (Seq == (int)SEQ.FRIEND_SELECT && param >= FRIEND)
		{
			// Friend values start at 100, above the back and start values, so they never clash;
			// taking off the offset gives the list index.
			friendIndex = param - FRIEND;
			ChangeScreen((int)SUB_MENU.BRIEFING_PARTY_CHECK, SEQ.PARTY_CHECK);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}

	void ChangeScreen(int tab, SEQ seq)
	{
		Menu.MenuSubRoot.ChangeMenu(tab, false);
		Seq = (int)seq;
		SubSeq = 0;
	}

	public void EndStart()
	{
		MenuUtil.SetBool(gameObject, null, "start", false);
	}
}
