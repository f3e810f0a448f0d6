// Stand-in for the game engine's meshes and renderers: plain vertex data, submeshes, combining, no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public class Mesh : Object
	{
		Vector3[] vertexData = new Vector3[0];
		Vector3[] normalData = new Vector3[0];
		Vector2[] uvData = new Vector2[0];
		BoneWeight[] boneWeightData = new BoneWeight[0];
		Matrix4x4[] bindposeData = new Matrix4x4[0];
		List<int[]> subMeshes = new List<int[]> { new int[0] };
		Bounds boundsValue;

		// As in the engine, the array properties hand out and take in copies.
		public Vector3[] vertices { get { return (Vector3[])vertexData.Clone(); } set { vertexData = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])normalData.Clone(); } set { if (Fits(value.Length, "normals")) normalData = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvData.Clone(); } set { if (Fits(value.Length, "uv")) uvData = (Vector2[])value.Clone(); } }
		public BoneWeight[] boneWeights { get { return (BoneWeight[])boneWeightData.Clone(); } set { if (Fits(value.Length, "boneWeights")) boneWeightData = (BoneWeight[])value.Clone(); } }
		public Matrix4x4[] bindposes { get { return (Matrix4x4[])bindposeData.Clone(); } set { bindposeData = (Matrix4x4[])value.Clone(); } }
		public int vertexCount { get { return vertexData.Length; } }
		public Bounds bounds { get { return boundsValue; } set { boundsValue = value; } }

		bool Fits (int length, string what)
		{
			if (length == 0 || length == vertexData.Length) return true;
			Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
			return false;
		}

		public int subMeshCount
		{
			get { return subMeshes.Count; }
			set
			{
				while (subMeshes.Count < value) subMeshes.Add(new int[0]);
				if (value >= 0 && subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value);
			}
		}

		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] s in subMeshes) all.AddRange(s);
				return all.ToArray();
			}
			// Bounds stay as they were here. Unity recalculates them when a triangle array is
			// assigned, so call RecalculateBounds after changing the triangles.
			set { subMeshes = new List<int[]> { (int[])value.Clone() }; }
		}

		public int[] GetTriangles (int submesh)
		{
			if (submesh < 0 || submesh >= subMeshes.Count) throw new IndexOutOfRangeException("Failed getting triangles. Submesh index is out of bounds.");
			return (int[])subMeshes[submesh].Clone();
		}

		public void SetTriangles (int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= subMeshes.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
			// Indices are not checked against the vertex count and bounds are not recalculated
			// here. Unity's SetTriangles does both by default.
			subMeshes[submesh] = (int[])triangles.Clone();
		}

		public void RecalculateBounds ()
		{
			if (vertexData.Length == 0) { boundsValue = new Bounds(); return; }
			Vector3 min = vertexData[0], max = vertexData[0];
			foreach (Vector3 v in vertexData)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			boundsValue = new Bounds();
			boundsValue.SetMinMax(min, max);
		}

		/// <summary>Replaces the data with the instances' vertices (through their matrices) and the chosen submesh of each, in order.
		/// Bone indices are moved past the bind poses of the instances before, whose bind poses are appended.</summary>
		public void CombineMeshes (CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<BoneWeight> weights = new List<BoneWeight>();
			List<Matrix4x4> poses = new List<Matrix4x4>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			bool anyNormals = false, anyUv = false, anyWeights = false;
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null) continue;
				int n = m.vertexData.Length, baseVertex = verts.Count, baseBone = poses.Count;
				anyNormals |= m.normalData.Length == n && n > 0;
				anyUv |= m.uvData.Length == n && n > 0;
				anyWeights |= m.boneWeightData.Length == n && n > 0;
				for (int i = 0; i < n; i++)
				{
					verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(m.vertexData[i]) : m.vertexData[i]);
					Vector3 normal = m.normalData.Length == n ? m.normalData[i] : Vector3.zero;
					norms.Add(useMatrices ? ci.transform.MultiplyVector(normal).normalized : normal);
					uvs.Add(m.uvData.Length == n ? m.uvData[i] : Vector2.zero);
					BoneWeight w = m.boneWeightData.Length == n ? m.boneWeightData[i] : new BoneWeight();
					w.boneIndex0 += baseBone; w.boneIndex1 += baseBone; w.boneIndex2 += baseBone; w.boneIndex3 += baseBone;
					weights.Add(w);
				}
				poses.AddRange(m.bindposeData);
				int[] tris = m.GetTriangles(ci.subMeshIndex);
				for (int i = 0; i < tris.Length; i++) tris[i] += baseVertex;
				if (mergeSubMeshes) merged.AddRange(tris); else subs.Add(tris);
			}
			if (mergeSubMeshes) subs.Add(merged.ToArray());
			vertexData = verts.ToArray();
			normalData = anyNormals ? norms.ToArray() : new Vector3[0];
			uvData = anyUv ? uvs.ToArray() : new Vector2[0];
			boneWeightData = anyWeights ? weights.ToArray() : new BoneWeight[0];
			bindposeData = poses.ToArray();
			subMeshes = subs.Count > 0 ? subs : new List<int[]> { new int[0] };
			RecalculateBounds();
		}

		internal void CopyFrom (Mesh source)
		{
			vertexData = source.vertices;
			normalData = source.normals;
			uvData = source.uv;
			boneWeightData = source.boneWeights;
			bindposeData = source.bindposes;
			subMeshes = new List<int[]>();
			foreach (int[] s in source.subMeshes) subMeshes.Add((int[])s.Clone());
			boundsValue = source.boundsValue;
		}
	}

	public class Renderer : Component
	{
		public int sortingOrder;

		bool enabledValue = true;
		Material[] materialSlots = new Material[0];
		bool instanced;

		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }

		public Material[] sharedMaterials { get { return (Material[])materialSlots.Clone(); } set { materialSlots = (Material[])value.Clone(); instanced = false; } }

		public Material sharedMaterial
		{
			get { return materialSlots.Length > 0 ? materialSlots[0] : null; }
			set { if (materialSlots.Length == 0) materialSlots = new Material[1]; materialSlots[0] = value; instanced = false; }
		}

		// The first use of material(s) gives this renderer its own copies, as the engine does.
		public Material[] materials { get { Instance(); return sharedMaterials; } set { sharedMaterials = value; } }
		public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; } }

		void Instance ()
		{
			if (instanced) return;
			for (int i = 0; i < materialSlots.Length; i++)
				if (materialSlots[i] != null) materialSlots[i] = new Material(materialSlots[i]) { name = materialSlots[i].name + " (Instance)" };
			instanced = true;
		}

		/// <summary>World-space box; a plain renderer is a point at its position. Subclasses override.</summary>
		public Bounds bounds { get { return WorldBounds(); } }

		internal virtual Bounds WorldBounds () { return new Bounds(transform.position, Vector3.zero); }

		/// <summary>The box that holds the eight corners of a local box taken through a matrix.</summary>
		internal static Bounds WorldBox (Bounds local, Matrix4x4 m)
		{
			Vector3 min = local.min, max = local.max, lo = m.MultiplyPoint3x4(min), hi = lo;
			for (int i = 1; i < 8; i++)
			{
				Vector3 p = m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z));
				lo = new Vector3(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y), Mathf.Min(lo.z, p.z));
				hi = new Vector3(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y), Mathf.Max(hi.z, p.z));
			}
			Bounds b = new Bounds();
			b.SetMinMax(lo, hi);
			return b;
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		Transform[] boneSlots = new Transform[0];

		public Mesh sharedMesh;
		public Transform rootBone;
		public bool updateWhenOffscreen;

		public Transform[] bones { get { return (Transform[])boneSlots.Clone(); } set { boneSlots = (Transform[])value.Clone(); } }

		/// <summary>Writes the current shape into mesh; nothing is skinned here, so it is a copy of the shared mesh.</summary>
		public void BakeMesh (Mesh mesh)
		{
			if (sharedMesh != null) mesh.CopyFrom(sharedMesh);
		}

		/// <summary>
		/// The box is the shared mesh's bounds taken through this renderer's own transform.
		/// rootBone, bones and updateWhenOffscreen play no part, unlike Unity, where skinned bounds
		/// are kept relative to the root bone.
		/// </summary>
		internal override Bounds WorldBounds ()
		{
			return sharedMesh != null ? WorldBox(sharedMesh.bounds, transform.localToWorldMatrix) : base.WorldBounds();
		}
	}

	/// <summary>
	/// Cloth has no members and does nothing in this stub. Unity's Cloth component simulates cloth
	/// on a skinned mesh.
	/// </summary>
	public class Cloth : Component { }
}
