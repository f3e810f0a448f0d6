using UnityEngine;

namespace MiteTix.Tools
{
	public static class StandardShaderUtils
	{
		public enum BlendMode { Opaque, Cutout, Fade, Transparent }

		// Blend factors by their number in the engine's rendering blend mode list.
		const int BlendZero = 0;
		const int BlendOne = 1;
		const int BlendSrcAlpha = 5;
		const int BlendOneMinusSrcAlpha = 10;

		/// <summary>
		/// Switches a material using the Standard shader to the given rendering mode: blend factors, depth writing, alpha keywords and render queue.
		/// </summary>
		public static void ChangeRenderMode(Material standardShaderMaterial, BlendMode blendMode)
		{
			// Opaque and Cutout draw solid and write depth. Cutout only adds the alpha test and
			// draws after the opaque queue.
			int srcBlend = BlendOne;
			int dstBlend = BlendZero;
			int zWrite = 1;
			int renderQueue = -1;

			switch (blendMode)
			{
				case BlendMode.Cutout:
					renderQueue = 2450;
					break;
				case BlendMode.Fade:
					// Fade scales the colour by alpha, so lighting and highlights fade out as well.
					srcBlend = BlendSrcAlpha;
					dstBlend = BlendOneMinusSrcAlpha;
					zWrite = 0;
					renderQueue = 3000;
					break;
				case BlendMode.Transparent:
					// Transparent expects the colour already multiplied by alpha, so highlights stay visible.
					srcBlend = BlendOne;
					dstBlend = BlendOneMinusSrcAlpha;
					zWrite = 0;
					renderQueue = 3000;
					break;
			}

			standardShaderMaterial.SetInt("_SrcBlend", srcBlend);
			standardShaderMaterial.SetInt("_DstBlend", dstBlend);
			standardShaderMaterial.SetInt("_ZWrite", zWrite);

			SetKeyword(standardShaderMaterial, "_ALPHATEST_ON", blendMode == BlendMode.Cutout);
			SetKeyword(standardShaderMaterial, "_ALPHABLEND_ON", blendMode == BlendMode.Fade);
			SetKeyword(standardShaderMaterial, "_ALPHAPREMULTIPLY_ON", blendMode == BlendMode.Transparent);

			// -1 hands the queue back to the shader's own default.
			standardShaderMaterial.renderQueue = renderQueue;
		}

		static void SetKeyword(Material aMaterial, string aKeyword, bool aEnabled)
		{
			if (aEnabled) aMaterial.EnableKeyword(aKeyword);
			else aMaterial.DisableKeyword(aKeyword);
		}
	}
}
