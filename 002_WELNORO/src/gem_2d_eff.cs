using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws every gem of one colour in one batch: each frame the field calls BeginPoint, one SetPoint
/// per visible gem and EndPoint, and the batch keeps that frame's gems.
/// </summary>
public class gem_2d_eff : MonoBehaviour
{
	public struct Point
	{
		public Vector3 position;	//!< NGUI の世界座標
		public int select_dx;		//!< 選択アニメの向き
		public int select_dy;
		public int select_count;	//!< 選択アニメの残りフレーム
		public int marked;			//!< 暗く表示
		public int selected;		//!< 選択中
		public float glow;			//!< 光の強さ
	}

	public Vector3 LightDir;

	List<Point> building = new List<Point>();
	List<Point> points = new List<Point>();

	public void BeginPoint()
	{
		building.Clear();
	}

	public void SetPoint(Vector3 pos, int dx, int dy, int selectCount, int marked, int selected, float glow)
	{
		Point p = new Point();
		p.position = pos;
		p.select_dx = dx;
		p.select_dy = dy;
		p.select_count = selectCount;
		p.marked = marked;
		p.selected = selected;
		p.glow = glow;
		building.Add(p);
	}

	public void EndPoint()
	{
		List<Point> work = points;
		points = building;
		building = work;
	}
}
