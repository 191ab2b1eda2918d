using System.Collections.Generic;
using LitJson;
using EvtaFen.ClientSettings;

/// <summary>
/// ゲーム結果送信APIアクセスクラス (通常ステージ).
/// MakeScoreString で成績を用意してから Request する。成績 JSON とサーバ時刻からチェックサム cs2 を作り、
/// 成績 (EBP) と同じ時刻を一緒に送る。currentStringParam は "プレイログID/クリア(1|0)/コンティニュー回数"。
/// </summary>
public class SCAPI_GameResult : SCAPI_Base
{
	/// <summary>
	/// フェーズ (ウェーブ) ごとのスコア
	/// </summary>
	[System.Serializable]
	public class RES_STAGE_SCORE_PHASE
	{
		public int		d1;		// ウェーブ番号 (1から)
		public long		d2;		// スコア
	}

	[System.Serializable]
	public class RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_DATA
	{
		public long za0;		// 合計
		public long za1;
		public long za2;
		public long za3;
		public long za4;
		public long za5;
		public long za6;
	}

	[System.Serializable]
	public class RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_BONUS_DATA
	{
		public long zb0;		// 合計
		public long zb1;
		public long zb2;
		public long zb3;
		public long zb4;
		public long zb5;
		public long zb6;
	}

	/// <summary>
	/// パズルスコアの内訳 (旧スコアでは空)
	/// </summary>
	[System.Serializable]
	public class RES_STAGE_PUZZLE_SCORE_DETAIL_ROOT
	{
		public RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_DATA			za;
		public RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_BONUS_DATA	zb;
	}

	/// <summary>
	/// 成績. 名前 a～z がそのまま JSON のキーになる
	/// </summary>
	[System.Serializable]
	public class RES_STAGE_SCORE
	{
		public long									a;		// 総合スコア
		public int									b;		// 総ターン数
		public int									c;		// パズル回数
		public List<RES_STAGE_SCORE_PHASE>			d;		// フェーズ別スコア
		public long									e;		// ボーナススコア
		public RES_STAGE_PUZZLE_SCORE_DETAIL_ROOT	z;		// パズルスコアの内訳
	}

	/// <summary>
	/// 送信する本文 {"STAGE_SCORE":{...},"cs2":"..."}
	/// </summary>
	[System.Serializable]
	public class SEND_STAGE_SCORE
	{
		public RES_STAGE_SCORE	STAGE_SCORE;
		public string			cs2;
	}

	[System.Serializable]
	public class _CURRENT_SEASON_GRADE_CHANGE_DATA
	{
		public int gradeLevelBefore;
		public int gradeLevelAfter;
	}

	/// <summary>
	/// 宝箱から出たダイバー (box は 1 から)
	/// </summary>
	[System.Serializable]
	public class _DROP_DIVER
	{
		public int		diver_id;
		public int		box;
	}

	/// <summary>
	/// 経験値を得たパーティのダイバーのレベル
	/// </summary>
	[System.Serializable]
	public class _PARTY_DIVER
	{
		public int		diver_id;
		public int		diver_level_before;
		public int		diver_level;
	}

	/// <summary>
	/// ラッキーギフト (無ければ null)
	/// </summary>
	[System.Serializable]
	public class _LUCKY_REWARD
	{
		public int		reward_category;
		public int		reward_item_id;
	}

	/// <summary>
	/// 結果. リザルト画面のパネル (GameResult.ResultPanel) がここから数字を出す
	/// </summary>
	[System.Serializable]
	public class GameResult
	{
		public int									RESULT;
		public int									STAGE_ID;
		public long									SCORE;
		public long									HIGH_SCORE;
		public int									GET_COIN;
		public int									GET_RANK_EXP;
		public int									GET_DIVER_EXP;
		public int									USER_RANK_BEFORE;
		public int									USER_RANK;
		public int									ACCU_POINT;
		public List<_PARTY_DIVER>					PARTY_DIVER_LIST;
		public List<_DROP_DIVER>					DROP_DIVER_LIST;
		public _LUCKY_REWARD						LUCKY_REWARD;
		public _CURRENT_SEASON_GRADE_CHANGE_DATA	CURRENT_SEASON_GRADE_CHANGE_DATA;
		public string								ACCESS_TOKEN_REGEN;
		public long									CURRENT_TIME;
	}

	public static GameResult Data = new GameResult();
	public static SEND_STAGE_SCORE STAGE_SCORE;
	public static string EBP;

	/// <summary>
	/// 特別ステージの結果か
	/// </summary>
	public bool specialStage;

	/// <summary>
	/// チェックサムのキー (バトル成績用)
	/// </summary>
	protected string md5Key = Env_Global.md5Key_game_result;

	/// <summary>
	/// 送る成績を用意する
	/// </summary>
	public static void MakeScoreString(RES_STAGE_SCORE score)
	{
		STAGE_SCORE = new SEND_STAGE_SCORE();
		STAGE_SCORE.STAGE_SCORE = score;
	}

	public override void Open()
	{
		specialStage = false;
		Post("/game/result/");
	}

	/// <summary>
	/// 成績に cs2 を付けて path に送る (SCAPI_GameResultWeek と同じ作り方)
	/// </summary>
	protected void Post(string path)
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		string time = sc.ServerTime.ToString();
		string raw = JsonMapper.ToJson(STAGE_SCORE.STAGE_SCORE);
		raw = raw.Replace(" ", string.Empty);
		raw = raw.Replace("\n", string.Empty);
		raw = raw.Replace("\r", string.Empty);
		STAGE_SCORE.cs2 = sc.MD5Hash(raw + time + md5Key, 5);
		EBP = JsonMapper.ToJson(STAGE_SCORE);
		sc.createConnectPost_SID_EBP(path + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, EBP, time, null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<GameResult>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		if (Data.RESULT == 1)
		{
			// 結果で変わったユーザー (ランク)、プレイヤー情報 (コイン)、ステージ、ダイバーを取り直す
			sc.Request(ServerClient.SEQ.USER_PROFILE);
			sc.Request(ServerClient.SEQ.PLAYER_INFO);
			sc.Request(ServerClient.SEQ.STAGE_INFO);
			sc.Request(ServerClient.SEQ.DIVER_LIST);
		}

		return Data.RESULT == 1;
	}
}
