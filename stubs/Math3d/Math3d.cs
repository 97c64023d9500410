// Stand-in for the public "Math3d" geometry helper class (global namespace, as the callers use it): the
// line, segment and polygon functions the game calls, written from their callers.
using UnityEngine;

public static class Math3d
{
    /// <summary>Where value lies between min and max, as 0..1 (not clamped).</summary>
    public static float GetPercentage(float value, float min, float max)
    {
        return (value - min) / (max - min);
    }

    /// <summary>The value at fraction percentage of the way from min to max.</summary>
    public static float GetAbsoluteValue(float percentage, float min, float max)
    {
        return min + percentage * (max - min);
    }

    /// <summary>True if point lies on the segment a-b (within a thousandth of its length).</summary>
    public static bool IsPointBetween(Vector3 point, Vector3 a, Vector3 b)
    {
        var ab = b - a;
        float lengthSqr = ab.sqrMagnitude;
        if (lengthSqr < 1e-12f) return (point - a).sqrMagnitude < 1e-12f;
        float t = Vector3.Dot(point - a, ab) / lengthSqr;
        if (t < 0f || t > 1f) return false;
        return (a + ab * t - point).sqrMagnitude <= 1e-6f * lengthSqr;
    }

    /// <summary>The point of the segment a-b nearest to point.</summary>
    public static Vector3 GetClosestPoint(Vector3 point, Vector3 a, Vector3 b)
    {
        var ab = b - a;
        float lengthSqr = ab.sqrMagnitude;
        if (lengthSqr < 1e-12f) return a;
        return a + ab * Mathf.Clamp01(Vector3.Dot(point - a, ab) / lengthSqr);
    }

    /// <summary>The foot of the perpendicular from point onto the line through linePoint along lineVec.</summary>
    public static Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineVec, Vector3 point)
    {
        return linePoint + lineVec * (Vector3.Dot(point - linePoint, lineVec) / lineVec.sqrMagnitude);
    }

    /// <summary>
    /// The two points, one on each line, that are nearest to each other; false (and zero points) when the
    /// lines are parallel.
    /// </summary>
    public static bool ClosestPointsOnTwoLines(out Vector3 closestPointLine1, out Vector3 closestPointLine2,
        Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
    {
        closestPointLine1 = Vector3.zero;
        closestPointLine2 = Vector3.zero;
        float a = Vector3.Dot(lineVec1, lineVec1);
        float b = Vector3.Dot(lineVec1, lineVec2);
        float e = Vector3.Dot(lineVec2, lineVec2);
        float d = a * e - b * b;
        if (Mathf.Abs(d) <= 1e-9f * a * e) return false;
        var r = linePoint1 - linePoint2;
        float c = Vector3.Dot(lineVec1, r);
        float f = Vector3.Dot(lineVec2, r);
        closestPointLine1 = linePoint1 + lineVec1 * ((b * f - c * e) / d);
        closestPointLine2 = linePoint2 + lineVec2 * ((a * f - c * b) / d);
        return true;
    }

    /// <summary>True if p is to the left of the directed line from a to b.</summary>
    public static bool IsPointOnTheLeft(Vector2 a, Vector2 b, Vector2 p)
    {
        return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x) > 0f;
    }

    /// <summary>Distance from p to the nearest point of the segment a-b.</summary>
    public static float GetShortestDistanceToSegment(Vector2 a, Vector2 b, Vector2 p)
    {
        return Vector2.Distance(p, GetClosestPoint(p, a, b));
    }

    /// <summary>Where the line through p1, p2 crosses the line through p3, p4; false when they are parallel.</summary>
    public static bool LineIntersectionPoint(out Vector2 intersection, Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        intersection = Vector2.zero;
        var d1 = p2 - p1;
        var d2 = p4 - p3;
        float denominator = d1.x * d2.y - d1.y * d2.x;
        if (Mathf.Abs(denominator) < 1e-9f) return false;
        float t = ((p3.x - p1.x) * d2.y - (p3.y - p1.y) * d2.x) / denominator;
        intersection = p1 + d1 * t;
        return true;
    }

    /// <summary>True if p is inside the polygon (even-odd rule).</summary>
    public static bool PolyContainsPoint(Vector2[] polyPoints, Vector2 p)
    {
        bool inside = false;
        for (int i = 0, j = polyPoints.Length - 1; i < polyPoints.Length; j = i++)
        {
            var a = polyPoints[i];
            var b = polyPoints[j];
            if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
        }
        return inside;
    }
}
