/*
 * Fills the season-change popup's labels from the values passed to Init: the previous season's
 * name and reached grade, the new season's name and starting grade, and the term as start and end
 * times.
 */
using System;
using UnityEngine;

/// <summary>
/// シーズン更新通知ポップアップ (MenuPopup 15). 前シーズンの名前と到達グレード, 新しいシーズンの
/// 名前と開始時のグレード, 期間を表示する.
/// </summary>
public class LoginSeasonChangePopup : MonoBehaviour
{
	[SerializeField] private UILabel prevSeasonLabel;
	[SerializeField] private UILabel prevGradeLabel;
	[SerializeField] private UILabel seasonLabel;
	[SerializeField] private UILabel gradeLabel;
	[SerializeField] private UILabel termLabel;

	public void Init(string prevSeasonName, int prevGradeLevel, string seasonName, int gradeLevel, DateTime startAt, DateTime endAt)
	{
		SetText(prevSeasonLabel, prevSeasonName);
		SetText(prevGradeLabel, prevGradeLevel.ToString());
		SetText(seasonLabel, seasonName);
		SetText(gradeLabel, gradeLevel.ToString());
		// In this custom format, '/' and ':' follow the current culture's separators.
		SetText(termLabel, startAt.ToString("yyyy/MM/dd HH:mm") + " - " + endAt.ToString("yyyy/MM/dd HH:mm"));
	}

	private static void SetText(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}
}
