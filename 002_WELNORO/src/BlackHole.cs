using System.Collections.Generic;

/// <summary>
/// ブラックホール. Black holes on the field: each counts down its turns and, when it reaches zero,
/// swallows the gems around its cell and disappears.
/// </summary>
public class BlackHole
{
	public class BlackHoleInfo
	{
		public int x;
		public int y;
		public int turn;	//!< 吸い込むまでの残りターン

		public BlackHoleInfo() { }

		public BlackHoleInfo(BlackHoleInfo src)
		{
			x = src.x;
			y = src.y;
			turn = src.turn;
		}
	}

	public List<BlackHoleInfo> list = new List<BlackHoleInfo>();

	/// <summary>
	/// 全てのブラックホールのターンを進め, 吸い込んだものを取り除いて返す.
	/// </summary>
	public List<BlackHoleInfo> Swallow()
	{
		List<BlackHoleInfo> swallowed = new List<BlackHoleInfo>();
		foreach (BlackHoleInfo info in list)
		{
			info.turn--;
			if (info.turn <= 0)
			{
				swallowed.Add(info);
			}
		}
		list.RemoveAll(info => swallowed.Contains(info));
		return swallowed;
	}
}
