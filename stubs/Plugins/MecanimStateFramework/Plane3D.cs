// Stand-in for the geometry helper that the decal system's Triangle extends (Plane3D): written from the project's callers.
using System;
using UnityEngine;

[Serializable]
public class Plane3D
{
    public Vector3[] points = new Vector3[3];
    public Vector3 normal;
    // twice the triangle's area (the length of the edges' cross product), the scale of its barycentric coordinates
    public float area;

    public Vector3 p1 { get { return points[0]; } }
    public Vector3 p2 { get { return points[1]; } }
    public Vector3 p3 { get { return points[2]; } }

    public void Recalculate(bool needArea)
    {
        Vector3 cross = Vector3.Cross(p2 - p1, p3 - p1);
        normal = cross.normalized;
        if (needArea)
            area = cross.magnitude;
    }
}
