using UnityEngine;

public static class Texture2DExtensions {
	/// <summary>
	/// Checks if a Texture2D contains an alpha channel.
	/// </summary>
	/// <returns><c>true</c>, if channel contains an alpha channel, <c>false</c> otherwise.</returns>
	/// <param name="texture">Texture.</param>
	public static bool UsesAlphaChannel (this Texture2D texture) {
		// Lists formats without alpha; any format not listed, including ones added later, is
		// reported as having alpha.
		switch ( texture.format ) {
		case TextureFormat.PVRTC_RGB2:
		case TextureFormat.PVRTC_RGB4:
		case TextureFormat.ETC_RGB4:
		case TextureFormat.ATC_RGB4:
		case TextureFormat.ATF_RGB_DXT1:
		case TextureFormat.ATF_RGB_JPG:
		case TextureFormat.EAC_R:
		case TextureFormat.EAC_R_SIGNED:
		case TextureFormat.EAC_RG:
		case TextureFormat.EAC_RG_SIGNED:
		case TextureFormat.ETC2_RGB:
		case TextureFormat.ASTC_RGB_4x4:
		case TextureFormat.ASTC_RGB_5x5:
		case TextureFormat.ASTC_RGB_6x6:
		case TextureFormat.ASTC_RGB_8x8:
		case TextureFormat.ASTC_RGB_10x10:
		case TextureFormat.ASTC_RGB_12x12:
		case TextureFormat.RGB24:
		case TextureFormat.RGB565:
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// Gets the average color of the Texture2D.
	/// </summary>
	/// <returns>The average color.</returns>
	/// <param name="texture">Texture.</param>
	public static Color GetAverageColor (this Texture2D texture) {
		// The default samples every 100th pixel; GetPixels requires a readable texture.
		return texture.GetAverageColor (100);
	}

	/// <summary>
	/// Gets the average color of the Texture2D.
	/// </summary>
	/// <returns>The average color.</returns>
	/// <param name="texture">Texture.</param>
	public static Color GetAverageColor (this Texture2D texture, int quality) {
		return ColorExtensions.GetAverageColor( texture.GetPixels(), quality );
	}

	/// <summary>
	/// Combines the textures; this procedure uses alpha blending to determine the resulting
	/// color & alpha for the combined texture. Each pixel is blended through separate calls
	/// to BlendSubpixel and the thusly converted to a new Color struct.
	/// </summary>
	/// <returns>The texture.</returns>
	/// <param name="bottom">Bottom.</param>
	/// <param name="top">Top.</param>
	public static Texture2D CombineTextures (this Texture2D bottom, Texture2D top) {
		Texture2D result = null;
		
		// Size mismatch returns a 1x1 placeholder instead of throwing.
		if (bottom.width != top.width || bottom.height != top.height) {
			result = new Texture2D (1, 1, TextureFormat.ARGB32, false);
			// (1,1) lies outside a 1x1 texture, whose only pixel is (0,0).
			result.SetPixel(1, 1, Color.red);
			result.Apply ();
			return result;
		}
		
		int width = bottom.width;
		int height = bottom.height;
		
		result = new Texture2D (bottom.width, bottom.height, TextureFormat.ARGB32, false);
		
		Color[] combining = top.GetPixels ();
		Color[] baseColors = bottom.GetPixels ();
		Color[] combined = new Color[baseColors.Length];
		
		int iter = 0;
		for ( int y = 0; y < height; y++) {
			for ( int x = 0; x < width; x++) {
				// Row-major index matching the GetPixels order: x=3,y=2 in a width 10 texture
				// gives 23.
				iter = x + y * width;
				combined[iter] = AlphaBlend( combining[iter], baseColors[iter] );
			}
		}
		
		result.SetPixels (combined);
		result.Apply ();
		
		return result;
	}

	/// <summary>
	/// Blends the subpixel.
	/// </summary>
	/// <returns>The subpixel.</returns>
	/// <param name="top">Top.</param>
	/// <param name="bottom">Bottom.</param>
	/// <param name="alphaTop">Alpha top.</param>
	/// <param name="alphaBottom">Alpha bottom.</param>
	private static float BlendSubpixel (float top, float bottom, float alphaTop, float alphaBottom) {
		// Top alpha 0.5 and bottom alpha 1 give top*0.5 + bottom*0.5; an opaque top hides the bottom.
		return top * alphaTop + bottom * alphaBottom * (1f - alphaTop);
	}

	/// <summary>
	/// Alphas the blend.
	/// </summary>
	/// <returns>The blend.</returns>
	/// <param name="top">Top.</param>
	/// <param name="bottom">Bottom.</param>
	private static Color AlphaBlend (Color top, Color bottom) {
		return new Color ( BlendSubpixel( top.r, bottom.r, top.a, bottom.a ), 
			BlendSubpixel( top.g, bottom.g, top.a, bottom.a ),
			BlendSubpixel( top.b, bottom.b, top.a, bottom.a ),
			top.a + bottom.a);
	}

	/// <summary>
	/// Blurs the image by repeatedly applying a horizontal & a vertical box blur.
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="input">Input.</param>
	/// <param name="radius">Radius.</param>
	/// <param name="iterations">Iterations.</param>
	/// <param name="mipmap">If set to <c>true</c> mipmap.</param>
	public static Texture2D BlurImage (this Texture2D input, int radius, int iterations, bool mipmap){
		int inputWidth = input.width;
		int inputHeight = input.height;
		Color[] inputPixels = input.GetPixels ();

		// Iterate multiple times through the blur pipeline
		for (int i = 0; i < iterations; i++) {
			// Half of radius is passed on: radius 6 gives 3, sampling offsets -2..2 (5 pixels);
			// radius below 4 gives a window of one pixel or none.
			inputPixels = HorizontalBlur (inputPixels, inputWidth, inputHeight, (int)(radius * 0.5f));
			inputPixels = VerticalBlur (inputPixels, inputWidth, inputHeight, (int)(radius * 0.5f));
		}

		// Create the returned texture from our modified pixels
		var returnTex = new Texture2D (inputWidth, inputHeight, input.format, mipmap);
		returnTex.SetPixels (inputPixels);
		returnTex.Apply ();

		return returnTex;
	}

	/// <summary>
	/// Horizontal blur
	/// </summary>
	static Color[] HorizontalBlur (Color[] inputPixels, int width, int height, int radius) {
		Color[] outputPixels = new Color[inputPixels.Length];

		for (int y = 0; y < height; y++) {
			for (int x = 0; x < width; x++) {
				var n = x + (y * width);
				var numPixels = 0;
				float r = 0, g = 0, b = 0;
				
				for (int c = -radius + 1; c < radius; c++) {
					// Offsets run along the flat array, so samples near a row edge wrap into the
					// neighbouring row.
					var index = n + c;
					if (index < 0 || index >= inputPixels.Length)
						continue; // Skip sampling
					
					r += inputPixels [index].r;
					g += inputPixels [index].g;
					b += inputPixels [index].b;
					numPixels++;					
				}
				
				// When no pixel is sampled, numPixels is 0 and the colour becomes NaN; alpha is
				// copied unchanged.
				outputPixels [n] = new Color (r / numPixels, g / numPixels, b / numPixels, inputPixels [n].a);
			}
		}

		return outputPixels;
	}

	/// <summary>
	/// Vertical blur
	/// </summary>
	static Color[] VerticalBlur (Color[] inputPixels, int width, int height, int radius) {
		Color[] outputPixels = new Color[inputPixels.Length];

		for (int y = 0; y < height; y++) {
			for (int x = 0; x < width; x++) {
				var index = x + (y * width);
				var numPixels = 0;
				float r = 0, g = 0, b = 0;
				
				for (int c = -radius + 1; c < radius; c++) {
					// Stepping by width moves one row; rows outside the image are skipped, so edge
					// pixels average fewer samples.
					var sample = index + (c * width);
					if (sample < 0 || sample >= inputPixels.Length)
						continue; // Skip sampling
					
					r += inputPixels [sample].r;
					g += inputPixels [sample].g;
					b += inputPixels [sample].b;
					numPixels++;
				}
				
				outputPixels [index] = new Color (r / numPixels, g / numPixels, b / numPixels, inputPixels [index].a);
			}
		}
		
		return outputPixels;
	}
}
