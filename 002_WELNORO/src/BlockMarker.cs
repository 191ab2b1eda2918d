using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemies' lock-on markers on the field. An enemy takes a group id (guid), marks cells by a
/// target rule, and later reads the marked cells back to attack them. A marker on a gem follows
/// the gem as it falls and goes away when the gem is broken; a marker on a position stays there.
/// </summary>
public class BlockMarker
{
	public class Mark
	{
		public int x;
		public int y;
		public int uid = -1;		//!< 付いている宝石の uid（位置マーカーは -1）
		public int guid;			//!< マーカー群の番号
		public int removeCount;		//!< 位置マーカーの下の宝石が壊された回数
		public bool direct;			//!< 位置マーカー
		public bool mark;			//!< 攻撃しない表示だけのマーカー
		public GameObject obj;		//!< 表示
	}

	public List<Mark> markerList = new List<Mark>();

	int guidCount;
	bool flash;

	GameFieldGemManager Gem
	{
		get { return SingletonMonoBehaviour<GameFieldGemManager>.Instance; }
	}

	/// <summary>
	/// 新しいマーカー群の番号. 新しい群れは光らせない (StartMarker で光らせる).
	/// </summary>
	public int GetMarkerGUID()
	{
		flash = false;
		return ++guidCount;
	}

	/// <summary>
	/// 次に付けるマーカーを光らせる（カットイン付きの攻撃）.
	/// </summary>
	public void StartMarker()
	{
		flash = true;
	}

	/// <summary>
	/// (x, y) の位置にマーカーを付ける.
	/// </summary>
	public void SetMarkerStaticPos(int x, int y, int guid, bool bMarker)
	{
		Mark mark = new Mark();
		mark.x = x;
		mark.y = y;
		mark.guid = guid;
		mark.direct = true;
		mark.mark = bMarker;
		Add(mark);
	}

	/// <summary>
	/// type の宝石から num 個を order の順で選ぶ. noOverlap なら他のマーカーの付いた宝石は選ばない.
	/// diagonal なら斜め一列に並んだ宝石から選ぶ.
	/// order: "top" 上から, "bottom" 下から, "left" 左から, "right" 右から, それ以外はランダム.
	/// </summary>
	public void SetMarker(string type, int num, string order, int guid, bool noOverlap, bool bMarker, bool diagonal)
	{
		List<BlockObject> candidates = Candidates(type, noOverlap);
		if (diagonal)
		{
			candidates = Diagonal(candidates);
		}
		Sort(candidates, order);
		MarkBlocks(candidates, num, guid, bMarker);
	}

	/// <summary>
	/// 同じ色で繋がっている宝石の群れを１つ選んで num 個まで付ける.
	/// </summary>
	public void SetMarkerLink(int guid, bool bMarker, int num)
	{
		List<List<BlockObject>> groups = Groups(Candidates("gem", true));
		if (groups.Count <= 0)
		{
			return;
		}
		MarkBlocks(groups[Random.Range(0, groups.Count)], num, guid, bMarker);
	}

	/// <summary>
	/// これから降ってくる宝石の入る位置（見えている一番上の行）のうち, type の宝石がある所に付ける.
	/// </summary>
	public void SetMarkerForce(string type, int num, int guid, bool noOverlap, bool bMarker, bool diagonal)
	{
		List<BlockObject> candidates = Candidates(type, noOverlap);
		candidates.RemoveAll(block => block.GetY() != 7);
		Shuffle(candidates);
		for (int i = 0; i < candidates.Count && i < num; i++)
		{
			SetMarkerStaticPos(candidates[i].GetX(), 7, guid, bMarker);
		}
	}

	/// <summary>
	/// 盤面の上半分の type の宝石から num 個を選ぶ.
	/// </summary>
	public void SetMarkerUpper(string type, int num, int guid, bool noOverlap, bool bMarker, bool diagonal)
	{
		List<BlockObject> candidates = Candidates(type, noOverlap);
		candidates.RemoveAll(block => block.GetY() < 4);
		Shuffle(candidates);
		MarkBlocks(candidates, num, guid, bMarker);
	}

	/// <summary>
	/// 繋がっている宝石が一番多い（max）か少ない（min）群れから num 個まで付ける.
	/// </summary>
	public void SetMakerForChainOnly(bool max, int num, int guid, bool bMarker)
	{
		List<List<BlockObject>> groups = Groups(Candidates("gem", true));
		if (groups.Count <= 0)
		{
			return;
		}
		Shuffle(groups);
		List<BlockObject> pick = groups[0];
		foreach (List<BlockObject> group in groups)
		{
			if (max ? group.Count > pick.Count : group.Count < pick.Count)
			{
				pick = group;
			}
		}
		MarkBlocks(pick, num, guid, bMarker);
	}

	/// <summary>
	/// guid のマーカーの位置を x, y の順に posList へ足す.
	/// </summary>
	public void GetMarker(List<int> posList, int guid)
	{
		Update();
		foreach (Mark mark in markerList)
		{
			if (mark.guid == guid)
			{
				posList.Add(mark.x);
				posList.Add(mark.y);
			}
		}
	}

	public void RemoveMarkerGUID(int guid)
	{
		Remove(mark => mark.guid == guid);
	}

	/// <summary>
	/// (x, y) の宝石が壊された. そこに付いていたマーカーを外す.
	/// </summary>
	public void RemoveMarkerPos(int x, int y)
	{
		Remove(mark => mark.x == x && mark.y == y);
	}

	/// <summary>
	/// (x, y) に位置マーカーがあるか. あればその下の宝石が壊された回数を数える.
	/// </summary>
	public bool IsPositionMarker(int x, int y)
	{
		bool found = false;
		foreach (Mark mark in markerList)
		{
			if (mark.direct && mark.x == x && mark.y == y)
			{
				mark.removeCount++;
				found = true;
			}
		}
		return found;
	}

	/// <summary>
	/// 中断データから戻した markerList の表示を作り直す.
	/// </summary>
	public void Restore()
	{
		foreach (Mark mark in markerList)
		{
			mark.obj = CreateObject(mark);
		}
	}

	/// <summary>
	/// 宝石に付いたマーカーを宝石の位置へ動かす. 宝石が無くなったマーカーは外す.
	/// </summary>
	public void Update()
	{
		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
		List<Mark> lost = new List<Mark>();
		foreach (Mark mark in markerList)
		{
			if (!mark.direct)
			{
				int px = mark.x;
				int py = mark.y;
				if (!Gem.FindBlock(ref px, ref py, mark.uid))
				{
					lost.Add(mark);
					continue;
				}
				mark.x = px;
				mark.y = py;
			}
			if (mark.obj != null)
			{
				BlockObject block = Gem.fieldBlocks[mark.x, mark.y];
				mark.obj.transform.localPosition = param.getLocalPosition(mark.x, mark.y) + (mark.direct ? Vector2.zero : block.GetOffset() / 2f);
			}
		}
		foreach (Mark mark in lost)
		{
			DestroyObject(mark);
			markerList.Remove(mark);
		}
	}

	List<BlockObject> Candidates(string type, bool noOverlap)
	{
		List<ELEMENT> elements = ElementUtil.elements(type);
		int bottom = SingletonMonoBehaviour<GameFieldObject>.Instance.GetValidBottomIndex();
		List<BlockObject> list = new List<BlockObject>();
		for (int y = bottom; y < 8; y++)
		{
			for (int x = 0; x < GameFieldParam.PUZZLE_GRID_MAX_X; x++)
			{
				BlockObject block = Gem.fieldBlocks[x, y];
				if (!block.Test(BlockObject.BLOCK_STATUS.BLOCK_IDLE) || block.Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
				{
					continue;
				}
				if (noOverlap && IsMarked(x, y))
				{
					continue;
				}
				ELEMENT element = block.getElement();
				bool match = elements.Contain(element)
					|| (elements.Contains(ELEMENT.GEM) && element.IsNormal());
				if (match)
				{
					list.Add(block);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// 候補の宝石から斜め一列（右上がりか右下がり）に並んだものだけを残す. 一番多く並ぶ列を選ぶ.
	/// </summary>
	List<BlockObject> Diagonal(List<BlockObject> candidates)
	{
		List<BlockObject> best = new List<BlockObject>();
		foreach (BlockObject start in candidates)
		{
			for (int dir = -1; dir <= 1; dir += 2)
			{
				List<BlockObject> line = candidates.FindAll(block =>
					(block.GetX() - start.GetX()) * dir == (block.GetY() - start.GetY()));
				if (line.Count > best.Count)
				{
					best = line;
				}
			}
		}
		return best;
	}

	/// <summary>
	/// 候補を同じ色で（８方向に）繋がった群れに分ける.
	/// </summary>
	List<List<BlockObject>> Groups(List<BlockObject> candidates)
	{
		List<List<BlockObject>> groups = new List<List<BlockObject>>();
		List<BlockObject> rest = new List<BlockObject>(candidates);
		while (rest.Count > 0)
		{
			List<BlockObject> group = new List<BlockObject>();
			List<BlockObject> open = new List<BlockObject>();
			open.Add(rest[0]);
			rest.RemoveAt(0);
			while (open.Count > 0)
			{
				BlockObject block = open[0];
				open.RemoveAt(0);
				group.Add(block);
				List<BlockObject> next = rest.FindAll(b =>
					b.getElement() == block.getElement()
					&& Mathf.Abs(b.GetX() - block.GetX()) <= 1 && Mathf.Abs(b.GetY() - block.GetY()) <= 1);
				foreach (BlockObject b in next)
				{
					rest.Remove(b);
					open.Add(b);
				}
			}
			groups.Add(group);
		}
		return groups;
	}

	void Sort(List<BlockObject> list, string order)
	{
		Shuffle(list);
		switch (order)
		{
			case "top":		list.Sort((a, b) => b.GetY() - a.GetY()); break;
			case "bottom":	list.Sort((a, b) => a.GetY() - b.GetY()); break;
			case "left":	list.Sort((a, b) => a.GetX() - b.GetX()); break;
			case "right":	list.Sort((a, b) => b.GetX() - a.GetX()); break;
		}
	}

	static void Shuffle<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T work = list[i];
			list[i] = list[j];
			list[j] = work;
		}
	}

	void MarkBlocks(List<BlockObject> blocks, int num, int guid, bool bMarker)
	{
		for (int i = 0; i < blocks.Count && i < num; i++)
		{
			Mark mark = new Mark();
			mark.x = blocks[i].GetX();
			mark.y = blocks[i].GetY();
			mark.uid = blocks[i].uid;
			mark.guid = guid;
			mark.mark = bMarker;
			Add(mark);
		}
	}

	bool IsMarked(int x, int y)
	{
		return markerList.Exists(mark => mark.x == x && mark.y == y);
	}

	void Add(Mark mark)
	{
		mark.obj = CreateObject(mark);
		markerList.Add(mark);
	}

	void Remove(System.Predicate<Mark> match)
	{
		foreach (Mark mark in markerList.FindAll(match))
		{
			DestroyObject(mark);
		}
		markerList.RemoveAll(match);
	}

	GameObject CreateObject(Mark mark)
	{
		GameObject prefab = Resources.Load("INGame/lockon_marker") as GameObject;
		GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.PanelGemTop, prefab);
		MenuUtil.SetLayer(obj, prefab.layer);
		obj.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(mark.x, mark.y);
		MenuUtil.SetTrigger(obj, null, mark.mark ? "marker" : "lockon");
		if (flash)
		{
			MenuUtil.SetTrigger(obj, null, "flash");
		}
		return obj;
	}

	void DestroyObject(Mark mark)
	{
		if (mark.obj != null)
		{
			Object.Destroy(mark.obj);
			mark.obj = null;
		}
	}
}
