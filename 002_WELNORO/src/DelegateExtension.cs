using System;

/// <summary>
/// DelegateExtensionクラス
/// </summary>
public static class DelegateExtension
{
	/// <summary>
	/// Execメソッド
	/// </summary>
	/// <param name="action"></param>
	public static void Exec(this Action action)
	{
		// Lets callers invoke an event or callback with no subscribers without a null check.
		if (action == null)
		{
			return;
		}
		action();
	}

	/// <summary>
	/// Execメソッド
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="action"></param>
	/// <param name="element"></param>
	public static void Exec<T>(this Action<T> action, T element)
	{
		if (action == null)
		{
			return;
		}
		action(element);
	}
}
