using System.IO;
using StbImageWriteSharp;
using UnityEngine;

namespace Teldelix.Core.Utilities
{
    /// <summary>
    /// Encodes a texture as JPEG at a quality from 1 to 100; the bytes are ready once constructed.
    /// </summary>
    public sealed class JPGEncoder
    {
        private readonly byte[] _bytes;

        public JPGEncoder(Texture2D texture, float quality)
        {
            int width = texture.width;
            int height = texture.height;
            Color32[] pixels = texture.GetPixels32();
            byte[] data = new byte[width * height * 4];
            // Texture rows run from the bottom up, JPEG rows from the top down.
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    data[i] = c.r;
                    data[i + 1] = c.g;
                    data[i + 2] = c.b;
                    data[i + 3] = c.a;
                }
            }

            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(data, width, height, ColorComponents.RedGreenBlueAlpha, stream,
                    (int)Mathf.Clamp(quality, 1f, 100f));
                _bytes = stream.ToArray();
            }
        }

        public byte[] GetBytes()
        {
            return _bytes;
        }
    }
}
