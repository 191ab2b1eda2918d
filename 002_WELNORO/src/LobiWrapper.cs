/*
 * Wraps a gameplay video recording and posting bridge for the game's menus and results screen.
 * Recording moves through a small state machine: ConfirmationRecord asks the player, the popup
 * buttons set permit or off, RecordStart begins capture and RecordStop ends it. PostMovie then
 * builds a title, description, score, category key and a JSON tag string from global stage state
 * and hands them to the bridge. The remaining helpers decide button visibility, pulse a button's
 * alpha, and darken diver images flagged as IP content while recording is permitted.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using CodeStage.AntiCheat.ObscuredTypes;

using Beltelio.Lobi.SDK;

using LobiRecBridge = Beltelio.Lobi.SDK.LobiRecBridge;

public class LobiWrapper
{
	/// <summary>
	/// Alias strings prefix the per-stage category key passed to the bridge, such as "normal_0007".
	/// </summary>
	private enum MovieType {
		[Alias("normal_")]
		NORMAL,
		[Alias("event_")]
		EVENT,
		[Alias("ranking_")]
		RANKING,
	}
	private enum JsonKind {
		[Alias("clear")]
		lobi_post_tag_clear,
		[Alias("masters")]
		lobi_post_tag_masters,
	}

	/// <summary>
	/// OFF, then CONFRIMATION while the popup is open, then RECORD_PERMIT or back to OFF, then
	/// RECORDING after RecordStart.
	/// </summary>
	private enum RecordStatus {
		OFF,
		CONFRIMATION,
		RECORD_PERMIT,
		RECORDING,
	}

	private const bool				CAN_USE_LOBI = true;

	private const int				MOVIE_NORMAL = 0;
	private const int				MOVIE_EVENT = 1;
	private static readonly string[]	MOVIE_TYPES = { "normal_", "event_" };
	private const string			DIGITS = "D4";
	/// <summary>
	/// BASE_POINT is 10,000 and CHECK_POINT is 5,000,000; the score tiers in PostMovie are
	/// multiples of CHECK_POINT, capped at level 18 (90,000,000).
	/// </summary>
	private const int				BASE_POINT = 1000 * 10;
	private const int				CHECK_POINT = BASE_POINT * 500;
	private const int				MAX_POINT_LEVEL = 18;

	private Shader m_packShader;
	private Shader m_defaultShader;

	private RecordStatus m_recordStats = RecordStatus.OFF;

	public bool canRecored {
		get { return m_recordStats == RecordStatus.RECORD_PERMIT; }
	}

	public bool isRecording {
		get { return m_recordStats == RecordStatus.RECORDING; }
	}


	private Dictionary<RecordType, string> m_records = new Dictionary<RecordType, string>();

	/// <summary>
	/// Dark grey tint applied, with the packed shader, to filtered diver images.
	/// </summary>
	private Color m_color = new Color(36/255f, 36/255f, 36/255f);
	private Color m_defaultColor = new Color(1,1,1);

	/// <summary>
	/// Shaders are loaded once here so SetIPFiltering can swap them without reloading.
	/// </summary>
	public LobiWrapper()
	{
		m_packShader = Resources.Load("Shaders/Unlit - Transparent Colored (Packed)") as Shader;
		m_defaultShader = Resources.Load("Shaders/Unlit - Transparent Colored") as Shader;

		// Clears the saved permit flag on devices where recording cannot be used.
		if (!CanUseRecord()) {
			SaveData.Data.isLobiRecordPermit = false;
			return;
		}
	}

	/// <summary>
	/// Must be called every frame while the confirmation is shown; it drives the popup and returns
	/// true while a choice is pending or the popup is still open.
	/// </summary>
	public bool IsRecoredCheckExit()
	{
		m_menuPopup.Update();

		if (m_recordStats == RecordStatus.CONFRIMATION) return true;

		return m_menuPopup.IsActive();
	}


	private MenuPopup m_menuPopup = new MenuPopup();

	/// <summary>
	/// Expects parentObject to gain a "common_popup_2btn(Clone)" child from CreatePopup; the button
	/// callbacks are the only way out of the CONFRIMATION state besides RecordStart or RecordStop.
	/// </summary>
	public void ConfirmationRecord(GameObject parentObject)
	{
		m_recordStats = RecordStatus.CONFRIMATION;

		m_menuPopup.CreatePopup(parentObject, 5);

		var messageData = MessageData.Instance;

		var popupObj = parentObject.transform.Find("common_popup_2btn(Clone)").gameObject;
		SoundManager.Instance.PlaySE_ButtonSysOK();

		MenuUtil.LabelText(popupObj, "pos/title_txt", messageData.Get("menu","lobi_record_title"));
		MenuUtil.LabelText(popupObj, "pos/txt", messageData.Get("menu","lobi_record_confrimation"));
		MenuUtil.LabelText(popupObj, "pos/btn_yes/ok_txt", messageData.Get("menu", "lobi_record_yes"));
		MenuUtil.LabelText(popupObj, "pos/btn_no/no_txt", messageData.Get("menu", "lobi_record_no"));

		var buttonObject = popupObj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		buttonObject.callBack = delegate(int dummy1, int dummy2)
		{
			SoundManager.Instance.PlaySE_ButtonSysOK();
			m_recordStats = RecordStatus.RECORD_PERMIT;
			m_menuPopup.ClosePopup();
		};

		buttonObject = popupObj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		buttonObject.callBack = delegate(int dummy1, int dummy2)
		{
			SoundManager.Instance.PlaySE_ButtonSysOK();
			m_recordStats = RecordStatus.OFF;
			m_menuPopup.ClosePopup();
		};
	}

	/// <summary>
	/// If capture is unsupported or already running, the state falls back to OFF instead of
	/// RECORDING.
	/// </summary>
	public void RecordStart()
	{
		if (!LobiRecBridge.IsSupported() || LobiRecBridge.IsCapturing()) {
			m_recordStats = RecordStatus.OFF;
			return;
		}
		LobiRecBridge.SetGameSoundVolume(0.2f);
		LobiRecBridge.SetPreventSpoiler(false);
		LobiRecBridge.SetCapturePerFrame(2);
		LobiRecBridge.StartCapturing();

		m_recordStats = RecordStatus.RECORDING;
	}

	/// <summary>
	/// The state is reset before the capture check so it ends at OFF even when nothing was
	/// capturing.
	/// </summary>
	public void RecordStop()
	{
		m_recordStats = RecordStatus.OFF;

		if (!LobiRecBridge.IsSupported() || !LobiRecBridge.IsCapturing()) return;

		LobiRecBridge.StopCapturing();
	}

	public enum PostType
	{
		WIN,
		LOSE,
		EN_ROUTE,
	}

	/// <summary>
	/// Returns early when the bridge is unsupported.
	/// </summary>
	public void PostMovie(PostType type)
	{
		if (!LobiRecBridge.IsSupported()) return;

		var global = GlobalParamObject.Instance;
		var messageData = MessageData.Instance;
		var scoreManager = GameFieldPuzzleScoreManager.Instance;
		ObscuredLong playScoreInfoScore = GameSystem.Instance.playScore.ScoreInfo.score;

		// The newer score path sums both puzzle score and bonus dictionaries, replacing the play
		// score.
		if (scoreManager != null && scoreManager.UseNewScore()) {
            playScoreInfoScore = scoreManager.GetPuzzleScore.Select(d => d.Value).Sum() + scoreManager.GetPuzzleScoreBonus.Select(d => d.Value).Sum();
		}

		// With scoring switched off the posted score is zero, which also suppresses the score
		// message and high_score tag.
		if (scoreManager != null && !scoreManager.IsScoreOn()) {
			playScoreInfoScore = 0L;
		}
		var targetText = string.Empty;
		switch (type) {
		case PostType.WIN:
			// Rounds down to a multiple of CHECK_POINT, capped at 18 tiers, then reports it in
			// BASE_POINT units. Example: 12,345,678 becomes 10,000,000 and 1000 points;
			// 100,000,000 is capped to 90,000,000 and 9000 points.
			if (CHECK_POINT <= playScoreInfoScore) {
				long checkScore = Math.Min(((long)playScoreInfoScore / CHECK_POINT) * CHECK_POINT, CHECK_POINT * MAX_POINT_LEVEL);
				long playerPt = checkScore / BASE_POINT;
				targetText = string.Format(messageData.Get("menu","lobi_post_msg_score_pt"), playerPt);
			} else if (!global.GameContinueEnable) {
				targetText = messageData.Get("menu","lobi_post_msg_no_continue");
			} else {
				targetText = messageData.Get("menu","lobi_post_msg_clear");
			}
			break;
		// LOSE zeroes the score after choosing the message; EN_ROUTE leaves the message empty and
		// keeps the score.
		case PostType.LOSE:
			targetText = messageData.Get("menu","lobi_post_msg_lose");
			playScoreInfoScore = 0L;
			break;
		}

		MapData.StageInfo info = global.stageInfo.info;
		var jsonTags = new Dictionary<string, string>();
		// The tag keys added below are all distinct, so Dictionary.Add does not collide.
		if (type == PostType.WIN) {
			jsonTags.Add((JsonKind.lobi_post_tag_clear).GetAlias(), messageData.Get("menu", JsonKind.lobi_post_tag_clear.ToString()));
		}
		if (!global.GameContinueEnable) {
			jsonTags.Add("no_continue", messageData.Get("menu", "lobi_post_tag_no_continue"));
		}
		switch ((StageType)global.SpecialStageType) {
		case StageType.Normal:
			jsonTags.Add("stage_01", "STAGE" + info.id);
			jsonTags.Add("stage_02", info.chapter_title + " " + info.stage_name);
			break;
		case StageType.Ranking:
			jsonTags.Add("stage_ranking", info.stage_name);
			jsonTags.Add((JsonKind.lobi_post_tag_masters).GetAlias(), messageData.Get("menu", JsonKind.lobi_post_tag_masters.ToString()));
			break;
		default:
			jsonTags.Add("stage_sp", info.stage_name);
			break;
		}
		// Tags the stage when its id equals the last stage of any saved area.
		if (SaveData.Data.areaList.Any(area => area.Stage[area.Stage.Count - 1].StageNo == info.id)) {
			jsonTags.Add("witch", messageData.Get("menu", "lobi_post_tag_witch"));
		}
		// Checked after the LOSE branch zeroed the score, so a loss never gets this tag.
		if (CHECK_POINT <= playScoreInfoScore) {
			jsonTags.Add("high_score", messageData.Get("menu", "lobi_post_tag_high_score"));
		}

		string jsonTagsStr = MakeJsonTags(jsonTags);

		// Normal stages key by stage id padded to four digits; ranking and other special stages
		// key by EventStageID.
		switch ((StageType)global.SpecialStageType) {
		case StageType.Normal:
			{
				string stageTitle = "STAGE" + info.id + targetText;
				LobiRecBridge.PresentLobiPost(
					stageTitle,
					MakeDescription(info.chapter_title, stageTitle),
					(long)playScoreInfoScore,
					MovieType.NORMAL.GetAlias() + info.id.ToString(DIGITS),
					jsonTagsStr
				);
			}
			break;
		case StageType.Ranking:
			{
				string stageTitle = info.stage_name + targetText;
				LobiRecBridge.PresentLobiPost(
					stageTitle,
					MakeDescription(messageData.Get("menu",JsonKind.lobi_post_tag_masters.ToString()) + " " + info.chapter_title, stageTitle),
					(long)playScoreInfoScore,
					MovieType.RANKING.GetAlias() + global.EventStageID.ToString(),
					jsonTagsStr
				);
			}
			break;
		default:
			{
				string stageTitle = info.stage_name + targetText;
				LobiRecBridge.PresentLobiPost(
					stageTitle,
					MakeDescription(info.chapter_title, stageTitle),
					(long)playScoreInfoScore,
					MovieType.EVENT.GetAlias() + global.EventStageID.ToString(),
					jsonTagsStr
				);
			}
			break;
		}
	}

	/// <summary>
	/// Builds a flat JSON object from the pairs, e.g. {"clear":"x","stage_01":"STAGE7"}; an empty
	/// dictionary yields an empty string instead of "{}".
	/// </summary>
	private string MakeJsonTags(Dictionary<string, string> jsonTags)
	{
		string jsonTagsStr = string.Empty;

		if (0 < jsonTags.Count) {
			foreach (var jsonTag in jsonTags) {
				jsonTagsStr += "\"" + jsonTag.Key + "\":\"" + jsonTag.Value + "\",";
			}
			jsonTagsStr = "{" + jsonTagsStr.TrimEnd(',') + "}";
		}

		return jsonTagsStr;
	}

	/// <summary>
	/// Produces a description like "【chapter】 title".
	/// </summary>
	private string MakeDescription(string chapter, string title)
	{
		return "【" + chapter + "】 " + title;
	}

	/// <summary>
	/// With isTargetAllMovies the bridge opens its general view; otherwise it filters to
	/// clear-tagged videos for the current stage, using the same category keys as PostMovie.
	/// </summary>
	public void SeeThePlayVideos(bool isTargetAllMovies)
	{
		if (!CanMoviePlayed()) {
			return;
		}

		if (isTargetAllMovies) {
			LobiRecBridge.PresentLobiPlay();
			return;
		}

		var jsonTags = new Dictionary<string, string> {
			{ JsonKind.lobi_post_tag_clear.GetAlias(), MessageData.Instance.Get("menu", JsonKind.lobi_post_tag_clear.ToString()) } };

		string jsonTagsStr = MakeJsonTags(jsonTags);

		var global = GlobalParamObject.Instance;
		string stageName = null;
		switch ((StageType)global.SpecialStageType) {
		case StageType.Normal: stageName = MovieType.NORMAL.GetAlias() + global.stageInfo.info.id.ToString(DIGITS); break;
		case StageType.Ranking: stageName = MovieType.RANKING.GetAlias() + global.EventStageID.ToString(); break;
		default: stageName = MovieType.EVENT.GetAlias() + global.EventStageID.ToString(); break;
		}

		LobiRecBridge.PresentLobiPlay(string.Empty, stageName, false, jsonTagsStr);
	}

	public bool CanUseRecord()
	{
		bool result = LobiRecBridge.IsSupported();
		return result && CAN_USE_LOBI;
	}

	public bool CanMoviePlayed()
	{
		return CAN_USE_LOBI;
	}

	/// <summary>
	/// The record button needs bridge support, the saved record option, a finished tutorial, and a
	/// stage without the event IP flag.
	/// </summary>
	public bool IsRecordButtonDraw()
	{
		if (!CanUseRecord() || !SaveData.Data.canLobiRecord) return false;
		if (!SaveData.Data.bTutorialEnd || GlobalParamObject.Instance.EventStageIPFlag) return false;

		return true;
	}

	public bool IsSeeThePlayButtonDraw()
	{
		if (!CanMoviePlayed()) return false;
		if (!SaveData.Data.bTutorialEnd || GlobalParamObject.Instance.EventStageIPFlag) return false;

		return true;
	}

	public enum RecordType
	{
		GO,
		OFF,
		WAIT,
		TEXT,
	}

	/// <summary>
	/// Maps a record button state to its resource name; any other value gives an empty string.
	/// </summary>
	public string GetRecordFileName(RecordType type)
	{
		switch(type) {
		case RecordType.GO: return "rec_go";
		case RecordType.OFF: return "rec_off";
		case RecordType.WAIT: return "rec_wait";
		case RecordType.TEXT: return "rec_txt";
		}

		return string.Empty;
	}

	/// <summary>
	/// Loops alpha 0 to 1 and back to 0 once per second; an existing tween is re-enabled and
	/// restarted instead of being added again.
	/// </summary>
	public void CreateTurmButtonAnimation(GameObject lobiObj)
	{
		var tween = lobiObj.GetComponent<TweenAlpha>();

		if( tween == null ) {
			tween	  = lobiObj.AddComponent<TweenAlpha>();
			tween.duration = 1.0f;
			tween.from = 0;
			tween.to   = 1;
			tween.style = UITweener.Style.Loop;

			Keyframe[] keys = new Keyframe[] {
				new Keyframe(0f, 0f),
				new Keyframe(0.5f, 1f),
				new Keyframe(1f, 0f)
			};

			tween.animationCurve = new AnimationCurve(keys);
		} else {
			tween.enabled = true;
			tween.ResetToBeginning();
		}
	}
	/// <summary>
	/// Resets before disabling so the object is left at the tween's starting alpha.
	/// </summary>
	public void DestroyTurmButtonAnimation(GameObject lobiObj)
	{
		var tween = lobiObj.GetComponent<TweenAlpha>();

		if( tween == null ) return;

		tween.ResetToBeginning();
		tween.enabled = false;
	}

	/// <summary>
	/// Both a UITexture and a UIWidget are expected on the image; the panel refresh makes the
	/// shader and colour change show.
	/// </summary>
	public void SetIPFiltering(Transform image, int diverID, bool isFiltering = true)
	{
		var texture = image.GetComponent<UITexture>();
		var widget = image.GetComponent<UIWidget>();

		if (isFiltering && !IsNotIPDiver(diverID)) {
			texture.shader = m_packShader;
			widget.color = m_color;
		} else {
			widget.color = m_defaultColor;
			texture.shader = m_defaultShader;
		}

		if (texture.panel) texture.panel.Refresh();
	}

	/// <summary>
	/// Returns false, meaning the diver must be filtered, only when recording is usable, permitted
	/// or running, and the diver's ip_flag is 1; an unknown diver id counts as not IP.
	/// </summary>
	public bool IsNotIPDiver(int diverId)
	{
		if (!CanUseRecord()) return true;
		if (!SaveData.Data.bTutorialEnd || GlobalParamObject.Instance.EventStageIPFlag) return true;
		if (!SaveData.Data.canLobiRecord) return true;

		if (SaveData.Data.isLobiRecordPermit || m_recordStats == RecordStatus.RECORD_PERMIT || m_recordStats == RecordStatus.RECORDING) {
			Dictionary<int, DiversData.DiverData> diversSets = RootController.Instance.diverData.DiverSets;
			bool is_ip_diver = diversSets.ContainsKey(diverId) && (diversSets[diverId].ip_flag == 1);
			return !is_ip_diver;
		}

		return true;
	}
}
