/*
 * Checks the core mesh builders, the Triangulator, Orientation3D interpolation,
 * MathHelper.EulerWrap and the vector randomizing extensions against hand-worked shapes and
 * numbers. Float results are compared to a few decimal places.
 */
using Teldelix.Core.Math;
using Teldelix.Core.Model;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class MeshAndMathTests : CoreTestBase
	{
		[Fact]
		public void QuadCircleAndPolygonMeshesCoverTheirShapes()
		{
			Mesh quad = MeshHelper.CreateQuadMesh(new Vector3(-1f, 1f, 0f), new Vector3(1f, -1f, 0f));
			// Corners come out top-left, top-right, bottom-left, bottom-right, and triangles 0,1,2
			// and 1,3,2 share the 1 to 2 diagonal.
			Assert.Equal(new[] { new Vector3(-1f, 1f, 0f), new Vector3(1f, 1f, 0f), new Vector3(-1f, -1f, 0f), new Vector3(1f, -1f, 0f) }, quad.vertices);
			Assert.Equal(new[] { 0, 1, 2, 1, 3, 2 }, quad.triangles);
			Assert.Equal(new Vector3(2f, 2f, 0f), quad.bounds.size);

			Mesh circle = MeshHelper.CreateCircleMesh(1f, 16);
			Assert.Equal(16, circle.vertices.Length);
			// Sixteen rim vertices with no centre vertex, so the fan has 16 - 2 = 14 triangles.
			Assert.Equal(14 * 3, circle.triangles.Length);
			foreach (Vector3 vertex in circle.vertices)
				Assert.Equal(1f, vertex.magnitude, 4);

			// An L shape: its triangles cover its area of 3, so the notch at its top right stays open.
			Vector3[] outline = { new Vector3(0f, 0f), new Vector3(2f, 0f), new Vector3(2f, 1f), new Vector3(1f, 1f), new Vector3(1f, 2f), new Vector3(0f, 2f) };
			int[] triangles = new Triangulator(outline).Triangulate();
			// A simple polygon of n corners splits into n - 2 triangles: 6 - 2 = 4.
			Assert.Equal(4 * 3, triangles.Length);
			float area = 0f;
			for (int i = 0; i < triangles.Length; i += 3)
			{
				Vector3 a = outline[triangles[i]], b = outline[triangles[i + 1]], c = outline[triangles[i + 2]];
				// Half the absolute cross product of two edges is the triangle's area.
				area += System.Math.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2f;
			}
			Assert.Equal(3f, area, 3);
		}

		[Fact]
		public void OrientationsAndAnglesInterpolate()
		{
			Orientation3D from = new Orientation3D(Vector3.zero, Quaternion.identity);
			Orientation3D to = new Orientation3D(new Vector3(10f, 0f, 4f), Quaternion.Euler(0f, 90f, 0f));
			Orientation3D half = Orientation3D.Lerp(from, to, 0.5f);
			Assert.Equal(new Vector3(5f, 0f, 2f), half.position);
			Assert.Equal(45f, half.rotation.eulerAngles.y, 1);
			Orientation3D beyond = new Orientation3D();
			// A t of 3 is clamped to 1, so the result lands on the target.
			Orientation3D.Lerp(from, to, 3f, ref beyond);
			Assert.Equal(to.position, beyond.position);
			Assert.Equal(90f, beyond.rotation.eulerAngles.y, 1);

			GameObject parent = new GameObject("Parent");
			parent.transform.position = new Vector3(1f, 0f, 0f);
			GameObject child = new GameObject("Child");
			child.transform.parent = parent.transform;
			child.transform.localPosition = new Vector3(0f, 2f, 0f);
			Assert.Equal(new Vector3(1f, 2f, 0f), Orientation3D.FromTransform(child.transform).position);

			Assert.Equal(45f, MathHelper.EulerWrap(0f, 90f, 0.5f), 3);
			// From 350 to 10 is a 20-degree step across 0, so halfway is 360 rather than 180; the
			// reverse gives 0.
			Assert.Equal(360f, MathHelper.EulerWrap(350f, 10f, 0.5f), 3);
			Assert.Equal(0f, MathHelper.EulerWrap(10f, 350f, 0.5f), 3);
			// From 170 to -170 the short way passes 180, so the midpoint is 180.
			Assert.Equal(180f, MathHelper.EulerWrap(170f, -170f, 0.5f), 3);
		}

		[Fact]
		public void RandomizedVectorsChangeTheCallersVector()
		{
			Vector2 flat = Vector2.zero, unitFlat = Vector2.zero;
			Vector3 space = Vector3.zero, unitSpace = Vector3.zero, planar = Vector3.zero;
			flat.Randomize();
			unitFlat.Randomize(true);
			space.Randomize();
			unitSpace.Randomize(true);
			// With argument 1 the unit vector lies in the x-z plane, as the y check shows.
			planar.ConvertToRandomPlaneUnitVector(1);
			Assert.NotEqual(Vector2.zero, flat);
			Assert.NotEqual(Vector3.zero, space);
			Assert.Equal(1f, unitFlat.magnitude, 4);
			Assert.Equal(1f, unitSpace.magnitude, 4);
			Assert.Equal(1f, planar.magnitude, 4);
			Assert.Equal(0f, planar.y);
		}
	}
}
