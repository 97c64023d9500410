using System.Collections;
using UnityEngine;

/// <summary>
/// class ClosestPointFinder
/// description: search closest point to finger on edge of mesh
/// for specifed game object.
/// </summary> 
public static class ClosestPointFinder
{
    /// <summary>
    /// class Edge
    /// holding Edge data.
    /// </summary> 
    public class Edge
    {
        /// <summary>
        /// The two vertex indices of the edge.
        /// </summary>
        public int[] vertexIndex = new int[2];
        /// <summary>
        /// The two faces that share the edge; when both entries are equal, only one face uses the
        /// edge.
        /// </summary>
        public int[] faceIndex = new int[2];
    }

    /// <summary>
    /// search closest point with normal for given mesh
    /// and given ray from finger on display.
    /// </summary>
    /// <param name="normal">normal result</param>
    /// <returns>result hit point in world space</returns>
    public static Vector3 GetClosestPoint(Ray ray, MeshCollider meshCollider, Edge[] edges, out Vector3 normal)
    {
        var shortestDistance = float.MaxValue;
        var bestHit = Vector3.zero;
        normal = Vector3.zero;

        for (var i = 0; i < edges.Length; i++)
        {
            // sharedMesh.vertices returns a new array on each access, so this runs once per edge.
            var p1 = meshCollider.transform.TransformPoint(meshCollider.sharedMesh.vertices[edges[i].vertexIndex[0]]);
            var p2 = meshCollider.transform.TransformPoint(meshCollider.sharedMesh.vertices[edges[i].vertexIndex[1]]);
            Vector3 closestPointLine;
            Vector3 closestPointSegment;

            ClosestPointOnSegmentToLine(out closestPointLine, out closestPointSegment, p1, p2, ray.origin, ray.direction);
            // The gap between the ray and the edge; the edge with the smallest gap wins.
            var distance = (closestPointLine - closestPointSegment).magnitude;

            if (distance < shortestDistance)
            {
                // The normal comes from the vertex normals of the (border) face the edge belongs to.
                normal = CalcNormal(meshCollider.transform.TransformDirection(meshCollider.sharedMesh.normals[meshCollider.sharedMesh.triangles[edges[i].faceIndex[0] * 3 + 0]]),
                    meshCollider.transform.TransformDirection(meshCollider.sharedMesh.normals[meshCollider.sharedMesh.triangles[edges[i].faceIndex[0] * 3 + 1]]),
                    meshCollider.transform.TransformDirection(meshCollider.sharedMesh.normals[meshCollider.sharedMesh.triangles[edges[i].faceIndex[0] * 3 + 2]]));
                shortestDistance = distance;
                bestHit = closestPointSegment;
            }
        }

        return bestHit;
    }

    /// <summary>
    /// get closest point to ray
    /// </summary>
    public static void ClosestPointOnSegmentToLine(out Vector3 closestPointLine, out Vector3 closestPointSegment,
        Vector3 segmentPoint1, Vector3 segmentPoint2, Vector3 linePoint, Vector3 lineDirection)
    {
        var segPoint1Proj = Math3d.ProjectPointOnLine(linePoint, lineDirection.normalized, segmentPoint1);
        var segPoint2Proj = Math3d.ProjectPointOnLine(linePoint, lineDirection.normalized, segmentPoint2);

        float distance1;
        distance1 = (segmentPoint1 - segPoint1Proj).sqrMagnitude;
        var distance2 = (segmentPoint2 - segPoint2Proj).sqrMagnitude;

        // Takes the projection of whichever endpoint lies closer to the ray; this is an
        // approximation, not a true segment-to-line closest point.
        closestPointLine = distance1 <= distance2 ? segPoint1Proj : segPoint2Proj;
        closestPointSegment = GetClosestPointOnLineSegment(segmentPoint1, segmentPoint2, closestPointLine);
    }

    /// <summary>
    /// get closest point to line segment
    /// </summary>
    public static Vector3 GetClosestPointOnLineSegment(Vector3 a, Vector3 b, Vector3 p)
    {
        var ap = p - a;
        var ab = b - a;
        float f;
        f = (a - b).sqrMagnitude;
        var result = Vector3.Dot(ap, ab);

        // Despite the name, this is the normalized position t of p along ab: 0 at a, 1 at b. A
        // zero-length segment divides by zero.
        var segmentLenghtSqr = result / f;
        // Clamping t to [0,1] keeps the result on the segment.
        if (segmentLenghtSqr < 0.0f)
        {
            return a;
        }
        if (segmentLenghtSqr > 1.0f)
        {
            return b;
        }
        return a + ab * segmentLenghtSqr;
    }

    /// <summary>
    /// calculate normal(vector perpendicular to triangle)
    /// </summary>
    private static Vector3 CalcNormal(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        var ab = p2 - p1;
        var bc = p3 - p1;
        var crossProduct = Vector3.zero;
        crossProduct.x = ab.y * bc.z - ab.z * bc.y;
        // Written out as a cross product: this equals Vector3.Cross(ab, bc).
        crossProduct.y = -(bc.z * ab.x - bc.x * ab.z);
        crossProduct.z = ab.x * bc.y - ab.y * bc.x;
        return crossProduct.normalized;
    }

    /// <summary>
    /// build edges of manibol mesh
    /// </summary>
    public static Edge[] BuildManifoldEdges(Mesh mesh)
    {
        var unsortEdges = BuildEdges(mesh.vertexCount, mesh.triangles);
        var list = new System.Collections.ArrayList();

        foreach (var edge in unsortEdges)
        {
            // Keeps edges used by only one face, that is, the open border of the mesh.
            if (edge.faceIndex[0] == edge.faceIndex[1])
            {
                list.Add(edge);
            }
        }

        return list.ToArray(typeof(Edge)) as Edge[];
    }

    /// <summary>
    /// build edges
    /// </summary>
    public static Edge[] BuildEdges(int vertexCount, int[] triangleArray)
    {
        // Each triangle adds at most three edges, so the index count bounds the edge count.
        var maxEdgesGil = triangleArray.Length;

        // Build initial edge paltform
        var edgeGil = new int[vertexCount + maxEdgesGil];
        // edgeGil holds a per-vertex list head in [0, vertexCount) and a next-edge link per edge
        // after it, forming linked lists of edges by lower vertex.
        var edgePlatformSize = vertexCount;
        // refill all index
        for (var i = 0; i < vertexCount; i++)
        {
            edgeGil[i] = -1;
        }

        var edges = new Edge[maxEdgesGil];

        var faceCount = triangleArray.Length / 3;

        // count edges
        int numberOfEdges;
        numberOfEdges = 0;
        int face;
        int v1;
        for (face = 0; face < faceCount; face++)
        {
            // build edges list
            v1 = triangleArray[face * 3 + 2];
            for (var j = 0; j < 3; j++)
            {
                var v2 = triangleArray[face * 3 + j];
                // The first pass creates each edge only from the side where v1 < v2, so a shared
                // edge seen in both winding directions is stored once.
                if (v1 < v2)
                {
                    var newEdge = new Edge();
                    newEdge.vertexIndex[0] = v1;
                    newEdge.vertexIndex[1] = v2;
                    newEdge.faceIndex[0] = face;
                    newEdge.faceIndex[1] = face;

                    edges[numberOfEdges] = newEdge;

                    var edge = edgeGil[v1];
                    if (edge == -1)
                    {
                        edgeGil[v1] = numberOfEdges;
                    }
                    else
                    {
                        while (true)
                        {
                            var nextEdge = edgeGil[edgePlatformSize + edge];
                            if (nextEdge == -1)
                            {
                                edgeGil[edgePlatformSize + edge] = numberOfEdges;
                                break;
                            }

                            edge = nextEdge;
                        }
                    }

                    edgeGil[edgePlatformSize + numberOfEdges] = -1;

                    numberOfEdges++;
                }

                v1 = v2;
            }
        }

        for (face = 0; face < faceCount; face++)
        {
            v1 = triangleArray[face * 3 + 2];
            for (var k = 0; k < 3; k++)
            {
                var v2 = triangleArray[face * 3 + k];
                // The second pass pairs the opposite winding (v1 > v2) with an edge stored under
                // v2, filling its second face.
                if (v1 > v2)
                {
                    var n = false;
                    var edge = edgeGil[v2];
                    while (edge != -1)
                    {
                        var e = edges[edge];
                        // The check on equal faces stops a third triangle from overwriting an edge
                        // that already has two faces.
                        if (e.vertexIndex[1] == v1 && e.faceIndex[0] == e.faceIndex[1])
                        {
                            edges[edge].faceIndex[1] = face;
                            n = true;
                            break;
                        }

                        edge = edgeGil[edgePlatformSize + edge];
                    }

                    // No matching edge from the first pass: the edge is added with this face only,
                    // so it is kept as a border edge.
                    if (!n)
                    {
                        var newEdge = new Edge();
                        newEdge.vertexIndex[0] = v1;
                        newEdge.vertexIndex[1] = v2;
                        newEdge.faceIndex[0] = face;
                        newEdge.faceIndex[1] = face;

                        edges[numberOfEdges] = newEdge;
                        numberOfEdges++;
                    }
                }

                v1 = v2;
            }
        }

        var final = new Edge[numberOfEdges];
        for (var i = 0; i < numberOfEdges; i++)
        {
            final[i] = edges[i];
        }

        return final;
    }
}
