/*
 * Merges a character's skinned meshes into one skinned mesh under a new child object, and packs
 * their diffuse, normal and metallic textures into three atlases shared by one Standard material.
 * Initialize finds the armature, master bone and Animator, records each bone's rest pose and loads
 * the default normal maps; it must run before BeginCombineMeshes. BeginCombineMeshes deletes
 * earlier results, picks the renderers and a default normal map, then calls CombineMeshes.
 * CombineMeshes bakes each submesh in the rest pose, merges them, and rewrites UVs into the atlas
 * rectangles. DisassembleMesh turns the source renderers back on and removes the combined object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MiteTix.Tools;
using UnityEngine.Events;

namespace MiteTix.RPGCharacter
{
	public class CombineSkinMeshesTextureAtlas : MonoBehaviour
	{
		/// <summary>
		/// When true, each instance transform carries mesh vertices into this object's local space;
		/// when false the matrices are multiplied in the opposite order.
		/// </summary>
		public bool invertMatrix = true;

		[Header("Character Name")]
		public string saveName = "MyCharacterName";

		[Header("Animation Info")]
		public GameObject armature;
		public GameObject masterBone;
		public Animator anim;
		public AnimatorCullingMode animCullingMode;
		[Tooltip("When enabled, Skinned Meshes containing a Cloth Component such as robes or a cape will not be combined as to retain their Cloth physics.")]
		public bool excludeClothMeshes = false;

		[Header("Texture Atlasing")]
		public TextureAtlasSize textureAtlasSize = TextureAtlasSize.x1024;
		public bool isMipMap = true;
		[HideInInspector]
		public TextureFormat textureFormat = TextureFormat.RGBA32;

		[Header("Meshes")]
		[Tooltip("When combing meshes (if meshes are not manually assigned) only search for immediate children, ignoring meshes which may be stored as children of children and within the character's armature.")]
		public bool combineImmediateChildrenOnly = true;

		[Header("Bones")]
		[SerializeField]
		List<Vector3> defaultBonePositions = new List<Vector3>();
		[SerializeField]
		List<Quaternion> defaultBoneRotations = new List<Quaternion>();
		[SerializeField]
		List<Transform> myBones = new List<Transform>();

		/// <summary>
		/// Rebuilt on every combine: each renderer's bones, its weights and one CombineInstance per
		/// submesh, appended in renderer order.
		/// </summary>
		List<Transform> bones = new List<Transform>();
		List<BoneWeight> boneWeights = new List<BoneWeight>();
		List<CombineInstance> combineInstances = new List<CombineInstance>();

		[SerializeField]
		[HideInInspector]
		public GameObject myCombinedMesh;
		[SerializeField]
		SkinnedMeshRenderer[] mySkinnedMeshes;

		[Header("Textures")]
		public List<Texture2D> texturesDiffuse = new List<Texture2D>();
		public List<Texture2D> texturesNormals = new List<Texture2D>();
		public List<Texture2D> texturesMetallic = new List<Texture2D>();

		/// <summary>
		/// Filled by Initialize with six default normal maps, indexed 0 to 5 from 64 up to 2048
		/// pixels, matching the order of TextureAtlasSize.
		/// </summary>
		public List<Texture2D> defaultNormsList = new List<Texture2D>();
		Texture2D defaultNorms;

		[HideInInspector]
		public Texture2D diffuseAtlas;
		[HideInInspector]
		public Texture2D normalsAtlas;
		[HideInInspector]
		public Texture2D specularAtlas;

		[Header("Buttons")]
		public bool displayHiddenButtons = false;

		private bool initiallized;

		public enum TextureAtlasSize { x64 = 64, x128 = 128, x256 = 256, x512 = 512, x1024 = 1024, x2048 = 2048 };

		/// <summary>
		/// Runs once per instance; the flag stops later calls from rebuilding the rest-pose lists.
		/// </summary>
		public void Initialize()
		{
			if (!initiallized)
			{
				foreach (Transform child in transform)
				{
					if (child.gameObject.name == "Armature")
					{
						armature = child.gameObject;
						break;
					}
				}

				// Uses the armature's first child as the master bone only when it is named
				// "Master" and none was assigned.
				if (!masterBone && armature && armature.transform.GetChild(0).gameObject.name == "Master") masterBone = armature.transform.GetChild(0).gameObject;

				if (!armature) Debug.LogWarning("Armature not found! Please assign an Armature!");

				if (GetComponent<Animator>()) anim = GetComponent<Animator>();
				else Debug.LogWarning("Animator not found! Please assign an Animator Component.");

				// The rest pose holds, in order, the armature, the master bone if present, then
				// the bones of the first SkinnedMeshRenderer found under this object.
				myBones.Clear();
				defaultBonePositions.Clear();
				defaultBoneRotations.Clear();

				myBones.Add(armature.transform);
				defaultBonePositions.Add(armature.transform.localPosition);
				defaultBoneRotations.Add(armature.transform.localRotation);

				if (masterBone)
				{
					myBones.Add(masterBone.transform);
					defaultBonePositions.Add(masterBone.transform.localPosition);
					defaultBoneRotations.Add(masterBone.transform.localRotation);
				}

				foreach (Transform b in GetComponentsInChildren<SkinnedMeshRenderer>()[0].bones)
				{
					defaultBonePositions.Add(b.localPosition);
					defaultBoneRotations.Add(b.localRotation);
					myBones.Add(b);
				}

				defaultNormsList.Clear();
				defaultNormsList.Add((Texture2D)UnityEngine.Resources.Load("DefaultTextures/Default_NormalMap_64"));
				defaultNormsList.Add((Texture2D)UnityEngine.Resources.Load("DefaultTextures/Default_NormalMap_128"));
				defaultNormsList.Add((Texture2D)UnityEngine.Resources.Load("DefaultTextures/Default_NormalMap_256"));
				defaultNormsList.Add((Texture2D)UnityEngine.Resources.Load("DefaultTextures/Default_NormalMap_512"));
				defaultNormsList.Add((Texture2D)UnityEngine.Resources.Load("DefaultTextures/Default_NormalMap_1024"));
				defaultNormsList.Add((Texture2D)UnityEngine.Resources.Load("DefaultTextures/Default_NormalMap_2048"));
				initiallized = true;
			}
		}

		/// <summary>
		/// Only in edit mode: rebuilds myBones from the current pose, so the character should be in
		/// its default pose when called.
		/// </summary>
		public void RecalculateBones()
		{
			if (!Application.isPlaying)
			{
				myBones.Clear();

				myBones.Add(armature.transform);
				defaultBonePositions.Add(armature.transform.localPosition);
				defaultBoneRotations.Add(armature.transform.localRotation);

				if (masterBone)
				{
					myBones.Add(masterBone.transform);
					defaultBonePositions.Add(masterBone.transform.localPosition);
					defaultBoneRotations.Add(masterBone.transform.localRotation);
				}

				foreach (Transform b in GetComponentsInChildren<SkinnedMeshRenderer>()[0].bones)
				{
					defaultBonePositions.Add(b.localPosition);
					defaultBoneRotations.Add(b.localRotation);
					myBones.Add(b);
				}

				// The position and rotation lists end up rebuilt from myBones alone, so index i
				// matches myBones[i].
				defaultBonePositions.Clear();
				defaultBoneRotations.Clear();

				foreach (Transform b in myBones)
				{
					defaultBonePositions.Add(b.localPosition);
					defaultBoneRotations.Add(b.localRotation);
				}

			}
			else
			{
				Debug.LogError("Recalculating bones should only be done in the Editor while the character is in a default T-pose!");
			}
		}

		/// <summary>
		/// Begins combining the character meshes, but not the animation portion. Instead, the function will reset bone positions and then call the combine mesh function.
		/// </summary>
		public void BeginCombineMeshes()
		{
			bones.Clear();
			boneWeights.Clear();
			combineInstances.Clear();

			// Destroys the texture copies from the last combine before clearing the lists, so
			// repeated combines do not keep old copies alive.
			texturesDiffuse.ForEach(DestroyImmediate);
			texturesNormals.ForEach(DestroyImmediate);
			texturesMetallic.ForEach(DestroyImmediate);
			texturesDiffuse.Clear();
			texturesNormals.Clear();
			texturesMetallic.Clear();

			// Removes the previous combined object and atlases, so each call starts clean.
			if (myCombinedMesh) DestroyImmediate(myCombinedMesh);
			if (diffuseAtlas) DestroyImmediate(diffuseAtlas);
			if (normalsAtlas) DestroyImmediate(normalsAtlas);
			if (specularAtlas) DestroyImmediate(specularAtlas);

			// CombineMeshes hides every renderer it merges; they are shown again here so a new
			// search, which skips inactive objects, can find them.
			if (mySkinnedMeshes != null && mySkinnedMeshes.Length != 0)
			{
				foreach (SkinnedMeshRenderer s in mySkinnedMeshes)
				{
					s.gameObject.SetActive(true);
				}
			}

			if (mySkinnedMeshes == null || mySkinnedMeshes.Length == 0)
			{
				if (combineImmediateChildrenOnly)
				{
					List<Transform> immediateChildren = new List<Transform>();
					for (int i = 0; i < transform.childCount; i++)
					{
						immediateChildren.Add(transform.GetChild(i).transform);
					}

					List<SkinnedMeshRenderer> immediateMeshes = new List<SkinnedMeshRenderer>();

					foreach (Transform t in immediateChildren)
					{
						if (t.gameObject.activeSelf)
						{
							if (t.GetComponent<SkinnedMeshRenderer>())
							{
								// Together the two branches add every mesh when excludeClothMeshes
								// is false, and only meshes without a Cloth component when it is
								// true.
								if (!t.GetComponent<Cloth>() && excludeClothMeshes)
								{
									immediateMeshes.Add(t.GetComponent<SkinnedMeshRenderer>());
								}
								else if (!excludeClothMeshes)
								{
									immediateMeshes.Add(t.GetComponent<SkinnedMeshRenderer>());
								}
							}
						}
					}
					mySkinnedMeshes = immediateMeshes.ToArray();
				}
				else
				{
					// Searches the whole hierarchy, armature included; results are then filtered
					// by the same active and Cloth rules.
					mySkinnedMeshes = GetComponentsInChildren<SkinnedMeshRenderer>();
					List<SkinnedMeshRenderer> temp = new List<SkinnedMeshRenderer>();
					foreach (SkinnedMeshRenderer s in mySkinnedMeshes)
					{
						if (s.gameObject.activeSelf)
						{
							if (!s.GetComponent<Cloth>() && excludeClothMeshes)
							{
								temp.Add(s);
							}
							else if (!excludeClothMeshes)
							{
								temp.Add(s);
							}
						}
					}
					mySkinnedMeshes = temp.ToArray();
				}
			}

			// Position and rotation are set while the object has no parent, so localRotation
			// equals world rotation; assigning the parent afterwards keeps that world pose, lining
			// the object up with this root.
			myCombinedMesh = new GameObject("MyCombinedMesh");
			myCombinedMesh.transform.position = transform.position;
			myCombinedMesh.transform.localRotation = transform.rotation;
			myCombinedMesh.transform.parent = transform;

			// Picks the default normal map the same size as the atlas; needs defaultNormsList
			// filled by Initialize.
			switch (textureAtlasSize)
			{
				case TextureAtlasSize.x64:
					defaultNorms = defaultNormsList[0];
					break;
				case TextureAtlasSize.x128:
					defaultNorms = defaultNormsList[1];
					break;
				case TextureAtlasSize.x256:
					defaultNorms = defaultNormsList[2];
					break;
				case TextureAtlasSize.x512:
					defaultNorms = defaultNormsList[3];
					break;
				case TextureAtlasSize.x1024:
					defaultNorms = defaultNormsList[4];
					break;
				case TextureAtlasSize.x2048:
					defaultNorms = defaultNormsList[5];
					break;
				default:
					defaultNorms = defaultNormsList[5];
					break;
			}

			CombineMeshes();
		}

        /// <summary>
        /// Expects BeginCombineMeshes to have cleared the working lists and set mySkinnedMeshes and
        /// defaultNorms.
        /// </summary>
        public void CombineMeshes()
		{
			//These arrays are used to update the UVMap of the combined meshes vertices to compensate for the combined texture atlas
			int matCount = 0;
			foreach (SkinnedMeshRenderer s in mySkinnedMeshes)
			{
				// The total submesh count equals the number of combine instances, one slot per
				// submesh in numVertsInMat.
				matCount += s.sharedMesh.subMeshCount;
			}
			int[] numVertsInMat = new int[matCount];

			int meshProccessedCount = 0;
			//Add all of the textures of the skinned mesh renderers to a texture array.
			foreach (SkinnedMeshRenderer meshRend in mySkinnedMeshes)
			{
				// Index in the combined bone list where this renderer's bones begin; for example,
				// with 30 bones already added, this renderer's bone 0 becomes 30.
				int firstBone = bones.Count;
				foreach (Transform b in meshRend.bones)
				{
					bones.Add(b);
				}
				// Weights are copied with their bone indices moved past the bones of the earlier
				// renderers, so they point at this renderer's bones in the combined bone list.
				foreach (BoneWeight b in meshRend.sharedMesh.boneWeights)
				{
					BoneWeight w = b;
					w.boneIndex0 += firstBone; w.boneIndex1 += firstBone; w.boneIndex2 += firstBone; w.boneIndex3 += firstBone;
					boneWeights.Add(w);
				}
				for (int subMesh = 0; subMesh < meshRend.sharedMesh.subMeshCount; subMesh++)
				{
					CombineInstance ci = new CombineInstance();

					// Material i is read for submesh i, so each renderer needs at least as many
					// materials as submeshes.
					Material sm = meshRend.sharedMaterials[subMesh];

					if (sm.mainTexture)
					{
						Texture2D oldTex = (Texture2D)sm.mainTexture;
						// Each texture is copied pixel by pixel into a new texture in
						// textureFormat; GetPixels needs the source to be readable.
						Texture2D tempTexDiff = new Texture2D(oldTex.width, oldTex.height, textureFormat, isMipMap);
						tempTexDiff.SetPixels(0, 0, oldTex.width, oldTex.height, oldTex.GetPixels());
						texturesDiffuse.Add(tempTexDiff);
					}
					else Debug.LogError(meshRend.name + " " + sm.name + " does not contain a diffuse texture! Atlasing will fail!");

					if (sm.HasProperty("_BumpMap") && sm.GetTexture("_BumpMap"))
					{
						Texture2D oldTex = (Texture2D)sm.GetTexture("_BumpMap");
						Texture2D tempTexNorm = new Texture2D(oldTex.width, oldTex.height, textureFormat, isMipMap);
						tempTexNorm.SetPixels(0, 0, oldTex.width, oldTex.height, oldTex.GetPixels());
						texturesNormals.Add(tempTexNorm);
					}
					else Debug.LogError(meshRend.name + " " + sm.name + " does not contain a normal map texture! Atlasing will fail!");

					if (sm.HasProperty("_MetallicGlossMap") && sm.GetTexture("_MetallicGlossMap"))
					{
						Texture2D oldTex = (Texture2D)sm.GetTexture("_MetallicGlossMap");
						Texture2D tempTexMetallic = new Texture2D(oldTex.width, oldTex.height, textureFormat, isMipMap);
						tempTexMetallic.SetPixels(0, 0, oldTex.width, oldTex.height, oldTex.GetPixels());
						texturesMetallic.Add(tempTexMetallic);
					}
					else Debug.LogError(meshRend.name + " " + sm.name + " does not contain a metallic/specular texture! Atlasing will fail!");

					// Restores every recorded bone to its rest pose before baking, so the baked
					// vertices do not depend on the current animation frame.
					for (int b = 0; b < myBones.Count; b++)
					{
						myBones[b].transform.localPosition = defaultBonePositions[b];
						myBones[b].transform.localRotation = defaultBoneRotations[b];
					}

					// BakeMesh writes the current skinned pose into a copy, leaving the shared
					// mesh unchanged; the copy is destroyed once the submesh is stored.
					Mesh mesh = Instantiate(meshRend.sharedMesh);
					meshRend.BakeMesh(mesh);

					ci.mesh = mesh.GetSubmesh(subMesh);
					ci.subMeshIndex = 0;

					// The vertex count per instance, in combine order, tells the UV pass below
					// which vertex range belongs to which packed texture.
					numVertsInMat[meshProccessedCount] = ci.mesh.vertices.Length;

					// With invertMatrix (the default) the instance transform takes the mesh into the
					// root's space: the root's world-to-local matrix times the mesh's local-to-world
					// matrix. Without it, the two are multiplied the other way round.
					if (invertMatrix) ci.transform = transform.worldToLocalMatrix * meshRend.transform.localToWorldMatrix;
					else ci.transform = meshRend.transform.localToWorldMatrix * transform.worldToLocalMatrix;

					combineInstances.Add(ci);

					meshProccessedCount++;

					DestroyImmediate(mesh);
				}
				meshRend.gameObject.SetActive(false);
			}

			// Each bind pose maps from this root's local space into the bone's local space,
			// matching the root-space vertices of the combined mesh.
			List<Matrix4x4> bindposes = new List<Matrix4x4>();
			for (int i = 0; i < bones.Count; i++)
			{
				// Builds one bind pose per bone in the same order as the bones list, so the moved
				// bone indices in the copied weights point at matching entries.
				bindposes.Add(bones[i].worldToLocalMatrix * transform.localToWorldMatrix);
			}

			SkinnedMeshRenderer smr = myCombinedMesh.gameObject.AddComponent<SkinnedMeshRenderer>();
			smr.sharedMesh = new Mesh();
            // Merging submeshes and applying the matrices gives one submesh whose vertices follow
            // the order of combineInstances.
            smr.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);

            // Keeps bounds updated while off screen, so the combined renderer is not culled by
            // stale bounds.
            smr.updateWhenOffscreen = true;

			diffuseAtlas = new Texture2D((int)textureAtlasSize, (int)textureAtlasSize, textureFormat, isMipMap);
			// No padding, largest size capped at the atlas size; the rects come back in 0 to 1
			// atlas coordinates, in the same order as texturesDiffuse.
			Rect[] rects = diffuseAtlas.PackTextures(texturesDiffuse.ToArray(), 0, (int)textureAtlasSize);
			// The normals atlas starts as a copy of the default normal map so the loaded resource
			// is not changed by packing.
			normalsAtlas = Instantiate(defaultNorms);
			normalsAtlas.PackTextures(texturesNormals.ToArray(), 0, (int)textureAtlasSize);
			specularAtlas = new Texture2D((int)textureAtlasSize, (int)textureAtlasSize, textureFormat, isMipMap);
			specularAtlas.PackTextures(texturesMetallic.ToArray(), 0, (int)textureAtlasSize);

			//UVMap correction to account for the texture atlas combination:
			//Get the UV Map of the combined mesh.
			Vector2[] uv = smr.sharedMesh.uv;
			//Create a new vector2 array for the corrected values.
			Vector2[] uvNew = new Vector2[uv.Length];

			// texIterator is the current instance and texTotalVertCompare the number of vertices
			// in earlier instances; the UV pass assumes one diffuse texture per submesh, so the
			// rect index matches the instance index.
			int texIterator = 0;
			int texTotalVertCompare = 0;

			//Loop through all of the vertices from the combined mesh.
			for (int i = 0; i < uvNew.Length; i++)
			{
				// Moves to the next instance once i passes the current range; with counts {100,
				// 50}, vertices 0 to 99 use rects[0] and 100 to 149 use rects[1].
				if (i >= numVertsInMat[texIterator] + texTotalVertCompare)
				{
					texTotalVertCompare += numVertsInMat[texIterator];
					texIterator++;
				}

				// Maps the old 0 to 1 UV into the texture's rect; for a rect from x 0.5 to 1 and
				// uv.x 0.2, the new x is 0.5 + 0.2 × 0.5 = 0.6.
				uvNew[i].x = Mathf.Lerp(rects[texIterator].x, rects[texIterator].xMax, uv[i].x);
				uvNew[i].y = Mathf.Lerp(rects[texIterator].y, rects[texIterator].yMax, uv[i].y);
			}

			//APPY MATERIAL PROPERTIES TO ATLASED MESH:
			Material combinedMaterial = new Material(Shader.Find("Standard"));
			// Cutout blend mode is set through the helper and _Mode is also set to 1.
			StandardShaderUtils.ChangeRenderMode(combinedMaterial, StandardShaderUtils.BlendMode.Cutout);
			combinedMaterial.SetFloat("_Mode", 1.0f);
			combinedMaterial.mainTexture = diffuseAtlas;
			combinedMaterial.SetTexture("_BumpMap", normalsAtlas);
			combinedMaterial.SetTexture("_MetallicGlossMap", specularAtlas);

			smr.sharedMesh.uv = uvNew;
			smr.sharedMaterial = combinedMaterial;
			// Bones, weights and bind poses all use the combined bone order built above, so they
			// must be assigned together.
			smr.bones = bones.ToArray();
			smr.sharedMesh.boneWeights = boneWeights.ToArray();
			smr.sharedMesh.bindposes = bindposes.ToArray();
			smr.sharedMesh.RecalculateBounds();

			if (anim) anim.cullingMode = animCullingMode;

			Debug.Log("SkinedMeshes combined.");
		}

		/// <summary>
		/// Undoes a combine: shows the source renderers, destroys the combined object and the
		/// texture copies, and empties mySkinnedMeshes so the next combine searches the children
		/// again.
		/// </summary>
		public void DisassembleMesh()
		{
			if (mySkinnedMeshes != null && mySkinnedMeshes.Length != 0)
			{
				foreach (SkinnedMeshRenderer s in mySkinnedMeshes)
				{
					s.gameObject.SetActive(true);
				}
			}
			if (myCombinedMesh)
			{
				DestroyImmediate(myCombinedMesh);
				myCombinedMesh = null;
				Debug.Log("MyCombinedMesh disassembled.");
			}
			bones.Clear();
			boneWeights.Clear();
			combineInstances.Clear();

			texturesDiffuse.ForEach(DestroyImmediate);
			texturesNormals.ForEach(DestroyImmediate);
			texturesMetallic.ForEach(DestroyImmediate);
			texturesDiffuse.Clear();
			texturesNormals.Clear();
			texturesMetallic.Clear();

			System.Array.Clear(mySkinnedMeshes, 0, mySkinnedMeshes.Length);
			mySkinnedMeshes = new SkinnedMeshRenderer[0];
		}
	}
}
