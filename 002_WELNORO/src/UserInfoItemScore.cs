using UnityEngine;

/// <summary>
/// プロフィールのグレード欄の1行: シーズン名とそのシーズンのグレード.
/// </summary>
public class UserInfoItemScore : MonoBehaviour
{
	[SerializeField]
	private UILabel seasonNameUILabel;

	[SerializeField]
	private UISprite gradeUISprite;

	/// <summary>
	/// グレードは2桁で (7 なら "grade_07") ヘッダーやプロフィール上部と同じ紋章を出す.
	/// </summary>
	public void Setup(string seasonName, int gradeLevel)
	{
		seasonNameUILabel.text = seasonName;
		gradeUISprite.spriteName = string.Format("grade_{0:D2}", gradeLevel);
	}
}
