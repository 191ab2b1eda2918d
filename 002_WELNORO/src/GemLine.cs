using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The line drawn through the gems being linked: each frame the field calls BeginPoint, one
/// SetPoint per linked pair and EndPoint, which rebuilds the line mesh as one quad per pair.
/// </summary>
public class GemLine : MonoBehaviour
{
	public float width = 0.04f;	//!< 線の太さ（世界座標）

	Mesh mesh;
	List<Vector3> segments = new List<Vector3>();

	public void BeginPoint()
	{
		segments.Clear();
	}

	public void SetPoint(Vector3 from, Vector3 to)
	{
		segments.Add(from);
		segments.Add(to);
	}

	public void EndPoint()
	{
		if (mesh == null)
		{
			mesh = new Mesh();
		}
		int count = segments.Count / 2;
		Vector3[] vertices = new Vector3[count * 4];
		int[] triangles = new int[count * 6];
		for (int i = 0; i < count; i++)
		{
			Vector3 a = segments[i * 2];
			Vector3 b = segments[i * 2 + 1];
			Vector3 d = b - a;
			Vector3 side = new Vector3(-d.y, d.x, 0f).normalized * (width * 0.5f);
			vertices[i * 4 + 0] = a - side;
			vertices[i * 4 + 1] = a + side;
			vertices[i * 4 + 2] = b + side;
			vertices[i * 4 + 3] = b - side;
			triangles[i * 6 + 0] = i * 4 + 0;
			triangles[i * 6 + 1] = i * 4 + 1;
			triangles[i * 6 + 2] = i * 4 + 2;
			triangles[i * 6 + 3] = i * 4 + 0;
			triangles[i * 6 + 4] = i * 4 + 2;
			triangles[i * 6 + 5] = i * 4 + 3;
		}
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
	}

	public Mesh GetMesh()
	{
		if (mesh == null)
		{
			mesh = new Mesh();
		}
		return mesh;
	}
}
