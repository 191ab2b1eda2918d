using System.Collections.Generic;

/// <summary>
/// 大砲. Cannons standing over columns of the field: each counts down its turns and, when it
/// reaches zero, fires down its column and reloads.
/// </summary>
public class Cannons
{
	public class Cannon
	{
		public int x;			//!< 撃つ列
		public int interval;	//!< 撃つ間隔（ターン）
		public int turn;		//!< 撃つまでの残りターン

		public Cannon() { }

		public Cannon(Cannon src)
		{
			x = src.x;
			interval = src.interval;
			turn = src.turn;
		}
	}

	public List<Cannon> list = new List<Cannon>();

	/// <summary>
	/// 全ての大砲のターンを進める. 撃った大砲の列を返す.
	/// </summary>
	public List<int> Fire()
	{
		List<int> columns = new List<int>();
		foreach (Cannon cannon in list)
		{
			cannon.turn--;
			if (cannon.turn <= 0)
			{
				columns.Add(cannon.x);
				cannon.turn = cannon.interval;
			}
		}
		return columns;
	}
}
