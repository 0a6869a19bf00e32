/*
 * Draws a grid into a texture's pixels in place. A frame barSize pixels thick runs around the
 * edges, and vertical and horizontal bars sit at even spacing; every other pixel becomes
 * transparent. The same texture object is returned after its pixels are uploaded.
 */
using System;
using UnityEngine;

public class GridGenerator
{
    /// <summary>
    /// Generate a grid on input image according to specific parameters.
    /// </summary>
    /// <param name="image">Input texture.</param>
    /// <param name="col">Number of vertical bars</param>
    /// <param name="row">Number of horizontal bars</param>
    /// <param name="barSize">Bar's width (unit is pixel)</param>
    /// <param name="border">Color of cell</param>
    /// <returns>Generated grid texture.</returns>
    public static Texture2D MakeGrid(Texture2D image, int col, int row, int barSize, Color border)
    {
        // Clamping to at least 1 keeps the spacing divisions below from dividing by zero.
        col = Math.Max(1, col);
        row = Math.Max(1, row);

        // The array is row-major, so index i maps to x = i % width and y = i / width.
        Color32[] colors = image.GetPixels32();
        int length = colors.Length;
        int imgWidth = image.width;
        int imgHeight = image.height;

        int x, y, i;

        // Bars are centred on each line position with integer half-width; barSize 5 gives 2, and
        // the strict tests then paint x from pixel-1 to pixel+1.
        int totalHalfSize = barSize / 2;

        for (i = 0; i != length; i++)
        {
            bool detected = false;
            y = i / imgWidth;
            x = i % imgWidth;

            if (x < barSize || x > imgWidth - barSize || y < barSize || y > imgHeight - barSize)
            {
                colors[i] = border;
                continue;
            }
            else
            {
                colors[i] = Color.clear;
                // There are col+1 lines, including one at 0. With width 100 and col 3, the spacing
                // is 100/3 = 33, giving lines at 0, 33, 66 and 99.
                for (int c = 0; c < col + 1; c++)
                {
                    int pixel = imgWidth / col * c;
                    if (x > pixel - totalHalfSize && x < pixel + totalHalfSize)
                    {
                        colors[i] = border;
                        detected = true;
                        break;
                    }
                }
                // A pixel already on a vertical bar skips the row test.
                if (detected)
                {
                    continue;
                }

                for (int r = 0; r < row + 1; r++)
                {
                    int pixel = imgHeight / row * r;
                    if (y > pixel - totalHalfSize && y < pixel + totalHalfSize)
                    {
                        colors[i] = border;
                        break;
                    }
                }
            }

        }
        image.SetPixels32(colors);
        // Apply sends the modified pixels to the GPU; without it the changes stay CPU-side.
        image.Apply();

        return image;
    }
}
