using UnityEngine;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// SDK内部のログ出力。Settings.ShowDebugLogがtrueの時だけDebugLogColorの色で出力する。
	/// </summary>
	public class Logger
	{
		public static void Log(string message)
		{
			if (Settings.ShowDebugLog)
			{
				Debug.Log("<color=" + Settings.DebugLogColor + ">" + message + "</color>");
			}
		}
	}
}
