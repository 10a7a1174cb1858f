// Stand-in for Gustav Olsson's Shatter Toolkit: written from the project's callers; a split sorts whole triangles to either side of the plane.
using System.Collections.Generic;
using UnityEngine;

public interface IHull
{
	bool IsEmpty { get; }
	Mesh GetMesh();
	void Split(Vector3 localPointOnPlane, Vector3 localPlaneNormal, bool fillCut, UvMapper uvMapper, ColorMapper colorMapper, out IHull resultA, out IHull resultB);
}

public class UvMapper : MonoBehaviour
{
}

public class TargetUvMapper : UvMapper
{
}

public class ColorMapper : MonoBehaviour
{
}

public class FastHull : IHull
{
	private List<Vector3> vertices = new List<Vector3>();
	private List<Vector3> normals = new List<Vector3>();
	private List<Vector2> uvs = new List<Vector2>();
	private List<int> indices = new List<int>();

	private FastHull()
	{
	}

	public FastHull(Mesh mesh)
	{
		vertices.AddRange(mesh.vertices);
		normals.AddRange(mesh.normals);
		uvs.AddRange(mesh.uv);
		indices.AddRange(mesh.triangles);
	}

	public bool IsEmpty { get { return indices.Count == 0; } }

	public Mesh GetMesh()
	{
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		if(normals.Count == vertices.Count)
			mesh.normals = normals.ToArray();
		if(uvs.Count == vertices.Count)
			mesh.uv = uvs.ToArray();
		mesh.triangles = indices.ToArray();
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>
	/// fillCut, uvMapper and colorMapper are ignored here and crossing triangles stay whole;
	/// Shatter Toolkit cuts them along the plane and, with fillCut, caps the cut using the mappers.
	/// </summary>
	public void Split(Vector3 localPointOnPlane, Vector3 localPlaneNormal, bool fillCut, UvMapper uvMapper, ColorMapper colorMapper, out IHull resultA, out IHull resultB)
	{
		FastHull a = new FastHull();
		FastHull b = new FastHull();
		Dictionary<int, int> mapA = new Dictionary<int, int>();
		Dictionary<int, int> mapB = new Dictionary<int, int>();

		for(int i = 0; i + 2 < indices.Count; i += 3)
		{
			Vector3 center = (vertices[indices[i]] + vertices[indices[i + 1]] + vertices[indices[i + 2]]) / 3f;
			bool above = Vector3.Dot(center - localPointOnPlane, localPlaneNormal) >= 0f;
			for(int k = 0; k < 3; k++)
			{
				if(above)
					a.indices.Add(a.Copy(this, indices[i + k], mapA));
				else
					b.indices.Add(b.Copy(this, indices[i + k], mapB));
			}
		}

		resultA = a;
		resultB = b;
	}

	private int Copy(FastHull from, int index, Dictionary<int, int> map)
	{
		int mapped;
		if(map.TryGetValue(index, out mapped))
			return mapped;

		mapped = vertices.Count;
		vertices.Add(from.vertices[index]);
		if(from.normals.Count == from.vertices.Count)
			normals.Add(from.normals[index]);
		if(from.uvs.Count == from.vertices.Count)
			uvs.Add(from.uvs[index]);
		map.Add(index, mapped);
		return mapped;
	}
}
