// Stand-in for the game engine's shaders, materials and textures: named properties and plain pixel arrays, no drawing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly string[] standardProperties = { "_MainTex", "_BumpMap", "_MetallicGlossMap", "_Mode", "_SrcBlend", "_DstBlend", "_ZWrite", "_Color", "_Cutoff" };

		internal string[] properties = new string[0];
		internal int queue = 2000;

		Shader () { }

		/// <summary>Any name gives a shader, always the same one per name; "Standard" declares the standard properties.</summary>
		public static Shader Find (string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Shader s;
			// Unity's Shader.Find gives null for a shader it cannot find, but this stub makes and
			// caches a new shader for any non-empty name. Code that checks for a missing shader
			// therefore never takes that branch here.
			if (!shaders.TryGetValue(name, out s))
			{
				s = new Shader { name = name };
				if (name == "Standard") s.properties = standardProperties;
				shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		// The engine keeps ints as floats, so SetInt and SetFloat share one table.
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		List<string> keywords = new List<string>();
		int queue = -1;

		public Shader shader;

		public Material (Shader shader) { this.shader = shader; }

		public Material (Material source)
		{
			shader = source.shader;
			name = source.name;
			textures = new Dictionary<string, Texture>(source.textures);
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
			keywords = new List<string>(source.keywords);
			queue = source.queue;
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		/// <summary>-1 means the shader's own queue.</summary>
		public int renderQueue { get { return queue >= 0 || shader == null ? queue : shader.queue; } set { queue = value; } }

		public bool HasProperty (string name)
		{
			return textures.ContainsKey(name) || floats.ContainsKey(name) || colors.ContainsKey(name) || shader != null && shader.properties.Contains(name);
		}

		public Texture GetTexture (string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
		public void SetTexture (string name, Texture value) { textures[name] = value; }
		public float GetFloat (string name) { float f; return floats.TryGetValue(name, out f) ? f : 0f; }
		public void SetFloat (string name, float value) { floats[name] = value; }
		public int GetInt (string name) { return (int)GetFloat(name); }
		public void SetInt (string name, int value) { floats[name] = value; }
		public Color GetColor (string name) { Color c; return colors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f); }
		public void SetColor (string name, Color value) { colors[name] = value; }

		public void EnableKeyword (string keyword) { if (!keywords.Contains(keyword)) keywords.Add(keyword); }
		public void DisableKeyword (string keyword) { keywords.Remove(keyword); }
		public bool IsKeywordEnabled (string keyword) { return keywords.Contains(keyword); }
	}

	public class Texture : Object
	{
		internal int widthValue, heightValue;

		public int width { get { return widthValue; } }
		public int height { get { return heightValue; } }
	}

	public class Texture2D : Texture
	{
		Color[] pixels = new Color[0];
		internal TextureFormat format;
		internal bool mipChain;

		public Texture2D (int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D (int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			format = textureFormat;
			this.mipChain = mipChain;
			Resize(width, height);
		}

		void Resize (int width, int height)
		{
			widthValue = width;
			heightValue = height;
			pixels = new Color[width * height];
		}

		/// <summary>Rows from the bottom up, as in the engine.</summary>
		public Color[] GetPixels () { return (Color[])pixels.Clone(); }

		public void SetPixels (Color[] colors) { SetPixels(0, 0, widthValue, heightValue, colors); }

		public void SetPixels (int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (x < 0 || y < 0 || x + blockWidth > widthValue || y + blockHeight > heightValue || colors.Length < blockWidth * blockHeight)
				throw new ArgumentException("Texture2D.SetPixels: the block or the colour array does not fit the texture");
			for (int row = 0; row < blockHeight; row++) Array.Copy(colors, row * blockWidth, pixels, (y + row) * widthValue + x, blockWidth);
		}

		/// <summary>
		/// This does nothing in this stub, whereas Unity uploads the changed pixels to the GPU
		/// here. In both, GetPixels sees SetPixels changes before Apply.
		/// </summary>
		public void Apply () { }

		public Rect[] PackTextures (Texture2D[] textures, int padding, int maximumAtlasSize) { return PackTextures(textures, padding, maximumAtlasSize, false); }

		/// <summary>Resizes this texture to an atlas holding all the textures (in shelves, tallest first, scaled down when they do not fit
		/// within maximumAtlasSize) and returns each one's place in 0..1, in the order given.</summary>
		public Rect[] PackTextures (Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			// makeNoLongerReadable is ignored, so the atlas stays readable here, whereas Unity
			// makes it non-readable when that argument is true. The shelf layout is the stub's
			// own, so the returned rects need not match the ones Unity would give.
			int n = textures.Length;
			maximumAtlasSize = Math.Max(1, maximumAtlasSize);
			Rect[] rects = new Rect[n];
			if (n == 0) return rects;
			int[] w = new int[n], h = new int[n], px = new int[n], py = new int[n];
			int[] order = Enumerable.Range(0, n).OrderByDescending(i => textures[i] != null ? textures[i].heightValue : 0).ToArray();
			int side = textures.Max(t => t != null ? Math.Max(t.widthValue, t.heightValue) : 0);
			float scale = side > maximumAtlasSize ? (float)maximumAtlasSize / side : 1f;
			int atlasWidth = 0, used = 0;
			while (atlasWidth == 0)
			{
				for (int i = 0; i < n; i++)
				{
					Texture2D t = textures[i];
					bool empty = t == null || t.widthValue == 0 || t.heightValue == 0;
					w[i] = empty ? 0 : Math.Max(1, (int)(t.widthValue * scale));
					h[i] = empty ? 0 : Math.Max(1, (int)(t.heightValue * scale));
				}
				for (int size = 1; atlasWidth == 0; size = Math.Min(size * 2, maximumAtlasSize))
				{
					if (Shelves(order, w, h, padding, size, px, py, out used)) atlasWidth = size;
					if (size == maximumAtlasSize) break;
				}
				scale *= 0.9f;
			}
			int atlasHeight = 1;
			while (atlasHeight < used && atlasHeight < atlasWidth) atlasHeight *= 2;
			atlasHeight = Math.Min(Math.Max(atlasHeight, used), atlasWidth);
			Color[][] sources = textures.Select(t => t?.pixels).ToArray();
			int[] sw = textures.Select(t => t?.widthValue ?? 0).ToArray(), sh = textures.Select(t => t?.heightValue ?? 0).ToArray();
			Resize(atlasWidth, atlasHeight);
			for (int i = 0; i < n; i++)
			{
				if (w[i] == 0) continue;
				// Nearest pixel of the source, which is the pixel itself when the texture was not scaled.
				for (int y = 0; y < h[i]; y++)
					for (int x = 0; x < w[i]; x++)
						pixels[(py[i] + y) * atlasWidth + px[i] + x] = sources[i][(y * sh[i] / h[i]) * sw[i] + x * sw[i] / w[i]];
				rects[i] = new Rect((float)px[i] / atlasWidth, (float)py[i] / atlasHeight, (float)w[i] / atlasWidth, (float)h[i] / atlasHeight);
			}
			return rects;
		}

		/// <summary>Places the boxes left to right in rows within a square of the given side; false when they do not all fit.</summary>
		static bool Shelves (int[] order, int[] w, int[] h, int padding, int side, int[] px, int[] py, out int used)
		{
			int x = 0, y = 0, shelf = 0;
			used = 0;
			foreach (int i in order)
			{
				if (w[i] == 0) continue;
				if (w[i] > side) return false;
				if (x > 0 && x + w[i] > side) { y += shelf + padding; x = 0; shelf = 0; }
				px[i] = x;
				py[i] = y;
				x += w[i] + padding;
				shelf = Math.Max(shelf, h[i]);
				used = y + shelf;
				if (used > side) return false;
			}
			return true;
		}
	}
}
