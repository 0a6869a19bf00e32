/*
 * Builds simple 2D meshes and mesh colliders at runtime. Circle meshes sample points on a circle
 * in the XY plane and pass them to Triangulator, an ear-clipping triangulator, for the index list.
 * Quad meshes use a fixed two-triangle index list and UV layout. The collider helpers add a
 * MeshCollider to the given object, built either from raw vertices and indices or from an existing
 * mesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Core.Model
{
    public static class MeshHelper
    {
        public static MeshCollider CreateMeshCollider(GameObject gameObject, Vector3[] vertices, int[] triangles, bool isTrigger)
        {
            // Null or too-short input returns null without adding a component, so callers must
            // check the result.
            if (gameObject == null)
                return null;

            // vertices must be a minimum length of 4
            if (vertices == null || vertices.Length < 4)
                return null;

            // triangles must be a minimun length of 5
            if (triangles == null || triangles.Length < 5)
                return null;

            // The mesh gets no bounds or normals here; it only backs the collider.
            Mesh generatedMesh = new Mesh();
            generatedMesh.name = "Polygon Mesh";
            generatedMesh.vertices = vertices;
            generatedMesh.triangles = triangles;

            // A new collider is added on every call, so calling twice on one object leaves two
            // colliders.
            var tempMeshCollider = gameObject.AddComponent<MeshCollider>();
            tempMeshCollider.sharedMesh = generatedMesh;
            tempMeshCollider.isTrigger = isTrigger;

            return tempMeshCollider;
        }

        public static MeshCollider CreateMeshCollider(GameObject gameObject, Mesh mesh, bool isTrigger)
        {
            if (gameObject == null)
                return null;

            var tempMeshCollider = gameObject.AddComponent<MeshCollider>();
            // The given mesh is shared rather than copied, so later edits to it affect the
            // collider.
            tempMeshCollider.sharedMesh = mesh;
            tempMeshCollider.isTrigger = isTrigger;

            return tempMeshCollider;
        }

        public static Mesh CreateCircleMesh(float radius, int numFaces)
        {
            return CreateCircleMesh(radius, numFaces, false);
        }

        public static Mesh CreateCircleMesh(float radius, int numFaces, bool optimize)
        {
            // The point count is the larger of numFaces and radius/numFaces, truncated: radius 100
            // with 8 faces gives max(8, 12) = 12 points, while radius 1 with 8 faces gives 8.
            int subdivision = Mathf.Max(numFaces, (int)(radius / numFaces));

            Vector3[] points = new Vector3[subdivision];
            float x, y, theta;
            for (int i = 0; i < subdivision; ++i)
            {
                // Points are spaced evenly counterclockwise from the positive X axis at z = 0, so
                // the polygon's signed area is positive.
                theta = ((float)i / (float)subdivision) * 2.0f * Mathf.PI;
                x = radius * Mathf.Cos(theta);
                y = radius * Mathf.Sin(theta);

                points[i] = new Vector3(x, y);
            }

            // Triangulator copies the points, so the same array can then be handed to the mesh.
            Triangulator tr = new Triangulator(points);
            int[] indices = tr.Triangulate();

            Mesh circleMesh = new Mesh();
            circleMesh.name = "Circle Mesh";
            circleMesh.vertices = points;
            circleMesh.triangles = indices;
            circleMesh.RecalculateBounds();
            circleMesh.RecalculateNormals();
            if (optimize)
                circleMesh.Optimize();

            return circleMesh;
        }

        public static Mesh CreateQuadMesh(Vector3 topLeft, Vector3 bottomRight)
        {
            return CreateQuadMesh(topLeft, bottomRight, false);
        }

        public static Mesh CreateQuadMesh(Vector3 topLeft, Vector3 bottomRight, bool optimize)
        {
            Mesh rectangleMesh = new Mesh();
            rectangleMesh.name = "Quad Mesh";

            // The vertex order is top-left, top-right, bottom-left, bottom-right; the index list
            // and UVs below depend on it.
            Vector3[] vertices = new Vector3[4]
            {
                new Vector3(topLeft.x, topLeft.y, 0.0f),
                new Vector3(bottomRight.x, topLeft.y, 0.0f),
                new Vector3(topLeft.x, bottomRight.y, 0.0f),
                new Vector3(bottomRight.x, bottomRight.y, 0.0f)
            };
            rectangleMesh.vertices = vertices;

            // Two triangles split along the 1–2 diagonal: (0,1,2) covers top-left, top-right and
            // bottom-left, and (1,3,2) covers the bottom-right half.
            int[] triangles = new int[6] { 0, 1, 2, 1, 3, 2 };
            rectangleMesh.triangles = triangles;

            // UVs map top-left to (0,1) and bottom-right to (1,0), so the whole texture spans the
            // quad.
            Vector2[] uvs = new Vector2[4] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 0), new Vector2(1, 0) };
            rectangleMesh.uv = uvs;

            rectangleMesh.RecalculateNormals();
            rectangleMesh.RecalculateBounds();
            if (optimize)
                rectangleMesh.Optimize();

            return rectangleMesh;
        }

        public static Mesh CreateQuadMesh(Vector3[] vertices)
        {
            return CreateQuadMesh(vertices, false);
        }

        /// <summary>
        /// The array must hold four vertices in top-left, top-right, bottom-left, bottom-right
        /// order to match the fixed indices and UVs.
        /// </summary>
        public static Mesh CreateQuadMesh(Vector3[] vertices, bool optimize)
        {
            Mesh rectangleMesh = new Mesh();
            rectangleMesh.name = "Quad Mesh";
            rectangleMesh.vertices = vertices;

            int[] triangles = new int[6] { 0, 1, 2, 1, 3, 2 };
            rectangleMesh.triangles = triangles;

            Vector2[] uvs = new Vector2[4] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 0), new Vector2(1, 0) };
            rectangleMesh.uv = uvs;

            rectangleMesh.RecalculateNormals();
            rectangleMesh.RecalculateBounds();
            if (optimize)
                rectangleMesh.Optimize();

            return rectangleMesh;
        }
    }

    /// <summary>
    /// Ear-clipping triangulator for a simple polygon in the XY plane; z is ignored.
    /// </summary>
    public struct Triangulator
    {
        private Vector3[] _points;

        public Triangulator(Vector3[] points)
        {
            // The copy keeps later changes to the caller's array out of the triangulation.
            this._points = new Vector3[points.Length];
            points.CopyTo(this._points, 0);
        }

        public int[] Triangulate()
        {
            List<int> indices = new List<int>();

            int n = _points.Length;
            // Fewer than three points give an empty index list.
            if (n < 3)
                return indices.ToArray();

            int[] V = new int[n];
            // V lists the vertices in counterclockwise order: a positive signed area keeps the
            // input order, otherwise it is reversed, e.g. for n = 4 V becomes 3, 2, 1, 0.
            if (Area() > 0)
            {
                for (int v = 0; v < n; v++)
                    V[v] = v;
            }
            else
            {
                for (int v = 0; v < n; v++)
                    V[v] = (n - 1) - v;
            }

            int nv = n;
            // count caps the search: if 2 * nv tries pass without clipping an ear, the loop stops
            // and returns the triangles found so far.
            int count = 2 * nv;

            int m = 0;
            int v2 = nv - 1;
            while (nv > 2)
            {
                if ((count--) <= 0)
                    return indices.ToArray();

                // u, v2 and w are three consecutive positions in V that wrap to 0 at the end; with
                // nv = 4, v2 starts at 3, so the first try is (3, 0, 1).
                int u = v2;
                if (nv <= u)
                    u = 0;
                v2 = u + 1;
                if (nv <= v2)
                    v2 = 0;

                int w = v2 + 1;
                if (nv <= w)
                    w = 0;

                // When the middle vertex is an ear, its triangle is emitted with the original
                // point indices and the vertex is removed from V by shifting the rest left.
                if (Snip(u, v2, w, nv, V))
                {
                    int a = V[u];
                    int b = V[v2];
                    int c = V[w];
                    indices.Add(a);
                    indices.Add(b);
                    indices.Add(c);

                    m++;
                    int s = v2;

                    for (int t = v2 + 1; t < nv; t++)
                    {
                        V[s] = V[t];
                        s++;
                    }

                    nv--;

                    // Clipping an ear resets the retry budget for the smaller polygon.
                    count = 2 * nv;
                }
            }

            // Reversing the whole list also reverses each triple, so every triangle's winding
            // flips.
            indices.Reverse();
            return indices.ToArray();
        }

        /// <summary>
        /// Signed area by the shoelace formula on x and y, positive for counterclockwise order; the
        /// unit square (0,0), (1,0), (1,1), (0,1) sums to 2 and gives 1.
        /// </summary>
        private float Area()
        {
            int n = _points.Length;
            float A = 0.0f;
            for (int p = n - 1, q = 0; q < n; p = q++)
            {
                Vector3 pval = _points[p];
                Vector3 qval = _points[q];
                A += pval.x * qval.y - qval.x * pval.y;
            }

            return A * 0.5f;
        }

        private bool Snip(int u, int v, int w, int n, int[] vertices)
        {
            int p;
            Vector3 pA = _points[vertices[u]];
            Vector3 pB = _points[vertices[v]];
            Vector3 pC = _points[vertices[w]];
            // Rejects the corner when the cross product of AB and AC is below float.Epsilon,
            // meaning a clockwise or collinear turn, which cannot be an ear of a counterclockwise
            // polygon.
            if (float.Epsilon > (((pB.x - pA.x) * (pC.y - pA.y)) - ((pB.y - pA.y) * (pC.x - pA.x))))
                return false;

            // The corner is also rejected if any other remaining vertex lies inside or on its
            // triangle.
            for (p = 0; p < n; p++)
            {
                if ((p == u) || (p == v) || (p == w))
                    continue;

                Vector3 pP = _points[vertices[p]];
                if (InsideTriangle(pA, pB, pC, pP))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// P counts as inside when it lies left of or on all three edges of the counterclockwise
        /// triangle ABC, so points on an edge count as inside.
        /// </summary>
        private bool InsideTriangle(Vector3 A, Vector3 B, Vector3 C, Vector3 P)
        {
            float ax = C.x - B.x, ay = C.y - B.y;
            float bx = A.x - C.x, by = A.y - C.y;
            float cx = B.x - A.x, cy = B.y - A.y;
            float apx = P.x - A.x, apy = P.y - A.y;
            float bpx = P.x - B.x, bpy = P.y - B.y;
            float cpx = P.x - C.x, cpy = P.y - C.y;

            float aCROSSbp = ax * bpy - ay * bpx,
                  cCROSSap = cx * apy - cy * apx,
                  bCROSScp = bx * cpy - by * cpx;

            return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
        }
    }
}
