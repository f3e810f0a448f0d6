/*
 * Drives the Character scene's CombineSkinMeshesTextureAtlas with key taps (i, c, r, d, and x and
 * o between combines) and checks its result: private bone lists read by reflection, the combined
 * mesh's order, UVs, bones and bind poses against the sources and the diffuse atlas, and the
 * material it builds. Each test calls StartCharacter first, which sets the game and combiner
 * fields the helpers share. Two tests cover MTR_Control instead: the GUI button switching
 * animation and ragdoll, the walk into the trap, and mouse look on the camera.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MiteTix.RPGCharacter;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class CharacterTests : GameTest
	{
		Game game;
		CombineSkinMeshesTextureAtlas combiner;

		void StartCharacter ()
		{
			game = Start("Character");
			combiner = Find("Character").GetComponent<CombineSkinMeshesTextureAtlas>();
		}

		/// <summary>
		/// Runs 0.05 seconds after the tap so the key is handled before the next check.
		/// </summary>
		void Press (string key) { game.Do("tap=" + key); game.Run(0.05f); }

		/// <summary>
		/// Reads a private instance field by name; a wrong name gives null from GetField and so a
		/// NullReferenceException, a wrong T an InvalidCastException.
		/// </summary>
		T Field<T> (string name) { return (T)typeof(CombineSkinMeshesTextureAtlas).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(combiner); }

		/// <summary>
		/// Includes inactive children, since combined sources are deactivated.
		/// </summary>
		static SkinnedMeshRenderer Skinned (string name) { return Find("Character").GetComponentsInChildren<SkinnedMeshRenderer>(true).First(s => s.name == name); }

		/// <summary>The combined mesh holds the sources' submeshes in order, and each one's UVs, drawn from the diffuse atlas, show
		/// that submesh's own colour: they lie inside its atlas rect.</summary>
		void AssertCombined (params string[] sources)
		{
			SkinnedMeshRenderer combined = combiner.myCombinedMesh.GetComponent<SkinnedMeshRenderer>();
			Vector2[] uv = combined.sharedMesh.uv;
			Color[] atlas = combiner.diffuseAtlas.GetPixels();
			int w = combiner.diffuseAtlas.width, h = combiner.diffuseAtlas.height, start = 0;
			foreach (SkinnedMeshRenderer s in sources.Select(Skinned))
			{
				Assert.False(s.gameObject.activeSelf);
				for (int sub = 0; sub < s.sharedMesh.subMeshCount; sub++)
				{
					// A submesh's vertex count is taken as its distinct triangle indices, and the
					// combined UVs are read in that order, source after source.
					int n = s.sharedMesh.GetTriangles(sub).Distinct().Count();
					// Each source texture is taken as one colour, read from its first pixel.
					Color colour = ((Texture2D)s.sharedMaterials[sub].mainTexture).GetPixels()[0];
					Vector2 centre = uv.Skip(start).Take(n).Aggregate(Vector2.zero, (a, b) => a + b) / n;
					for (int v = start; v < start + n; v++)
					{
						// Each UV is pulled 5% towards its submesh's centre so sampling at a
						// rect's edge does not land in a neighbour. Example: in a 64 × 64 atlas, p
						// (0.5, 0.25) reads row 16, column 32, index 16 × 64 + 32 = 1056.
						Vector2 p = Vector2.Lerp(uv[v], centre, 0.05f);
						Assert.Equal(colour, atlas[(int)(p.y * h) * w + (int)(p.x * w)]);
					}
					start += n;
				}
			}
			Assert.Equal(start, uv.Length);
			Assert.Equal(combined.bones.Length, combined.sharedMesh.bindposes.Length);
		}

		[Fact]
		public void InitializeCombineRecalculateAndDisassemble ()
		{
			StartCharacter();
			Press("i");
			Assert.Equal("Armature", combiner.armature.name);
			Assert.Equal("Master", combiner.masterBone.name);
			List<Transform> bones = Field<List<Transform>>("myBones");
			Assert.Equal(new[] { "Armature", "Master", "Spine", "Head", "ArmL", "ArmR" }, bones.Select(b => b.name));
			Assert.Equal(bones.Select(b => b.localPosition), Field<List<Vector3>>("defaultBonePositions"));
			Assert.Equal(bones.Select(b => b.localRotation), Field<List<Quaternion>>("defaultBoneRotations"));

			Press("c");
			AssertCombined("Body", "Head", "Cape");
			Assert.True(Skinned("Pouch").gameObject.activeInHierarchy);
			// The combined renderer holds 12 bones, twice the six in myBones.
			Assert.Equal(12, combiner.myCombinedMesh.GetComponent<SkinnedMeshRenderer>().bones.Length);
			Material m = combiner.myCombinedMesh.GetComponent<SkinnedMeshRenderer>().sharedMaterial;
			// Standard shader set to cutout: mode 1, the alpha-test keyword and the AlphaTest
			// queue 2450.
			Assert.Equal("Standard", m.shader.name);
			Assert.True(m.IsKeywordEnabled("_ALPHATEST_ON"));
			Assert.Equal(2450, m.renderQueue);
			Assert.Equal(1f, m.GetFloat("_Mode"));
			Assert.Same(combiner.diffuseAtlas, m.mainTexture);
			Assert.Same(combiner.normalsAtlas, m.GetTexture("_BumpMap"));
			Assert.Same(combiner.specularAtlas, m.GetTexture("_MetallicGlossMap"));
			Assert.Contains("SkinedMeshes combined.", EngineHost.LogLines);

			Press("r");
			Assert.Contains("Error: Recalculating bones should only be done in the Editor while the character is in a default T-pose!", EngineHost.LogLines);

			Press("d");
			Assert.Null(combiner.myCombinedMesh);
			// The combined object is destroyed, not just hidden, and the sources return.
			Assert.DoesNotContain(EngineHost.Objects, g => g.name == "MyCombinedMesh");
			Assert.All(new[] { "Body", "Head", "Cape" }, s => Assert.True(Skinned(s).gameObject.activeInHierarchy));
			Assert.Contains("MyCombinedMesh disassembled.", EngineHost.LogLines);
			NoExceptions();
		}

		[Fact]
		public void ACombineKeepsItsMeshesUntilDisassembledThenSearchesByTheOptions ()
		{
			StartCharacter();
			Press("i");
			Press("x");
			Press("c");
			AssertCombined("Body", "Head");
			Assert.True(Skinned("Cape").gameObject.activeSelf);

			// A second combine reuses the kept list whatever the options say now.
			Press("o");
			Press("x");
			Press("c");
			AssertCombined("Body", "Head");
			Assert.Single(EngineHost.Objects, g => g.name == "MyCombinedMesh");

			// After disassembling, all children are searched (the inactive helmet is not), cloth left out; a small atlas scales the
			// textures down and starts its normal atlas from the matching default normal map.
			Press("d");
			Press("x");
			combiner.textureAtlasSize = CombineSkinMeshesTextureAtlas.TextureAtlasSize.x64;
			Press("c");
			AssertCombined("Body", "Head", "Pouch");
			Assert.True(Skinned("Cape").gameObject.activeSelf);
			Assert.False(Skinned("Helmet").gameObject.activeSelf);
			// (Clone) is the name Unity gives an instantiated copy, so the atlas starts from a
			// copy of the 64 default.
			Assert.Equal("Default_NormalMap_64(Clone)", combiner.normalsAtlas.name);
			Assert.True(combiner.diffuseAtlas.width <= 64);
			NoExceptions();
		}

		/// <summary>With the character moved and turned, the cape set back, the head on a bone array of its own and a body material
		/// without a normal map, the combine completes, and each combined vertex keeps its source's bone and, skinned in the rest
		/// pose, its source's place.</summary>
		[Fact]
		public void ACombineAwayFromTheOriginKeepsEachVertexOnItsBoneAndPlace ()
		{
			StartCharacter();
			Press("i");
			combiner.transform.position = new Vector3(2, 0, 1);
			combiner.transform.rotation = Quaternion.Euler(0, 90, 0);
			Skinned("Head").bones = Skinned("Head").bones.Reverse().ToArray();
			Skinned("Cape").transform.localPosition = new Vector3(0, 0, -0.2f);
			Skinned("Body").sharedMaterials[1].SetTexture("_BumpMap", null);
			Press("c");
			AssertCombined("Body", "Head", "Cape");
			Assert.Contains("Error: Body Body1 does not contain a normal map texture! Atlasing will fail!", EngineHost.LogLines);
			SkinnedMeshRenderer combined = combiner.myCombinedMesh.GetComponent<SkinnedMeshRenderer>();
			Vector3[] vertices = combined.sharedMesh.vertices;
			BoneWeight[] weights = combined.sharedMesh.boneWeights;
			Matrix4x4[] poses = combined.sharedMesh.bindposes;
			int v = 0;
			foreach (SkinnedMeshRenderer s in new[] { "Body", "Head", "Cape" }.Select(Skinned))
				for (int i = 0; i < s.sharedMesh.vertexCount; i++, v++)
				{
					int b = weights[v].boneIndex0;
					// The first bone index must point at the same Transform the source used,
					// whatever its index there.
					Assert.Same(s.bones[s.sharedMesh.boneWeights[i].boneIndex0], combined.bones[b]);
					// Bone matrix times bind pose puts the vertex back in world space; it must
					// match the source vertex under its renderer's transform within a millimetre.
					Vector3 skinned = combined.bones[b].localToWorldMatrix.MultiplyPoint3x4(poses[b].MultiplyPoint3x4(vertices[v]));
					Assert.InRange((skinned - s.transform.localToWorldMatrix.MultiplyPoint3x4(s.sharedMesh.vertices[i])).magnitude, 0f, 0.001f);
				}
			NoExceptions();
		}

		[Fact]
		public void RagdollButtonTrapAndMouseLook ()
		{
			StartCharacter();
			MTR_Control control = combiner.GetComponent<MTR_Control>();
			Rigidbody[] bodies = control.GetComponentsInChildren<Rigidbody>();
			game.Run(0.1f);
			// The button shows the current mode: [Animate] while animating, [Ragdoll] after the
			// switch, which disables the Animator and makes every rigidbody non-kinematic.
			Assert.Contains("[Animate]", EngineHost.GuiDrawn);

			game.Do("gui=Animate");
			game.Run(0.1f);
			Assert.Contains("[Ragdoll]", EngineHost.GuiDrawn);
			Assert.False(control.Animate);
			Assert.False(control.GetComponent<Animator>().enabled);
			Assert.All(bodies, b => Assert.False(b.isKinematic));
			game.Do("gui=Ragdoll");
			game.Run(0.1f);
			Assert.Contains("[Animate]", EngineHost.GuiDrawn);
			Assert.True(control.Animate);
			Assert.All(bodies, b => Assert.True(b.isKinematic));

			game.Do("axis=Horizontal,1");
			// Walking right, the character switches to ragdoll within three seconds, Animate false
			// and the Animator off, at x between 1.5 and 2.6.
			Assert.True(game.RunUntil(() => !control.Animate, 3f));
			Assert.InRange(control.transform.position.x, 1.5f, 2.6f);
			Assert.False(control.GetComponent<Animator>().enabled);

			Transform camera = Find("Camera").transform;
			game.Do("axis=Mouse X,0.5");
			game.Run(0.1f);
			Assert.Equal(Quaternion.identity, camera.rotation);
			game.Do("key=Mouse0");
			game.Do("click=Camera");
			game.Run(0.2f);
			// With Mouse0 held and the camera clicked, it turns between 10 and 90 degrees of yaw.
			Assert.InRange(camera.eulerAngles.y, 10f, 90f);
			game.Do("up=Mouse0");
			game.Run(0.05f);
			Quaternion turned = camera.rotation;
			game.Run(0.2f);
			// After release the rotation holds and MouseLook is disabled.
			Assert.Equal(turned, camera.rotation);
			Assert.False(camera.GetComponent<MouseLook>().enabled);
			NoExceptions();
		}

		[Fact]
		public void TheTrapLeavesCollidersWithoutACharacterAlone ()
		{
			StartCharacter();
			GameObject loose = new GameObject("Crate", typeof(Rigidbody), typeof(BoxCollider));
			GameObject held = new GameObject("Box", typeof(Rigidbody), typeof(BoxCollider));
			held.transform.SetParent(new GameObject("Shelf").transform, false);
			// Both bodies sit at (3, 1, 0), one at the root and one under a parent, with no
			// character on either; animation must continue.
			loose.transform.position = held.transform.position = new Vector3(3, 1, 0);
			game.Run(0.1f);
			Assert.True(combiner.GetComponent<MTR_Control>().Animate);
			NoExceptions();
		}
	}
}
