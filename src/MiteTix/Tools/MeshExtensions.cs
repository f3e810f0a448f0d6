using System.Collections.Generic;
using UnityEngine;

namespace MiteTix.Tools
{
	public static class MeshExtensions
	{
		/// <summary>
		/// Returns a new mesh holding only one submesh of aMesh, with just the vertices its triangles use.
		/// </summary>
		public static Mesh GetSubmesh(this Mesh aMesh, int aSubMeshIndex)
		{
			if (aSubMeshIndex < 0 || aSubMeshIndex >= aMesh.subMeshCount) return null;

			int[] oldTriangles = aMesh.GetTriangles(aSubMeshIndex);
			Vector3[] oldVertices = aMesh.vertices;
			Vector3[] oldNormals = aMesh.normals;
			Vector2[] oldUV = aMesh.uv;
			BoneWeight[] oldBoneWeights = aMesh.boneWeights;

			// Marks the vertices this submesh uses, then numbers them from 0 in their original order.
			// Keeping the order means that when each submesh owns a run of vertices, putting the
			// submeshes back one after another gives the original vertex order, so per-vertex data
			// of the whole mesh (such as its bone weights) still lines up.
			int[] newIndex = new int[oldVertices.Length];
			for (int i = 0; i < newIndex.Length; i++) newIndex[i] = -1;
			foreach (int t in oldTriangles) newIndex[t] = 0;

			List<int> usedVertices = new List<int>();
			for (int i = 0; i < newIndex.Length; i++)
			{
				if (newIndex[i] < 0) continue;
				newIndex[i] = usedVertices.Count;
				usedVertices.Add(i);
			}

			Vector3[] vertices = new Vector3[usedVertices.Count];
			Vector3[] normals = new Vector3[oldNormals.Length == oldVertices.Length ? usedVertices.Count : 0];
			Vector2[] uv = new Vector2[oldUV.Length == oldVertices.Length ? usedVertices.Count : 0];
			BoneWeight[] boneWeights = new BoneWeight[oldBoneWeights.Length == oldVertices.Length ? usedVertices.Count : 0];
			for (int i = 0; i < usedVertices.Count; i++)
			{
				int v = usedVertices[i];
				vertices[i] = oldVertices[v];
				if (normals.Length != 0) normals[i] = oldNormals[v];
				if (uv.Length != 0) uv[i] = oldUV[v];
				if (boneWeights.Length != 0) boneWeights[i] = oldBoneWeights[v];
			}

			int[] triangles = new int[oldTriangles.Length];
			for (int i = 0; i < triangles.Length; i++) triangles[i] = newIndex[oldTriangles[i]];

			Mesh subMesh = new Mesh();
			subMesh.name = aMesh.name + "_Submesh" + aSubMeshIndex;
			subMesh.vertices = vertices;
			subMesh.normals = normals;
			subMesh.uv = uv;
			subMesh.boneWeights = boneWeights;
			// Bind poses belong to the bones, not the vertices, so they are kept whole for the
			// unchanged bone indices.
			subMesh.bindposes = aMesh.bindposes;
			subMesh.triangles = triangles;
			subMesh.RecalculateBounds();

			return subMesh;
		}
	}
}
