// Stand-in for the public "GrahamConvexHull" helper (global namespace, as the caller uses it): the convex
// hull of 2D points by Graham's scan. The hull is made of the input points themselves, counter-clockwise
// from the lowest one, without points that lie on an edge.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GrahamConvexHull
{
    public static List<Vector2> FindHull(List<Vector2> points)
    {
        var distinct = points.Distinct().ToList();
        if (distinct.Count < 3) return distinct;
        var pivot = distinct.OrderBy(p => p.y).ThenBy(p => p.x).First();
        var sorted = distinct.Where(p => p != pivot)
            .OrderBy(p => Mathf.Atan2(p.y - pivot.y, p.x - pivot.x))
            .ThenBy(p => (p - pivot).sqrMagnitude);
        var hull = new List<Vector2> { pivot };
        foreach (var p in sorted)
        {
            while (hull.Count > 1 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0f) hull.RemoveAt(hull.Count - 1);
            hull.Add(p);
        }
        return hull;
    }

    private static float Cross(Vector2 o, Vector2 a, Vector2 b)
    {
        return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
    }
}
