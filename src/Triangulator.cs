using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Splits a simple polygon into triangles by cutting off ears. The outline may be given in either
/// winding; the result is a list of vertex indices, three per triangle, each clockwise in (x, y), so
/// a mesh laid in (x, z) faces up.
/// </summary>
public class Triangulator
{
    private Vector2[] points;

    public Triangulator(Vector2[] points)
    {
        this.points = points;
    }

    public int[] Triangulate()
    {
        List<int> indices = new List<int>();
        List<int> left = new List<int>();
        for (int i = 0; i < points.Length; i++)
        {
            left.Add(i);
        }
        // Walking the outline counter-clockwise, an ear's corner turns left.
        if (SignedArea() < 0)
        {
            left.Reverse();
        }
        int guard = 2 * left.Count;
        int v = 0;
        while (left.Count > 2 && guard-- > 0)
        {
            int a = left[(v + left.Count - 1) % left.Count];
            int b = left[v % left.Count];
            int c = left[(v + 1) % left.Count];
            if (IsEar(a, b, c, left))
            {
                indices.Add(a);
                indices.Add(c);
                indices.Add(b);
                left.RemoveAt(v % left.Count);
                guard = 2 * left.Count;
            }
            else
            {
                v++;
            }
        }
        return indices.ToArray();
    }

    private float SignedArea()
    {
        float area = 0f;
        for (int i = 0; i < points.Length; i++)
        {
            Vector2 p = points[i];
            Vector2 q = points[(i + 1) % points.Length];
            area += p.x * q.y - q.x * p.y;
        }
        return area / 2f;
    }

    private static float Cross(Vector2 a, Vector2 b, Vector2 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }

    private bool IsEar(int a, int b, int c, List<int> left)
    {
        if (Cross(points[a], points[b], points[c]) <= 0f)
        {
            return false;
        }
        foreach (int p in left)
        {
            if (p == a || p == b || p == c)
            {
                continue;
            }
            if (Cross(points[a], points[b], points[p]) >= 0f && Cross(points[b], points[c], points[p]) >= 0f && Cross(points[c], points[a], points[p]) >= 0f)
            {
                return false;
            }
        }
        return true;
    }
}
