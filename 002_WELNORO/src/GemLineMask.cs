using UnityEngine;

/// <summary>
/// Masks the board behind the link line with the line's own mesh.
/// </summary>
public class GemLineMask : MonoBehaviour
{
	Mesh mesh;

	public void SetMesh(Mesh lineMesh)
	{
		mesh = lineMesh;
	}
}
