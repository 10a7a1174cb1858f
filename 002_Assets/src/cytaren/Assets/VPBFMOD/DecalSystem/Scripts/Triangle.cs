/*
 * Holds one triangle, taken from mesh indices or from three given points, and answers point
 * queries against it. Each constructor and Initialize overload fills the three points and then
 * calls Recalculate, which supplies the normal and area the queries use. Bary turns a point into
 * barycentric weights, and Point turns weights back into a position. ClosestPointOnTriangle
 * combines the two and falls back to the edges when the point projects outside.
 */
using UnityEngine;
using System;

[Serializable]
public class Triangle : Plane3D
{
    public Triangle() : base() { }

    public Triangle(int[] triangles, Vector3[] vertices, int index, bool needArea = true)
    {
        Initialize(triangles, vertices, index, needArea);
    }

    public Triangle(Vector3 v1, Vector3 v2, Vector3 v3, bool needArea = true)
    {
        points[0] = v1;
        points[1] = v2;
        points[2] = v3;
        Recalculate(needArea);
    }

    public Triangle(Vector3[] v, bool needArea = true)
    {
        points[0] = v[0];
        points[1] = v[1];
        points[2] = v[2];
        Recalculate(needArea);
    }

    /// <summary>
    /// Weighted sum of the corners, e.g. weights (1,0,0) give points[0]; distance then moves the
    /// result along normal, so 0 stays on the plane.
    /// </summary>
    public Vector3 Point(Vector3 baryCoord, float distance)
    {
        Vector3 closestPoint;
        Vector3 v1 = points[0];
        Vector3 v2 = points[1];
        Vector3 v3 = points[2];
        closestPoint.x = baryCoord.x * v1.x + baryCoord.y * v2.x + baryCoord.z * v3.x;
        closestPoint.y = baryCoord.x * v1.y + baryCoord.y * v2.y + baryCoord.z * v3.y;
        closestPoint.z = baryCoord.x * v1.z + baryCoord.y * v2.z + baryCoord.z * v3.z;
        return closestPoint + normal * distance;
    }

    public Vector3 ClosestPointOnTriangle(Vector3 point)
    {
        Vector3 bary = Bary(point);
        // A negative weight means the projection falls outside the triangle, so the answer lies on
        // an edge; e.g. weights (1.2, -0.1, -0.1) test all three edges and keep the nearest.
        if (bary.x < 0 || bary.y < 0 || bary.z < 0)
        {
            Vector3 a = ClosestPointOnSegment(points[0], points[1], point);
            Vector3 b = ClosestPointOnSegment(points[1], points[2], point);
            Vector3 c = ClosestPointOnSegment(points[2], points[0], point);
            Vector3 closest = a;
            if ((b - point).sqrMagnitude < (closest - point).sqrMagnitude) closest = b;
            if ((c - point).sqrMagnitude < (closest - point).sqrMagnitude) closest = c;
            return closest;
        }
        // Weights reaching here are non-negative and sum to 1, so clamping only absorbs rounding.
        bary.x = Mathf.Clamp01(bary.x);
        bary.y = Mathf.Clamp01(bary.y);
        bary.z = Mathf.Clamp01(bary.z);
        Vector3 closestPoint = Point(bary, 0);
        return closestPoint;
    }

    private static Vector3 ClosestPointOnSegment(Vector3 a, Vector3 b, Vector3 point)
    {
        Vector3 ab = b - a;
        // t is the projection parameter along ab; e.g. a=(0,0,0), b=(2,0,0) and point (3,1,0) give
        // t=6/4=1.5, which is clamped to 1, so b is returned.
        float t = Vector3.Dot(point - a, ab) / Vector3.Dot(ab, ab);
        return a + ab * Mathf.Clamp01(t);
    }

    public Vector3 VectorToClosestPointOnTriangle(Vector3 point)
    {
        return ClosestPointOnTriangle(point) - point;
    }

    public float DistanceFromTriangle(Vector3 point)
    {
        Vector3 closestPoint = ClosestPointOnTriangle(point);
        return (point - closestPoint).magnitude;
    }
    
    /// <summary>
    /// The squared form skips the square root when distances are only compared.
    /// </summary>
    public float DistanceFromTriangleSq(Vector3 point)
    {
        Vector3 closestPoint = ClosestPointOnTriangle(point);
        return (point - closestPoint).sqrMagnitude;
    }

    public float DistanceFromTriangleCentreSq(Vector3 point)
    {
        // Equal weights give the centroid.
        Vector3 bary = Vector3.one * 0.333333333f;
        Vector3 closestPoint = Point(bary, 0);
        return (point - closestPoint).sqrMagnitude;
    }

    public Vector3 Bary(Vector3 point)
    {
        // Each weight is normal dotted with the cross product of two corner offsets, divided by
        // area. It is therefore signed and turns negative when point lies beyond the edge opposite
        // that weight's corner.
        Vector3 bary = new Vector3
        {
            x = Vector3.Dot(normal, Vector3.Cross(p2 - point, p3 - point)) / area,
            y = Vector3.Dot(normal, Vector3.Cross(p3 - point, p1 - point)) / area
        };
        // z is derived from the other two, so the three weights always sum to 1.
        bary.z = 1 - bary.x - bary.y;
        return bary;
    }

    public Vector2 CalculateUV(Vector3 bary, Vector2[] uvs)
    {
        // Interpolates with the same weights as Point; uvs needs at least three entries in corner
        // order.
        Vector2 uv = uvs[0] * bary[0] + uvs[1] * bary[1] + uvs[2] * bary[2];
        return uv;
    }

    //Create triangle object from 3 point indices in a mesh
    public static Triangle Create(int[] triangles, Vector3[] vertices, int index, bool needArea = true)
    {
        return new Triangle(triangles, vertices, index, needArea);
    }

    /// <summary>
    /// Unlike the other overloads, needArea defaults to false here.
    /// </summary>
    public void Initialize(Vector3[] vertices, int i1, int i2, int i3, bool needArea = false)
    {
        points[0] = vertices[i1];
        points[1] = vertices[i2];
        points[2] = vertices[i3];
        Recalculate(needArea);
    }

    public void Initialize(Vector3 v1, Vector3 v2, Vector3 v3, bool needArea = true)
    {
        points[0] = v1;
        points[1] = v2;
        points[2] = v3;
        Recalculate(needArea);
    }

    public void Initialize(int[] triangles, Vector3[] vertices, int index, bool needArea = true)
    {
        // index is the start of a triple in the mesh index buffer, e.g. index 3 reads
        // triangles[3], [4] and [5], which form the second triangle.
        points[0] = vertices[triangles[index]];
        points[1] = vertices[triangles[index + 1]];
        points[2] = vertices[triangles[index + 2]];
        Recalculate(needArea);
    }
}
