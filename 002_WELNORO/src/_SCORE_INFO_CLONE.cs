/*
 * Copies a play's score info and its per-wave entries into plain fields that can be saved. Restore
 * builds a new score info from those fields and installs it as the current play's score. The two
 * directions copy the same fields, so a field added to one must also be added to the other.
 */
using System.Collections.Generic;

/// <summary>
/// 中断データ用のスコア情報の写し. PlayScore.SCORE_INFO は難読化型を持つので,
/// 保存できる素の型で値を写し, 復帰時に戻す.
/// </summary>
public class _SCORE_INFO_CLONE
{
	/// <summary>
	/// Per-wave counterpart of PlayScore.WAVE_INFO, copied field by field.
	/// </summary>
	public class _WAVE_INFO_CLONE
	{
		public int no;
		public long score;
		public int turn;
		public int skill_now_dmg;
		public int skill_dmg;
		public int now_dmg;
		public int dmg;
		public int b18;
		public int b1Turn;
	}

	public long score;
	public int turn;
	public int fdID;
	public int fdLevel;
	public int fdSLevel;
	public int count18;
	public double PtRarityRate;
	public bool bExtraWave;
	/// <summary>
	/// Starts empty, so a score with no waves gives an empty list rather than null.
	/// </summary>
	public List<_WAVE_INFO_CLONE> WAVE_INFO = new List<_WAVE_INFO_CLONE>();
	public string log = string.Empty;

	// 読み込み用
	public _SCORE_INFO_CLONE()
	{
	}

	public _SCORE_INFO_CLONE(PlayScore.SCORE_INFO info)
	{
		score = info.score;
		turn = info.turn;
		fdID = info.fdID;
		fdLevel = info.fdLevel;
		fdSLevel = info.fdSLevel;
		count18 = info.count18;
		PtRarityRate = info.PtRarityRate;
		bExtraWave = info.bExtraWave;
		log = info.log;
		// Waves are appended in the source's order, so Restore rebuilds them in that same order.
		foreach (PlayScore.WAVE_INFO w in info.WAVE_INFO)
		{
			_WAVE_INFO_CLONE c = new _WAVE_INFO_CLONE();
			c.no = w.no;
			c.score = w.score;
			c.turn = w.turn;
			c.skill_now_dmg = w.skill_now_dmg;
			c.skill_dmg = w.skill_dmg;
			c.now_dmg = w.now_dmg;
			c.dmg = w.dmg;
			c.b18 = w.b18;
			c.b1Turn = w.b1Turn;
			WAVE_INFO.Add(c);
		}
	}

	/// <summary>
	/// 写した値をプレイ中のスコア情報に戻す
	/// </summary>
	public void Restore()
	{
		// A new object is built instead of editing the current one, and it replaces the whole
		// score info in a single assignment at the end.
		PlayScore.SCORE_INFO info = new PlayScore.SCORE_INFO();
		info.score = score;
		info.turn = turn;
		info.fdID = fdID;
		info.fdLevel = fdLevel;
		info.fdSLevel = fdSLevel;
		info.count18 = count18;
		info.PtRarityRate = PtRarityRate;
		info.bExtraWave = bExtraWave;
		info.log = log;
		foreach (_WAVE_INFO_CLONE c in WAVE_INFO)
		{
			PlayScore.WAVE_INFO w = new PlayScore.WAVE_INFO();
			w.no = c.no;
			w.score = c.score;
			w.turn = c.turn;
			w.skill_now_dmg = c.skill_now_dmg;
			w.skill_dmg = c.skill_dmg;
			w.now_dmg = c.now_dmg;
			w.dmg = c.dmg;
			w.b18 = c.b18;
			w.b1Turn = c.b1Turn;
			info.WAVE_INFO.Add(w);
		}
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo = info;
	}
}
