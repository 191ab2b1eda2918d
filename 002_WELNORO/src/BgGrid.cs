using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 背景地面格子. The board's floor: one tile per cell that can hold a gem (holes get none),
/// in board units, stretched over the board's rectangle.
/// </summary>
public class BgGrid : MonoBehaviour
{
	Mesh mesh;
	BlockObject[,] blocks;
	int width;
	int height;
	string imageName;

	/// <summary>
	/// blocks の穴でないマスに床を張る. 盤面が変わった時は ReBuild で張り直す.
	/// </summary>
	public void CreateMesh(ref BlockObject[,] fieldBlocks, int w, int h)
	{
		blocks = fieldBlocks;
		width = w;
		height = h;
	}

	public void ReBuild()
	{
		if (blocks == null)
		{
			return;
		}
		if (mesh == null)
		{
			mesh = new Mesh();
		}
		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				if (blocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
				{
					continue;
				}
				int v = vertices.Count;
				vertices.Add(new Vector3(x, y, 0f));
				vertices.Add(new Vector3(x, y + 1, 0f));
				vertices.Add(new Vector3(x + 1, y + 1, 0f));
				vertices.Add(new Vector3(x + 1, y, 0f));
				triangles.AddRange(new int[] { v, v + 1, v + 2, v, v + 2, v + 3 });
			}
		}
		mesh.Clear();
		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
	}

	public void SetImage(string name)
	{
		imageName = name;
		ReBuild();
	}

	/// <summary>
	/// 盤面の左下と右上（NGUI の世界座標）に合わせる.
	/// </summary>
	public void SetAnchor(Vector2 leftBottom, Vector2 rightTop)
	{
		transform.position = new Vector3(leftBottom.x, leftBottom.y, transform.position.z);
		if (width > 0 && height > 0)
		{
			transform.localScale = new Vector3((rightTop.x - leftBottom.x) / width, (rightTop.y - leftBottom.y) / height, 1f);
		}
	}
}
