/*
 * Checks NGUI-side helpers without booting the app: an animation widget that resizes its container
 * through scale and offset, and texture extension methods whose results are read back pixel by
 * pixel. Every texture is built by Solid, so each expected colour follows from a known uniform
 * input.
 */
using System.IO;
using Teldelix.Core;
using Teldelix.Jalvavia.UI;
using Teldelix.UI;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class UiTests : CoreTestBase
	{
		[Fact]
		public void AnAnimationWidgetScalesItsContainerToTheSizeItIsGiven()
		{
			GameObject root = new GameObject("Widget");
			GameObject container = new GameObject("Container");
			container.transform.parent = root.transform;
			container.AddComponent<UIAnimationWidgetContainer>();
			GameObject part = new GameObject("Part");
			part.transform.parent = container.transform;
			part.transform.localPosition = new Vector3(30f, 10f, 0f);
			UIWidget partWidget = part.AddComponent<UISprite>();
			partWidget.width = 100;
			partWidget.height = 50;
			UIAnimationWidget widget = root.AddComponent<UIAnimationWidget>();

			widget.width = 200;
			widget.height = 25;

			Assert.Equal(200, widget.width);
			// Scale is the given size over the part's size: 200 / 100 = 2 across and 25 / 50 = 0.5
			// down.
			Assert.Equal(new Vector3(2f, 0.5f, 1f), container.transform.localScale);
			// The part spans -20..80 and -15..35 in the container; its scaled left edge lands on the
			// widget's left edge (-100) and its top edge on the widget's top edge (25 / 2 = 12).
			Assert.Equal(-60f, container.transform.localPosition.x, 3);
			Assert.Equal(-5.5f, container.transform.localPosition.y, 3);
		}

		private static readonly Color Green = new Color(0f, 1f, 0f, 1f);

		/// <summary>
		/// Apply commits the SetPixels changes before the texture is handed to the helpers.
		/// </summary>
		private static Texture2D Solid(int width, int height, Color color)
		{
			Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
			Color[] pixels = new Color[width * height];
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = color;
			}
			texture.SetPixels(pixels);
			texture.Apply();
			return texture;
		}

		[Fact]
		public void TextureHelpersCombineAverageBlurAndDrawGrids()
		{
			Texture2D bottom = Solid(4, 4, Color.red);
			Texture2D combined = bottom.CombineTextures(Solid(4, 4, new Color(0f, 0f, 1f, 0.5f)));
			Color mixed = combined.GetPixel(1, 2);
			Assert.Equal(0.5f, mixed.r, 2);
			Assert.Equal(0.5f, mixed.b, 2);
			// When the two sizes differ, the result is expected to be a texture one pixel wide
			// rather than a combination.
			Assert.Equal(1, bottom.CombineTextures(Solid(2, 2, Color.red)).width);
			// An opaque top covers a half-transparent bottom.
			Assert.Equal(Color.white, Solid(4, 4, new Color(1f, 0f, 0f, 0.5f)).CombineTextures(Solid(4, 4, Color.white)).GetPixel(1, 2));

			Texture2D halves = Solid(4, 2, Color.black);
			halves.SetPixels(0, 0, 4, 1, new[] { Color.white, Color.white, Color.white, Color.white });
			halves.Apply();
			// One of the two rows is white and the other black, so the average green comes to 0.5.
			Assert.Equal(0.5f, halves.GetAverageColor(1).g, 3);

			Texture2D dot = Solid(9, 9, Color.black);
			dot.SetPixel(4, 4, Color.white);
			dot.Apply();
			Texture2D blurred = dot.BlurImage(6, 1, false);
			// The single white pixel is expected to spread evenly over the 5 by 5 square around
			// it, giving 1/25 at the centre and at (2, 6), two pixels off on each axis, and
			// nothing three pixels away.
			Assert.Equal(1f / 25f, blurred.GetPixel(4, 4).r, 2);
			Assert.Equal(1f / 25f, blurred.GetPixel(2, 6).r, 2);
			Assert.Equal(0f, blurred.GetPixel(1, 4).r, 3);

			Texture2D grid = GridGenerator.MakeGrid(Solid(12, 12, Color.white), 2, 2, 2, Green);
			Assert.Equal(Green, grid.GetPixel(0, 5));
			Assert.Equal(Green, grid.GetPixel(6, 4));
			Assert.Equal(Green, grid.GetPixel(4, 6));
			// Lines are expected at column 0, column 6 and row 6, while cell interiors come out
			// clear, not the white of the source.
			Assert.Equal(Color.clear, grid.GetPixel(3, 3));
		}
	}
}
