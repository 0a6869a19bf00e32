// Stand-in for the Unity engine's meshes, colliders and renderers: Mesh, MeshFilter, Collider (ray casts really intersect), BoxCollider, MeshCollider, Renderer, MeshRenderer, Material, Shader.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		int[] _triangles = new int[0];
		Vector2[] _uv = new Vector2[0];

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		public int vertexCount { get { return _vertices.Length; } }
		public int[] triangles
		{
			get { return (int[])_triangles.Clone(); }
			set
			{
				// Unity also rejects an index count that is not a multiple of three; this stub
				// does not check that.
				foreach (int i in value) if (i < 0 || i >= _vertices.Length) { Debug.LogError("Mesh.triangles is out of bounds."); return; }
				// Unity recalculates the bounding volume when triangles are assigned, but this
				// stub leaves bounds unchanged until RecalculateBounds is called.
				_triangles = (int[])value.Clone();
			}
		}
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>Normals and optimization serve only rendering, which the stand-in does not do.</summary>
		public void RecalculateNormals() { }
		public void Optimize() { }

		internal Vector3[] RawVertices { get { return _vertices; } }
		internal int[] RawTriangles { get { return _triangles; } }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// In this stub, mesh returns and sets the same object as sharedMesh, whereas Unity's mesh
		/// getter makes and keeps a copy of the shared mesh on first access.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>Casts the ray against this collider only; false when disabled or on an inactive object.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 localOrigin = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 localDir = toLocal.MultiplyVector(ray.direction);
			if (!LocalRaycast(localOrigin, localDir, out float t, out Vector3 localNormal)) return false;
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Vector3 point = toWorld.MultiplyPoint3x4(localOrigin + localDir * t);
			float distance = Vector3.Distance(ray.origin, point);
			if (distance > maxDistance) return false;
			hitInfo = new RaycastHit { point = point, distance = distance, collider = this, normal = toWorld.MultiplyVector(localNormal).normalized };
			return true;
		}

		/// <summary>In local space: the ray parameter t (origin + dir * t, t &gt;= 0) of the nearest hit.</summary>
		internal virtual bool LocalRaycast(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			t = 0; normal = Vector3.zero;
			return false;
		}

		internal virtual Bounds LocalBounds { get { return new Bounds(); } }

		/// <summary>The world-space box around the collider.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 min = local.min, max = local.max;
				Bounds b = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
				return b;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }

		internal override bool LocalRaycast(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			normal = Vector3.zero;
			if (!LocalBounds.IntersectRay(new Ray(origin, dir), out float d)) { t = 0; return false; }
			// IntersectRay works on the unit direction; convert back to the parameter of dir
			t = d / dir.magnitude;
			Vector3 p = origin + dir * t - center, half = size * 0.5f;
			int axis = 0; float best = -1;
			for (int i = 0; i < 3; i++)
			{
				float closeness = half[i] > 0 ? Math.Abs(p[i]) / half[i] : 0;
				if (closeness > best) { best = closeness; axis = i; }
			}
			normal[axis] = Math.Sign(p[axis]) == 0 ? 1 : Math.Sign(p[axis]);
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override Bounds LocalBounds
		{
			get
			{
				if (sharedMesh == null || sharedMesh.vertexCount == 0) return new Bounds();
				Bounds b = new Bounds(sharedMesh.RawVertices[0], Vector3.zero);
				foreach (Vector3 v in sharedMesh.RawVertices) b.Encapsulate(v);
				return b;
			}
		}

		/// <summary>Nearest triangle hit, from either side.</summary>
		internal override bool LocalRaycast(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			t = float.MaxValue; normal = Vector3.zero;
			if (sharedMesh == null) return false;
			Vector3[] v = sharedMesh.RawVertices;
			int[] tri = sharedMesh.RawTriangles;
			bool hit = false;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
				Vector3 p = Vector3.Cross(dir, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-12f) continue;
				float inv = 1f / det;
				Vector3 s = origin - a;
				float u = Vector3.Dot(s, p) * inv;
				if (u < 0 || u > 1) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float w = Vector3.Dot(dir, q) * inv;
				if (w < 0 || u + w > 1) continue;
				float d = Vector3.Dot(e2, q) * inv;
				if (d < 0 || d >= t) continue;
				t = d; hit = true;
				normal = Vector3.Cross(e1, e2).normalized;
				if (Vector3.Dot(normal, dir) > 0) normal = -normal;
			}
			return hit;
		}
	}

	public class Shader : Object
	{
		Shader(string name) { this.name = name; }
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
		/// <summary>Every shader name is known here, since nothing is drawn.</summary>
		public static Shader Find(string name)
		{
			// Unity returns null for a shader name it does not know, but here any name gets a new
			// shader, cached so the same name returns the same object.
			if (!_shaders.TryGetValue(name, out Shader s)) _shaders[name] = s = new Shader(name);
			return s;
		}
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name;
		}
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		Material[] _materials = new Material[0];
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return _materials.Length > 0 ? _materials[0] : null; } set { _materials = new[] { value }; } }
		/// <summary>The renderer's own copy of its first material, made on first use as the engine does.</summary>
		public Material material
		{
			get
			{
				if (_materials.Length == 0) return null;
				if (!_ownMaterial) { _materials[0] = new Material(_materials[0]) { name = _materials[0].name + " (Instance)" }; _ownMaterial = true; }
				return _materials[0];
			}
			set { sharedMaterial = value; _ownMaterial = true; }
		}
		[NonSerialized] bool _ownMaterial;
	}

	public class MeshRenderer : Renderer { }
}
