// Stand-in for the texture-scaling helper: resizes a Texture2D in place, sampling the old pixels
// bilinearly (blending the four nearest), then applies the texture.
using UnityEngine;

public static class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		Color[] source = tex.GetPixels();
		int w = tex.width;
		int h = tex.height;
		Color[] result = new Color[newWidth * newHeight];
		// Maps the new pixel grid's corners onto the old grid's corners.
		float ratioX = newWidth > 1 ? (w - 1) / (float)(newWidth - 1) : 0f;
		float ratioY = newHeight > 1 ? (h - 1) / (float)(newHeight - 1) : 0f;

		for (int y = 0; y < newHeight; y++)
		{
			for (int x = 0; x < newWidth; x++)
			{
				float sx = x * ratioX;
				float sy = y * ratioY;
				int x0 = Mathf.FloorToInt(sx), y0 = Mathf.FloorToInt(sy);
				int x1 = Mathf.Min(x0 + 1, w - 1), y1 = Mathf.Min(y0 + 1, h - 1);
				float fx = sx - x0, fy = sy - y0;
				Color bottom = Color.Lerp(source[y0 * w + x0], source[y0 * w + x1], fx);
				Color top = Color.Lerp(source[y1 * w + x0], source[y1 * w + x1], fx);
				result[y * newWidth + x] = Color.Lerp(bottom, top, fy);
			}
		}

		tex.Resize(newWidth, newHeight);
		tex.SetPixels(result);
		tex.Apply();
	}
}
