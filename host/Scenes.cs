// Does Unity's part of building a scene: the table of each scene's root scripts, the builder that
// makes them in the order Unity wakes them, and the player's taps on the scene's content. The host
// and the tests build scenes through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Scenes
{
	// The host's only knowledge of the game: each scene's root objects and the scripts on them.
	// "Object/Child" (or a deeper path) puts the scripts on a child of the object. "field#N=PATH": a
	// serialized array of the scripts holds the scene's N objects at PATH (a format of the index).
	public static readonly Dictionary<string, string[][]> Roots = new Dictionary<string, string[][]>
	{
		{ "MpLogo", new[]
			{
				new[] { "ServerClient", "ServerClient", "ServerClientDB" },
				new[] { "GlobalParamObject", "GlobalParamObject" },
				new[] { "SoundManager", "SoundManager" },
				new[] { "RootViewController", "RootViewController" },
				new[] { "TimeScaleController", "TimeScaleController" },
				new[] { "EventManager", "EventManager" },
				new[] { "WebFileManager", "WebFileManager" },
				new[] { "AssetFileManager", "AssetFileManager", "UnZipThreadManager" },
				new[] { "WELNORO.ObjectManager", "WELNORO.ObjectManager" },
				new[] { "AppsFlyerScript", "AppsFlyerScript" },
				new[] { "PartyTrackScript", "PartyTrackScript" },
				new[] { "MenuFacebookAPI", "MenuFacebookAPI" },
				new[] { "ForceUpdateCheck", "ForceUpdateCheck" },
				new[] { "RootController/XmlLoader", "MapData", "DiversData", "SkillsData", "GoddessesData", "EnemiesData", "AttacksData", "GameSystemData", "MessageData", "GemStatusData" },
				new[] { "RootController/MenuDiverInventory", "MenuDiverInventory" },
				new[] { "RootController", "RootController", "UrlSchemeManager" },
				new[] { "GameSystem", "GameSystem" },
				new[] { "Logo", "Logo" },
			}
		},
		{ "MpTitle", new[] { new[] { "MenuSystem", "MenuSystem" }, new[] { "Title", "Title" }, new[] { "Title/facebookToggle", "UICompositeToggle" } } },
		{ "MpLogin", new[] { new[] { "login_sub_root", "LoginBonusRoot" }, new[] { "login_sub_root/menu_bg" } } },
		{ "MpEvent", new[] { new[] { "MenuEvent", "MenuEvent" } } },
		{ "MpMenu", new[]
			{
				new[] { "MenuSystem", "MenuSystem" },
				new[] { "Menu", "Menu" },
				new[] { "Menu/menu_sub_root", "MenuSubRoot" },
				new[] { "Menu/menu_sub_root/scroll_side", "DiverProfileScroller" },
				new[] { "Menu/header_root", "HeaderRoot" },
				new[] { "Menu/footer_root", "FooterRoot" },
				new[] { "Menu/footer_root/tab_home", "FooterParts" },
				new[] { "Menu/footer_root/tab_quest", "FooterParts" },
				new[] { "Menu/footer_root/tab_diver", "FooterParts" },
				new[] { "Menu/footer_root/tab_gacha", "FooterParts" },
				new[] { "Menu/footer_root/tab_friend", "FooterParts" },
				new[] { "Menu/footer_root/tab_shop", "FooterParts" },
				new[] { "Menu/footer_root/tab_menu", "FooterParts" },
			}
		},
		{ "MpStage", new[]
			{
				new[] { "GameSystem", "GameSystem" },
				new[] { "GameFieldManagers", "GameFieldParam", "GameFieldGemManager", "GameFieldInputManager", "GameFieldEffectManager",
					"GameFieldTreasureManager", "GameFieldGoddessManager", "GameFieldBackgroundManager", "GameFieldCutInManager", "GameFieldDiverManager",
					"GameFieldStageGimmickManager", "GameFieldUIManager", "GameFieldDebugManager", "GameFieldOverDiveSkillManager", "GameFieldPuzzleScoreManager" },
				new[] { "GameFieldObject", "GameFieldObject" },
				new[] { "GameFieldObject/EnemyManager", "EnemyManager" },
				new[] { "GameFieldObject/EnemyAttackManager", "EnemyAttackManager" },
				new[] { "MenuSystem", "MenuSystem" },
				new[] { "GameFieldObject/BgGrid", "BgGrid" },
				new[] { "GameFieldObject/BgMask", "BgMask" },
				new[] { "GameFieldObject/BgBloom", "BgBloom" },
				new[] { "GameFieldObject/BgRange", "BgRange" },
				new[] { "GameFieldObject/CameraCalc" },
				new[] { "GameFieldObject/NGUICamera" },
				new[] { "GameFieldObject/RootGameObject" },
				new[] { "GameFieldObject/Panel_Top" },
				new[] { "GameFieldObject/Panel_TopBottom" },
				new[] { "GameFieldObject/Panel_Center_Center" },
				new[] { "GameFieldObject/Panel_BottomLeft" },
				new[] { "GameFieldObject/Panel_Bottom" },
				new[] { "GameFieldObject/PanelGemTop" },
				new[] { "GameFieldObject/PanelGemBottom" },
				new[] { "GameFieldObject/Anchor_Top" },
				new[] { "GameFieldObject/Anchor_Center" },
				new[] { "GameFieldObject/Anchor_Bottom" },
				new[] { "GameFieldObject/GemLine/Mask" },
				new[] { "GameFieldObject/battle_txt_root" },
				new[] { "GameFieldObject/battle_num" },
				new[] { "GameFieldObject/diagram" },
				new[] { "GameFieldObject/count_connect" },
				new[] { "GameFieldObject/stageNum_mat" },
				// the wave's label, which a ranking stage's type sets (the element's mark beside it)
				new[] { "GameFieldObject/wave_root/wave_label" },
				new[] { "GameFieldObject/wave_root/wave_label_element" },
				new[] { "GameFieldObject/Effect_shuffle" },
				new[] { "GameFieldObject/FirstMask" },
				new[] { "GameFieldObject/puzzle_score_root", "PuzzleScoreRoot" },
				new[] { "GameFieldObject/score_root" },
				new[] { "GameFieldObject/score_value" },
				new[] { "GameFieldObject/Enemy_Connecters" },
				new[] { "GameFieldObject/Boss_Connecters/Boss_Connect_11/boss_atk_11" },
			}.Concat(Enumerable.Range(1, 18).SelectMany(i => new[]
			{
				// the link gauge: 18 slots of two widgets each
				new[] { string.Format("GameFieldObject/BG_Flame_Gauge/{0:D2}/0", i) },
				new[] { string.Format("GameFieldObject/BG_Flame_Gauge/{0:D2}/1", i) },
			})).ToArray()
		},
		{ "MpResult", new[] { new[] { "ResultRoot", "ResultRoot" } } },
		{ "MpDebugOption", new[] { new[] { "DebugOption", "DebugOption", "ButtonsObject", "buttons#15=Grid/btn_{0:D2}" } } },
	};

	// The root scripts of each prefab that the code loads by name (its Resources path): what the
	// code asks of the prefab's root, else the script whose name and comments say it is that
	// screen's. A prefab named with no script is content that its owner finds by path and drives.
	// "a=b": the root scripts' serialized references a and b name one object of the prefab (the
	// code moves the one and reads the other); "a=.": a names the prefab's root itself; "a=-": a is
	// a child of its own though the root holds one of its type; "a=@path": a is the prefab of that
	// path (a part the code copies, dressed by its own entry). "field#N[=PATH]": a serialized array
	// or list of the root scripts holds N entries: the prefab's objects field0, field1, ... (or at
	// PATH, a format of the index), or a component on each, or blank values. "g*N[=list]": the root
	// scripts' ButtonsObject g holds N buttons, numbered from 1 as the code reads them (a tap calls
	// its onButton, see Tap); the serialized list or array list names them too. "a.b" names the field b of the script that a names. "-a": the root
	// scripts' serialized object a starts hidden, as the asset has it. "a:V": the serialized setting
	// a holds the value V (an enum's name or a number), as the asset sets it. "t>E@S": the root's
	// Animator plays on the trigger t a clip of S seconds whose end event calls E on the root's
	// scripts. A key "SCRIPT.FIELD" is the prefab that a script's serialized reference names.
	public static readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>
	{
		// MenuSubRoot's screens
		{ "menu/menu_map/StageSelectRoot", new[] { "MenuStageSelect", "ButtonsObject", "buttons#1=btn_back", "scroll=m_scrollView", "m_scrollView.movement:Vertical" } },
		{ "menu_diver_root", new[] { "MenuDiverRoot" } },
		{ "menu_diver_item", new[] { "MenuDiverItem", "-saleObj", "-newObj" } },
		{ "menu_powerup_root", new[] { "MenuPowerUpRoot" } },
		{ "diver_select", new[] { "MenuDiverSelect" } },
		{ "powerup_check", new string[0] },
		{ "powerup_material_select", new string[0] },
		{ "powerup_event", new string[0] },
		{ "powerup_result", new string[0] },
		{ "powerup_check_param", new string[0] },
		{ "menu_formation_root", new[] { "MenuFormationRoot" } },
		{ "formation_party_check", new string[0] },
		{ "formation_party_list", new[] { "MenuPartyListCommon" } },
		{ "leader_select", new string[0] },
		{ "menu_evolve_root", new[] { "MenuEvolveRoot" } },
		{ "evolve_check", new string[0] },
		{ "evolve_detail", new string[0] },
		{ "evolve_event", new string[0] },
		{ "evolve_result", new string[0] },
		{ "menu_gacha_root", new[] { "GachaRoot" } },
		{ "gacha_header", new[] { "GachaHeader" } },
		{ "gacha_window", new[] { "GachaWindow" } },
		{ "menu_gacha_select2", new string[0] },
		{ "gacha_standby_action", new string[0] },
		{ "gacha_in_root", new string[0] },
		{ "gacha_result_root", new string[0] },
		{ "menu_goddess_root", new string[0] },
		{ "megami_select", new string[0] },
		{ "megami_detail", new[] { "GoddessDetail" } },
		{ "menu_briefing_root", new[] { "DiverSelect" } },
		{ "briefing_friend_select", new string[0] },
		{ "briefing_party_check", new string[0] },
		{ "menu_diversview_root", new[] { "MenuDiversViewRoot" } },
		{ "MenuDiversViewRoot.prefabSubExchange", new[] { "PopupSubExchange" } },
		{ "diverlist", new string[0] },
		{ "menu/menu_friend/friend_header", new[] { "MenuFriendRoot" } },
		{ "menu/menu_friend/friend_window_list", new string[0] },
		{ "menu/menu_friend/friend_window_notice", new[] { "FriendNoticeBulkActions", "m_transform=." } },
		{ "menu/menu_friend/friend_window_invite", new[] { "InputObject" } },
		{ "menu/menu_friend/friend_window_list_fb_invite", new string[0] },
		{ "menu/menu_friend/friend_window_list_fb_prefer", new string[0] },
		{ "menu_shop_root", new[] { "MenuShopRoot" } },
		{ "menu_shop_select", new string[0] },
		{ "shop_list_01", new[] { "ShopItem", "ButtonObject" } },
		{ "shop_item", new[] { "ShopItem", "ButtonObject" } },
		{ "shop_popup_08", new string[0] },
		{ "menu_dc_shop_root", new[] { "MenuDCShopRoot" } },
		{ "dc_shop_select", new string[0] },
		{ "dc_shop_list", new string[0] },
		{ "shop_popup_06", new string[0] },
		{ "menu/menu_home/home_root", new[] { "MenuHomeRoot" } },
		{ "menu/menu_presentbox/menu_presentbox", new[] { "MenuPresentBoxRoot" } },
		{ "menu/menu_option/menu_option_select", new[] { "MenuMenuSelect" } },
		{ "menu/menu_option/option_itemlist_select", new[] { "MenuItemsView" } },
		{ "menu/menu_option/option_gallery", new[] { "MenuGalleryView" } },
		{ "menu/menu_option/option_gallery_event", new[] { "MenuEventGalleryView" } },
		{ "menu/menu_option/option_facebook", new[] { "MenuFacebookViewRoot" } },
		{ "menu/menu_option/option_campaign_select", new[] { "MenuCampaignRoot" } },
		{ "menu/menu_option/option_username_change", new[] { "MenuUserNameChangeRoot" } },
		{ "menu/menu_option/option_invite_select", new[] { "MenuInviteCodeInputRoot" } },
		{ "menu/menu_option/option_transfer", new[] { "MenuDataTransferRoot" } },
		{ "menu/menu_option/option_option", new[] { "MenuOption" } },
		{ "menu/menu_special/menu_special_root", new[] { "MenuSpecialRoot", "masterListObj=@menu/menu_special/special_list_top", "levelListObj=@menu/menu_special/special_list_difficulty" } },
		{ "menu/menu_special/special_list_top", new[] { "SpecialListTop", "ButtonObject", "m_objects#7", "m_transform=." } },
		{ "menu/menu_special/special_list_difficulty", new[] { "SpecialListDifficulty", "ButtonObject", "m_objects#7", "m_transform=." } },
		{ "menu/menu_special/special_root", new string[0] },
		{ "menu/menu_special/special_level_root", new[] { "MenuLevelParts" } },
		{ "menu/menu_special_ranking/ranking_root", new[] { "MenuSpecialRanking.RankingRoot", "prefabBanner=@ranking_stage_banner" } },
		{ "menu/menu_special_ranking/ranking_detail", new[] { "MenuSpecialRanking.RankingDetail", "prefabgBanner=@ranking_stage_banner", "prefabRankingPanel=@ranking_detail_panel",
			"prefabListItem=@ranking_detail_list_item", "prefabPopup=@popup_user_info" } },
		{ "ranking_stage_banner", new[] { "MenuSpecialRanking.RankingStageBanner", "ButtonObject", "buttonConditions=-" } },
		{ "ranking_detail_panel", new[] { "MenuSpecialRanking.RankingDetailPanel", "m_rightFrameToggle.toggleList#2", "prefabDiverInfo=@menu/menu_diver/diver_info" } },
		{ "menu/menu_special_ranking/ranking_reward", new[] { "MenuSpecialRanking.RankingReward", "prefabListItem#6" } },
		{ "menu/menu_special_ranking/past_ranking", new[] { "MenuSpecialRanking.PastRanking", "prefabListItem=@past_ranking_list_item" } },
		{ "past_ranking_list_item", new[] { "MenuSpecialRanking.PastRankingListItem" } },
		{ "menu/menu_national/menu_score_ranking_root", new[] { "MenuScoreRankingRoot" } },
		{ "menu/menu_national/national_stage_select", new string[0] },
		{ "menu/menu_national/national_stage_select_pastranking", new string[0] },
		{ "menu/menu_national/national_header", new string[0] },
		{ "menu/menu_national/national_header_pastranking", new string[0] },
		{ "menu/menu_national/national_window", new string[0] },
		{ "menu/menu_national/national_window_pastranking", new string[0] },
		{ "menu/menu_national/national_reward", new string[0] },
		{ "menu/menu_special/special_level_recollection_root", new[] { "MenuSpecialRecollection", "m_sroryButton=@recollection_story", "m_openingButton=@recollection_opening" } },
		{ "recollection_story", new[] { "RecollectionParts" } },
		{ "recollection_opening", new[] { "RecollectionParts" } },
		{ "menu/menu_special_ranking/ranking_recollection", new[] { "MenuSpecialRanking.RankingRecollection" } },
		{ "menu/menu_special_ranking/list_recollection_opening", new[] { "MenuSpecialRanking.RankingRecollectionParts" } },
		{ "menu/menu_special_ranking/list_recollection_story", new[] { "MenuSpecialRanking.RankingRecollectionParts", "m_sprites#5" } },
		{ "menu/menu_option/menu_login_bonus", new[] { "MenuLoginBonusConfrimation" } },
		{ "menu_exchange_items", new[] { "MenuExchangeItems", "_gridView=_widget" } },
		{ "MenuExchangeItems._prefabSort", new[] { "PopupSortExchange", "_exchangeList#6" } },
		{ "menu/menu_presentbox/present_list", new[] { "ButtonObject" } },
		{ "menu/menu_option/menu_option_list", new[] { "ButtonObject" } },
		{ "menu/menu_option/option_itemlist_list", new[] { "ButtonObject" } },
		{ "menu/menu_option/option_campaign_list", new string[0] },
		{ "menu/menu_option/option_campaign_notice", new string[0] },
		{ "menu/menu_option/option_transfer_popup", new string[0] },
		{ "menu/menu_common/ecomode_popup", new string[0] },
		{ "menu_mission", new[] { "MenuMission" } },
		{ "menu/menu_special/menu_special_top", new[] { "MenuSpecialTop", "m_transform=." } },
		{ "menu/menu_special/substory/substory_root", new[] { "MenuSubstory" } },
		{ "menu/menu_special/substory/substory_level_root", new[] { "MenuLevelParts" } },
		{ "ranking_base", new[] { "PointRankingDetail", "_prefabRankingDetailItem=@ranking_detail_list_item", "_prefabPopUserInfo=@popup_user_info" } },
		{ "reward_base", new[] { "PointRankingReward", "-_enableRanking", "-_enableReward", "_prefabRankingRewardItem=@ranking_reward_item", "_prefabPointRewardItem=@point_reward_item" } },
		{ "ranking_reward_item", new[] { "RankingRewardItem" } },
		{ "point_reward_item", new[] { "PointRewardItem", "-_maskComplete", "-_iconClear" } },
		{ "ranking_detail_list_item", new[] { "MenuSpecialRanking.RankingDetailListItem", "ButtonObject" } },
		{ "special_list_challenge", new[] { "SpecialListChallenge" } },
		{ "menu/menu_special/special_challenge_root", new[] { "MenuChallengeRoot", "m_listItemPrefab=@special_list_challenge" } },
		// MenuPopup's popups
		{ "normal_check_popup", new string[0] },
		{ "popup_diver_sort", new[] { "MenuDiverSort", "_elementButtons*6=_elementList", "_rarityButtons*7=_rarityList", "_categoryButtons*6=_categoryList", "_sortButtons*11", "_sortButtonList#11" } },
		{ "diver_profile_window", new[] { "DiverProfileWindow" } },
		{ "menu/menu_login_bonus/login_greadup", new string[0] },
		{ "menu/menu_login_bonus/login_season_change", new[] { "LoginSeasonChangePopup" } },
		{ "mission_detail", new[] { "PopupMissionDetail" } },
		{ "menu/menu_common/common_popup_1btn", new[] { "PopupParts" } },
		{ "menu/menu_common/common_popup_2btn", new[] { "PopupParts" } },
		{ "menu/menu_common/common_popup_3btn", new[] { "PopupParts" } },
		{ "player_info_root", new string[0] },
		{ "popup_user_info", new[] { "PopUserInfo" } },
		{ "friend_sort_popup", new[] { "MenuFriendSort", "ButtonsObject", "buttons#12" } },
		{ "menu/menu_common/common_popup_1btn_small", new[] { "PopupParts" } },
		{ "menu/menu_common/common_popup_2btn_small", new[] { "PopupParts" } },
		{ "menu/menu_common/common_popup_1btn_variable", new[] { "PopupParts" } },
		{ "menu/menu_common/puzzle_score_detail_popup", new[] { "PuzzleScoreDetailPopup" } },
		{ "menu/menu_common/get_over_dive_skill_popup", new[] { "GetOverDiveSkillPopup" } },
		{ "menu/menu_common/webview", new[] { "WebViewController" } },
		// ResultRoot's panels
		{ "result/result_bg", new string[0] },
		{ "result/result_title", new string[0] },
		{ "result/result_report", new[] { "GameResult.ResultReport" } },
		{ "result/result_diver_lv", new[] { "GameResult.ResultDiverLv" } },
		{ "result/result_friend_demand", new[] { "GameResult.ResultFriendDemand" } },
		{ "result/result_megami", new[] { "GameResult.ResultMegami" } },
		{ "result/result_gift", new[] { "GameResult.ResultGift" } },
		{ "result/result_get_diver_root", new[] { "GameResult.ResultGetDiver" } },
		{ "result/result_complete", new[] { "GameResult.ResultComplete" } },
		{ "result/result_score_ranking", new[] { "GameResult.ResultScore" } },
		{ "result_ranking_reward", new[] { "ResultRankingReward", "GameResult.ResultScore" } },
		{ "result/result_score", new[] { "result_score_detail", "GameResult.ResultScore" } },
		{ "result/result_luck_gift", new[] { "GameResult.ResultLuckGift" } },
		// parts that their owners fill
		{ "menu/menu_event/user_name", new[] { "UserName", "EventObject" } },
		{ "menu/menu_map/map_area_01", new[] { "RailMap.MapRoot" } },
		{ "menu/menu_map/map_area_02", new[] { "RailMap.MapRoot" } },
		{ "map_root/map_root_end", new[] { "RailMap.RailMapEnd" } },
		{ "menu/menu_diver/diver_info", new[] { "MenuDiverInfo", "ButtonObject" } },
		{ "menu/menu_friend/friend_list_item", new[] { "MenuCooperatorList" } },
		{ "menu/menu_common/faceicon_for_list_simple", new[] { "FaceIconSimpleObject" } },
		{ "ElementObject", new[] { "ElementObject" } },
		{ "SimpleItemForMenu", new[] { "SimpleItemForMenu" } },
		// the battle's cut-ins and effects: the skill cut-in's lists hold one entry per gem colour
		{ "INGame/prd_skill_cutin", new[] { "prd_Skill_CutIn", "prd_Skill_Cutin.DiverAllRoot", "starParticleList#5", "lineParticleList#5",
			"backgroundMatColorList#5", "lineColorList#5", "lineAddColorList#5", "skillnameMatColorList#5" } },
		{ "INGame/ptcl_a", new[] { "PtclMoveTarget" } },
		{ "INGame/ptcl_btod", new[] { "PtclMoveTarget" } },
		{ "INGame/ptcl_btod_w", new[] { "PtclMoveTarget" } },
		{ "INGame/ptcl_dtoe", new[] { "PtclMoveTarget" } },
		{ "INGame/ptcl_etol", new[] { "PtclMoveTarget" } },
		{ "INGame/ptcl_etol_block", new[] { "PtclMoveTarget" } },
		{ "INGame/popup_window_trap_root", new[] { "BlockPanelObject" } },
		{ "popup/PopupInGameOverDiveSKill", new[] { "PopupInGameOverDiveSkill" } },
		{ "GameClear", new[] { "ButtonObject" } },
		{ "PuzzleScoreRoot.addValuePrefab", new[] { "PuzzleScoreAddValue", "valueAnimator=.", "start>OnAnimationEnd@1" } },
	};

	static readonly System.Reflection.Assembly Game = typeof(ButtonObject).Assembly;

	/// <summary>Engine.PrefabLoader: puts the prefab's root scripts (Prefabs) on its blank stand-in.</summary>
	public static bool Dress(string path, GameObject prefab)
	{
		string[] scripts;
		if (!Prefabs.TryGetValue(path, out scripts))
		{
			return false;
		}
		foreach (string typeName in scripts.Where(n => !n.Contains('=') && !n.Contains('#') && !n.Contains('*') && !n.Contains(':') && !n.Contains('>') && !n.StartsWith("-")))
		{
			Type t = Game.GetType(typeName);
			if (t == null)
			{
				Console.WriteLine("[prefab] script not in the build: " + typeName);
				continue;
			}
			prefab.AddComponent(t);
		}
		foreach (string entry in scripts.Where(n => n.Contains('#')))
		{
			Size(prefab, entry, name => prefab.transform.Find(name).gameObject);
		}
		foreach (string[] alias in scripts.Where(n => n.Contains('=') && !n.Contains('#') && !n.Contains('*')).Select(n => n.Split('=')))
		{
			MonoBehaviour ownerA, ownerB;
			System.Reflection.FieldInfo a = SerializedField(prefab, alias[0], out ownerA);
			object value = alias[1] == "." ? prefab : alias[1] == "-" ? Engine.CreatePlaceholder(alias[0], prefab.transform)
				: alias[1].StartsWith("@") ? Resources.Load(alias[1].Substring(1)) : SerializedField(prefab, alias[1], out ownerB).GetValue(ownerB);
			GameObject target = value as GameObject ?? ((Component)value).gameObject;
			UnityEngine.Object old = (UnityEngine.Object)a.GetValue(ownerA);
			a.SetValue(ownerA, a.FieldType == typeof(GameObject) ? (object)target : target.GetComponent(a.FieldType));
			if (old != null)
			{
				UnityEngine.Object.DestroyImmediate(old is Component c ? c.gameObject : old);
			}
		}
		foreach (string[] rule in scripts.Where(n => n.Contains('*')).Select(n => n.Split('*', '=')))
		{
			MonoBehaviour owner;
			System.Reflection.FieldInfo f = SerializedField(prefab, rule[0], out owner);
			ButtonsObject group = Engine.CreatePlaceholder(rule[0], prefab.transform).AddComponent<ButtonsObject>();
			GameObject[] made = new GameObject[int.Parse(rule[1])];
			for (int i = 0; i < made.Length; i++)
			{
				made[i] = Engine.CreatePlaceholder(i.ToString(), group.transform);
			}
			f.SetValue(owner, group);
			typeof(ButtonsObject).GetField("buttons", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(group, new GameObject[1].Concat(made).ToArray());
			if (rule.Length > 2)
			{
				Size(prefab, rule[2] + "#" + made.Length + "=" + rule[0] + "/{0}", name => prefab.transform.Find(name).gameObject);
			}
		}
		foreach (string[] set in scripts.Where(n => n.Contains(':')).Select(n => n.Split(':')))
		{
			MonoBehaviour owner;
			System.Reflection.FieldInfo f = SerializedField(prefab, set[0], out owner);
			f.SetValue(owner, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, set[1]) : Convert.ChangeType(set[1], f.FieldType));
		}
		foreach (string[] clip in scripts.Where(n => n.Contains('>')).Select(n => n.Split('>', '@')))
		{
			prefab.GetComponent<Animator>().EndEvents[clip[0]] = new KeyValuePair<string, float>(clip[1], float.Parse(clip[2], System.Globalization.CultureInfo.InvariantCulture));
		}
		foreach (string hidden in scripts.Where(n => n.StartsWith("-")))
		{
			MonoBehaviour owner;
			object value = SerializedField(prefab, hidden.Substring(1), out owner).GetValue(owner);
			(value as GameObject ?? ((Component)value).gameObject).SetActive(false);
		}
		return true;
	}

	/// <summary>
	/// "field#N" or "field#N=PATH": the serialized array or list field of the object's scripts holds
	/// the content's N objects, named after the field with their index or at PATH (a format of it).
	/// </summary>
	static void Size(GameObject go, string entry, Func<string, GameObject> at)
	{
		string[] parts = entry.Split('='), field = parts[0].Split('#');
		MonoBehaviour owner;
		System.Reflection.FieldInfo f = SerializedField(go, field[0], out owner);
		Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
		int n = int.Parse(field[1]);
		System.Collections.IList list = f.FieldType.IsArray ? Array.CreateInstance(e, n) : (System.Collections.IList)Activator.CreateInstance(f.FieldType);
		for (int i = 0; i < n; i++)
		{
			object v = !typeof(UnityEngine.Object).IsAssignableFrom(e) ? Activator.CreateInstance(e) : null;
			if (v == null)
			{
				GameObject item = at(parts.Length > 1 ? string.Format(parts[1], i) : field[0].Split('.').Last() + i);
				v = e == typeof(GameObject) ? (object)item : item.GetComponent(e);
			}
			if (f.FieldType.IsArray)
			{
				list[i] = v;
			}
			else
			{
				list.Add(v);
			}
		}
		f.SetValue(owner, list);
	}

	/// <summary>A serialized field of the root scripts; "a.b": the field b of the script that a names.</summary>
	static System.Reflection.FieldInfo SerializedField(GameObject prefab, string name, out MonoBehaviour owner)
	{
		string[] path = name.Split('.');
		foreach (MonoBehaviour m in prefab.GetComponents<MonoBehaviour>())
		{
			System.Reflection.FieldInfo f = m.GetType().GetField(path[0], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			if (f != null)
			{
				owner = m;
				for (int i = 1; i < path.Length; i++)
				{
					// a reference still empty while the prefab is dressed: the blank one it links to later
					if (f.GetValue(owner) == null)
					{
						f.SetValue(owner, Engine.CreatePlaceholder(path[i - 1], prefab.transform).AddComponent(f.FieldType));
					}
					owner = (MonoBehaviour)f.GetValue(owner);
					f = owner.GetType().GetField(path[i], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				}
				return f;
			}
		}
		throw new ArgumentException("no serialized field " + name + " on " + prefab.name);
	}

	/// <summary>The repository folder (the one holding Assembly-CSharp.csproj).</summary>
	public static string Repo
	{
		get
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj")))
				{
					return d.FullName;
				}
			}
			return Directory.GetCurrentDirectory();
		}
	}

	/// <summary>
	/// Builds the scene's root objects inactive, then wakes them in the table's order. The scripts
	/// named in without are left out (a test that drives a part itself).
	/// </summary>
	public static void Build(string scene, params string[] without)
	{
		Console.WriteLine("[scene] " + scene);
		string[][] roots;
		if (!Roots.TryGetValue(scene, out roots))
		{
			Console.WriteLine("[scene] no root scripts known for " + scene);
			return;
		}
		Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();
		List<Component> added = new List<Component>();
		foreach (string[] root in roots)
		{
			GameObject go = SceneObject(built, root[0]);
			foreach (string typeName in root.Skip(1).Except(without).Where(n => !n.Contains('#')))
			{
				Type t = Game.GetType(typeName);
				if (t == null)
				{
					Console.WriteLine("[scene] script not in the build: " + typeName);
					continue;
				}
				added.Add(go.AddComponent(t));
			}
		}
		foreach (string[] root in roots)
		{
			foreach (string entry in root.Skip(1).Where(n => n.Contains('#')))
			{
				Size(SceneObject(built, root[0]), entry, path => SceneObject(built, path));
			}
		}
		LinkSceneReferences(added);
		foreach (GameObject go in built.Values)
		{
			go.SetActive(true);
		}
	}

	/// <summary>The scene's object at path ("Object/Child"), its root made inactive the first time.</summary>
	static GameObject SceneObject(Dictionary<string, GameObject> built, string path)
	{
		string[] names = path.Split('/');
		GameObject go;
		if (!built.TryGetValue(names[0], out go))
		{
			go = Engine.CreateSceneObject(names[0]);
			go.SetActive(false);
			built[names[0]] = go;
		}
		return names.Length > 1 ? go.transform.Find(string.Join("/", names.Skip(1))).gameObject : go;
	}

	/// <summary>
	/// A scene links its own objects: a serialized reference to one of the game's components that is
	/// still empty is set to the scene's component of that type; the empty entries of a serialized
	/// array of them, to the scene's components of that type in the table's order.
	/// </summary>
	static void LinkSceneReferences(List<Component> added)
	{
		foreach (Component c in added)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
					{
						continue;
					}
					Type e = f.FieldType.GetElementType();
					if (f.FieldType.IsArray && e.Assembly == Game && typeof(Component).IsAssignableFrom(e) && f.GetValue(c) != null)
					{
						Array array = (Array)f.GetValue(c);
						Component[] found = added.Where(a => e.IsInstanceOfType(a)).ToArray();
						for (int i = 0; i < array.Length && i < found.Length; i++)
						{
							if (array.GetValue(i) == null)
							{
								array.SetValue(found[i], i);
							}
						}
						continue;
					}
					if (f.FieldType.Assembly != Game || !typeof(Component).IsAssignableFrom(f.FieldType) || f.GetValue(c) != null)
					{
						continue;
					}
					Component target = added.FirstOrDefault(a => f.FieldType.IsInstanceOfType(a));
					if (target != null)
					{
						f.SetValue(c, target);
					}
				}
			}
		}
	}

	/// <summary>
	/// A tap on the active object of that name: NGUI's OnClick. A button of content that isn't
	/// written has no UIButton; its asset binds the UIButton's onClick to the ButtonObject's
	/// onButton, so the tap makes that call. A name that no object has may be the text a button
	/// shows: the tap goes to the nearest button above the active label of that text. "PATH#N/SUB":
	/// see Find. False when there is no such object.
	/// </summary>
	public static bool Tap(string name)
	{
		GameObject go = Find(name) ?? ButtonShowing(name);
		if (go == null)
		{
			return false;
		}
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		if (go.GetComponents<UIButton>().Length == 0)
		{
			foreach (ButtonObject b in go.GetComponents<ButtonObject>())
			{
				new EventDelegate(b, "onButton").Execute();
			}
			// a button of a ButtonsObject's group: its asset's UIButton calls the group's onButton
			System.Reflection.FieldInfo group = typeof(ButtonsObject).GetField("buttons", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			foreach (ButtonsObject g in UnityEngine.Object.FindObjectsOfType<ButtonsObject>().Where(g => Array.IndexOf((GameObject[])group.GetValue(g) ?? new GameObject[0], go) >= 0))
			{
				go.AddComponent<UIButton>().onClick.Add(new EventDelegate(g, "onButton"));
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
		return true;
	}

	/// <summary>The nearest button above an active label that shows text.</summary>
	static GameObject ButtonShowing(string text)
	{
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.text == text))
		{
			for (Transform t = label.transform; t != null; t = t.parent)
			{
				if (t.GetComponents<ButtonObject>().Length + t.GetComponents<UIButton>().Length > 0)
				{
					return t.gameObject;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The active object of that name or path; "PATH#N/SUB" starts at the Nth (from 1) active object
	/// that PATH names ("*" in it stands for any name), in the order they were made (the rows of a
	/// list, which share their prefab's name), then goes down SUB.
	/// </summary>
	static GameObject Find(string name)
	{
		System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(name, @"^(.+?)#(\d+)(?:/(.+))?$");
		if (!m.Success)
		{
			return GameObject.Find(name);
		}
		string[] path = m.Groups[1].Value.Split('/');
		Transform found = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t =>
		{
			Transform p = t;
			for (int i = path.Length - 1; i >= 0; i--, p = p.parent)
			{
				if (p == null || p.name != path[i] && path[i] != "*")
				{
					return false;
				}
			}
			return true;
		}).ElementAtOrDefault(int.Parse(m.Groups[2].Value) - 1);
		foreach (string part in m.Groups[3].Success && found != null ? m.Groups[3].Value.Split('/') : new string[0])
		{
			found = found.Cast<Transform>().FirstOrDefault(c => c.name == part);
			if (found == null)
			{
				break;
			}
		}
		return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
	}

	/// <summary>
	/// A tap on a button of scene content that isn't written, whose UIButton's onClick calls a
	/// public method of one of the scene's scripts ("FooterRoot.OnClickTabQuest"): NGUI's
	/// EventDelegate makes that call on the active script. With on, the button is that object (a
	/// row of a list): the call goes to its own script of that type, else to the scene's with the
	/// row's component as the delegate's parameter. False when there is no such script or object.
	/// </summary>
	public static bool Call(string scriptDotMethod, string on = null)
	{
		int dot = scriptDotMethod.LastIndexOf('.');
		Type t = dot > 0 ? Game.GetType(scriptDotMethod.Substring(0, dot)) : null;
		GameObject row = on == null ? null : Find(on);
		MonoBehaviour own = row == null || t == null ? null : row.GetComponents<MonoBehaviour>().FirstOrDefault(t.IsInstanceOfType);
		MonoBehaviour target = own ?? (t == null || on != null && row == null ? null : UnityEngine.Object.FindObjectOfType(t) as MonoBehaviour);
		if (target == null)
		{
			return false;
		}
		string name = scriptDotMethod.Substring(dot + 1);
		if (row == null || own != null)
		{
			return new EventDelegate(target, name).Execute();
		}
		System.Reflection.MethodInfo m = t.GetMethods().FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 1);
		Component arg = m == null ? null : row.GetComponents<Component>().FirstOrDefault(m.GetParameters()[0].ParameterType.IsInstanceOfType);
		if (arg == null)
		{
			return false;
		}
		try
		{
			m.Invoke(target, new object[] { arg });
		}
		catch (System.Reflection.TargetInvocationException e)
		{
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	/// <summary>
	/// A link of the game's URL scheme (from the page in the web view, or from outside): the device
	/// keeps its query for the app and brings the app back to the front.
	/// </summary>
	public static void Link(string query)
	{
		PlayerPrefs.SetString(UrlSchemeManager.PrefsKeyScheme, query);
		Engine.ApplicationPause(true);
		Engine.ApplicationPause(false);
	}

	/// <summary>Prints the scene and its active objects with their scripts and label texts.</summary>
	public static void Print()
	{
		Console.WriteLine("[scene] " + Application.loadedLevelName);
		foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root.gameObject).Distinct())
		{
			Print(root.transform, 1);
		}
	}

	static void Print(Transform t, int depth)
	{
		if (!t.gameObject.activeSelf)
		{
			return;
		}
		UILabel label = t.GetComponents<UILabel>().FirstOrDefault();
		string scripts = string.Join(",", t.GetComponents<MonoBehaviour>().Select(m => m.GetType().Name));
		Console.WriteLine(new string(' ', depth * 2) + t.name + (scripts.Length > 0 ? " [" + scripts + "]" : "") + (label != null ? " \"" + label.text + "\"" : ""));
		foreach (Transform c in t)
		{
			Print(c, depth + 1);
		}
	}
}
