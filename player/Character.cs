// The Character scene: a short example of the character tools. A skinned character to combine into one atlased mesh, a ragdoll
// button, a trap that makes it a ragdoll and a camera turned by the mouse while held; CharacterTools does the editor's part.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MiteTix.RPGCharacter;
using UnityEngine;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		static void Character ()
		{
			// Six square textures are registered, sized 64, 128, 256, 512, 1024 and 2048, so
			// resource lookups by these names find one.
			for (int size = 64; size <= 2048; size *= 2)
				EngineHost.RegisterResource("DefaultTextures/Default_NormalMap_" + size, new Texture2D(size, size) { name = "Default_NormalMap_" + size });

			GameObject character = Obj("Character", null, typeof(Animator), typeof(MTR_Control), typeof(CombineSkinMeshesTextureAtlas));
			// The bones hang under Character/Armature/Master.
			Transform master = Obj("Master", Obj("Armature", character.transform).transform).transform;
			Transform spine = Bone("Spine", new Vector3(0, 1, 0), master);
			// Array order fixes the bone indices used by the submesh tuples below: 0 Spine, 1
			// Head, 2 ArmL, 3 ArmR.
			Transform[] bones = { spine, Bone("Head", new Vector3(0, 0.6f, 0), spine), Bone("ArmL", new Vector3(-0.4f, 0.4f, 0), spine), Bone("ArmR", new Vector3(0.4f, 0.4f, 0), spine) };
			// Body has two submeshes: two quads on Spine with 64-pixel textures, and one quad on
			// ArmL with 128-pixel textures.
			Skinned("Body", character.transform, bones, (2, 0, 64, Color.red), (1, 2, 128, Color.green));
			Skinned("Head", character.transform, bones, (1, 1, 32, Color.blue));
			// The Cape is the only part with Cloth, which the X key's excludeClothMeshes option
			// acts on.
			Skinned("Cape", character.transform, bones, (2, 0, 64, Color.yellow)).gameObject.Add<Cloth>();
			Skinned("Helmet", character.transform, bones, (1, 1, 32, Color.white)).gameObject.Hidden();
			// The Pouch sits under Gear, a grandchild of the character rather than a direct child,
			// which the O key's combineImmediateChildrenOnly option acts on.
			Skinned("Pouch", Obj("Gear", character.transform).transform, bones, (1, 3, 32, Color.magenta));

			// The trap's 1 x 2 x 1 trigger box sits at x 3, to the right of the character at the
			// origin; the Horizontal axis in CharacterTools moves the character along x.
			Obj("Trap", new Vector3(3, 1, 0), null, typeof(AnimationOffTrigger)).Add<BoxCollider>(b => { b.isTrigger = true; b.size = new Vector3(1, 2, 1); });
			Obj("RagdollButton").Add<AnimationOnOff>(a => a.GO = new GameObject[] { character, null });
			GameObject camera = Obj("Camera", new Vector3(0, 1.5f, -5)).Tagged("MainCamera");
			camera.Add<Camera>();
			// With a collider and no RectTransform, the camera is always reachable by Game's click
			// action, which falls through to OnMouseDown for it.
			camera.Add<SphereCollider>();
			// MouseLook starts disabled; EnableMouseLook gets the same instance to switch.
			MouseLook look = camera.Add<MouseLook>(m => m.enabled = false);
			camera.Add<EnableMouseLook>(e => e.mouseLook = look);
			Obj("Tools").Add<CharacterTools>(t => { t.combiner = character.GetComponent<CombineSkinMeshesTextureAtlas>(); t.look = look; });
		}

		static Transform Bone (string name, Vector3 position, Transform parent)
		{
			GameObject bone = Obj(name, position, parent, typeof(MTR_BoneControl));
			// Bone bodies start kinematic; CharacterTools counts those that are not as free.
			bone.Add<Rigidbody>(r => r.isKinematic = true);
			bone.Add<BoxCollider>(b => b.size = new Vector3(0.3f, 0.3f, 0.3f));
			return bone.transform;
		}

		/// <summary>A skinned child: per submesh, that many quads weighted to one bone, and a material whose main, normal and metallic
		/// textures are size x size, the main one all one colour.</summary>
		static SkinnedMeshRenderer Skinned (string name, Transform parent, Transform[] bones, params (int quads, int bone, int size, Color colour)[] subs)
		{
			Mesh mesh = new Mesh { name = name };
			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<BoneWeight> weights = new List<BoneWeight>();
			List<int[]> triangles = new List<int[]>();
			Material[] materials = new Material[subs.Length];
			for (int s = 0; s < subs.Length; s++)
			{
				List<int> tris = new List<int>();
				for (int q = 0; q < subs[s].quads; q++)
				{
					// v is the index of the quad's first vertex, since vertices from earlier quads
					// and submeshes are already in the list.
					int v = vertices.Count;
					// Quads step 0.2 along x from their bone's world position, and each submesh
					// moves 0.05 further in z, so submeshes on one bone do not overlap.
					Vector3 centre = bones[subs[s].bone].position + new Vector3(0.2f * q, 0, 0.05f * s);
					for (int c = 0; c < 4; c++)
					{
						// Corner c gives offsets c=0 (-0.1,-0.1), 1 (0.1,-0.1), 2 (-0.1,0.1), 3
						// (0.1,0.1), and the UV on the next line takes the same 0 or 1 pattern.
						vertices.Add(centre + new Vector3(c % 2 * 0.2f - 0.1f, c / 2 * 0.2f - 0.1f, 0));
						uv.Add(new Vector2(c % 2, c / 2));
						// Each vertex follows one bone with full weight.
						weights.Add(new BoneWeight { boneIndex0 = subs[s].bone, weight0 = 1f });
					}
					// Two triangles per quad, wound clockwise as seen from negative z; for the
					// second quad, v is 4 and the indices are 4,6,5,6,7,5.
					tris.AddRange(new[] { v, v + 2, v + 1, v + 2, v + 3, v + 1 });
				}
				triangles.Add(tris.ToArray());
				Material m = materials[s] = new Material(Shader.Find("Standard")) { name = name + s };
				m.mainTexture = Tex(name + s + "_Albedo", subs[s].size, subs[s].colour);
				// (0.5, 0.5, 1) is a flat normal in tangent space.
				m.SetTexture("_BumpMap", Tex(name + s + "_Normal", subs[s].size, new Color(0.5f, 0.5f, 1f)));
				m.SetTexture("_MetallicGlossMap", Tex(name + s + "_Metallic", subs[s].size, Color.black));
				m.SetFloat("_Glossiness", 0.5f);
			}
			mesh.vertices = vertices.ToArray();
			mesh.uv = uv.ToArray();
			mesh.boneWeights = weights.ToArray();
			// One bind pose per bone, in the same order as the renderer's bones array, taken from
			// each bone's world-to-local matrix at build time.
			mesh.bindposes = bones.Select(b => b.worldToLocalMatrix).ToArray();
			// The submesh count must be set before SetTriangles writes to submesh s.
			mesh.subMeshCount = subs.Length;
			for (int s = 0; s < subs.Length; s++) mesh.SetTriangles(triangles[s], s);
			// Bounds are recalculated from the vertices set above.
			mesh.RecalculateBounds();
			return Obj(name, parent).Add<SkinnedMeshRenderer>(r => { r.sharedMesh = mesh; r.bones = bones; r.sharedMaterials = materials; });
		}

		static Texture2D Tex (string name, int size, Color colour)
		{
			Texture2D t = new Texture2D(size, size) { name = name };
			// Every one of the size * size pixels gets the colour, for example 4096 pixels at size
			// 64.
			t.SetPixels(Enumerable.Repeat(colour, size * size).ToArray());
			return t;
		}
	}

	/// <summary>The editor's part, as an inspector would: keys call the combiner's buttons and flip its options, the Horizontal
	/// axis walks the character, and the trace is told what each step did.</summary>
	public class CharacterTools : MonoBehaviour
	{
		public CombineSkinMeshesTextureAtlas combiner;
		public MouseLook look;
		public float walkSpeed = 2f;
		/// <summary>
		/// animate starts true and looking starts false; LateUpdate logs only when the live values
		/// differ from these copies, then updates them.
		/// </summary>
		bool animate = true, looking;

		void Update ()
		{
			// Initialized reads private fields that combiner.Initialize has just filled.
			if (Input.GetKeyDown(KeyCode.I)) { combiner.Initialize(); Initialized(); }
			if (Input.GetKeyDown(KeyCode.C)) { combiner.BeginCombineMeshes(); Shown(); }
			if (Input.GetKeyDown(KeyCode.R)) combiner.RecalculateBones();
			if (Input.GetKeyDown(KeyCode.D)) { combiner.DisassembleMesh(); Shown(); }
			// The assignment yields the new value, so the log shows the option's state after the
			// flip.
			if (Input.GetKeyDown(KeyCode.O)) Debug.Log("combineImmediateChildrenOnly " + (combiner.combineImmediateChildrenOnly = !combiner.combineImmediateChildrenOnly));
			if (Input.GetKeyDown(KeyCode.X)) Debug.Log("excludeClothMeshes " + (combiner.excludeClothMeshes = !combiner.excludeClothMeshes));
			// This moves the character root along x; at axis 1 and 1/60 s per frame it moves 2/60,
			// about 0.033 units.
			combiner.transform.position += Vector3.right * Input.GetAxis("Horizontal") * walkSpeed * Time.deltaTime;
		}

		void LateUpdate ()
		{
			MTR_Control control = combiner.GetComponent<MTR_Control>();
			if (control.Animate != animate)
			{
				animate = control.Animate;
				// A bone body with isKinematic false is counted as free.
				int free = control.GetComponentsInChildren<Rigidbody>().Count(b => !b.isKinematic);
				Debug.Log("Character Animate " + animate + " at x " + control.transform.position.x.ToString("0.00") + ": animator " + (control.GetComponent<Animator>().enabled ? "on" : "off") + ", " + free + " bone bodies free");
			}
			if (look.enabled != looking) { looking = look.enabled; Debug.Log("mouse look " + (looking ? "on" : "off") + ", camera angles " + look.transform.eulerAngles); }
		}

		void Initialized ()
		{
			// Private combiner fields are read by name through Field, so the names here must match
			// that class's fields.
			List<Transform> bones = Field<List<Transform>>("myBones");
			Debug.Log("armature " + combiner.armature.name + ", master bone " + combiner.masterBone.name + ", rest pose of " + string.Join(", ", bones.Select(b => b.name))
				+ " (" + Field<List<Vector3>>("defaultBonePositions").Count + " positions, " + Field<List<Quaternion>>("defaultBoneRotations").Count + " rotations), default normal maps "
				+ string.Join(", ", combiner.defaultNormsList.Select(t => t.width)));
		}

		void Shown ()
		{
			Debug.Log("skinned meshes shown: " + string.Join(", ", combiner.GetComponentsInChildren<SkinnedMeshRenderer>().Select(s => s.name)));
			// Before any combine there is no combined mesh, so only the list of skinned meshes is
			// logged.
			if (!combiner.myCombinedMesh) return;
			SkinnedMeshRenderer combined = combiner.myCombinedMesh.GetComponent<SkinnedMeshRenderer>();
			SkinnedMeshRenderer[] sources = Field<SkinnedMeshRenderer[]>("mySkinnedMeshes");
			Material m = combined.sharedMaterial;
			// The atlas sizes are read from the combined material's main, normal and metallic
			// texture slots, in that order.
			Debug.Log("MyCombinedMesh from " + string.Join(", ", sources.Select(s => s.name + " (" + s.sharedMesh.subMeshCount + ")")) + ": " + combined.sharedMesh.vertexCount + " vertices, "
				+ combined.bones.Length + " bones, " + combined.sharedMesh.bindposes.Length + " bind poses, " + m.shader.name + (m.IsKeywordEnabled("_ALPHATEST_ON") ? " cutout" : "")
				+ " queue " + m.renderQueue + ", atlases " + string.Join(", ", new[] { "_MainTex", "_BumpMap", "_MetallicGlossMap" }.Select(p => m.GetTexture(p)).Select(t => t.width + "x" + t.height)));
		}

		/// <summary>
		/// GetField looks only at non-public instance fields; a name the class does not have
		/// returns null, and GetValue then throws.
		/// </summary>
		T Field<T> (string name) { return (T)typeof(CombineSkinMeshesTextureAtlas).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(combiner); }
	}
}
