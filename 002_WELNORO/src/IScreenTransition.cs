using System.Collections.Generic;

/// <summary>
/// メニュー画面の切り替えで MenuSubRoot からパラメータを受け取る画面.
/// </summary>
public interface IScreenTransition
{
	/// <summary>
	/// 画面を作った直後, ChangeMenu に渡されたパラメータ (無ければ null) を受け取る.
	/// </summary>
	void SetParameters(Dictionary<string, object> parameters);
}
