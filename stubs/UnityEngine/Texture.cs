// Stand-in for the Unity engine's textures: Texture, Texture2D (pixels kept in memory, PNG/JPEG decode and PNG encode), Sprite.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int _width, _height;
		public virtual int width { get { return _width; } set { _width = value; } }
		public virtual int height { get { return _height; } set { _height = value; } }
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		/// <summary>Rows from the bottom up, as GetPixels gives them.</summary>
		internal Color32[] _pixels;
		TextureFormat _format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		/// <summary>
		/// The mipmap and linear arguments are ignored, so no mip levels or colour-space setting
		/// are kept, unlike Unity.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			_width = width; _height = height; _format = format;
			_pixels = new Color32[width * height];
		}

		public TextureFormat format { get { return _format; } }
		public override int width { get { return _width; } set { throw new Exception("Texture2D size cannot be set; use Resize."); } }
		public override int height { get { return _height; } set { throw new Exception("Texture2D size cannot be set; use Resize."); } }

		internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			t._pixels = (Color32[])_pixels.Clone();
			return t;
		}

		bool HasAlpha
		{
			get
			{
				switch (_format)
				{
					case TextureFormat.RGB24: case TextureFormat.RGB565: case TextureFormat.DXT1: case TextureFormat.ETC_RGB4:
					case TextureFormat.PVRTC_RGB2: case TextureFormat.PVRTC_RGB4: case TextureFormat.ATC_RGB4: case TextureFormat.ETC2_RGB:
					case TextureFormat.ATF_RGB_DXT1: case TextureFormat.ATF_RGB_JPG:
						return false;
				}
				return true;
			}
		}
		Color32 Store(Color32 c) { if (!HasAlpha) c.a = 255; return c; }

		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat)
			{
				x = ((x % _width) + _width) % _width; y = ((y % _height) + _height) % _height;
			}
			else
			{
				x = Mathf.Clamp(x, 0, _width - 1); y = Mathf.Clamp(y, 0, _height - 1);
			}
			return y * _width + x;
		}

		public Color GetPixel(int x, int y) { return _pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= _width || y >= _height) return;
			_pixels[y * _width + x] = Store(color);
		}
		public Color[] GetPixels() { return GetPixels(0, 0, _width, _height); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					result[j * blockWidth + i] = _pixels[(y + j) * _width + x + i];
			return result;
		}
		public void SetPixels(Color[] colors) { SetPixels(0, 0, _width, _height, colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					_pixels[(y + j) * _width + x + i] = Store(colors[j * blockWidth + i]);
		}
		public Color32[] GetPixels32() { return (Color32[])_pixels.Clone(); }
		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length < _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Store(colors[i]);
		}

		/// <summary>Uploads to the graphics card in the engine; here the pixels are already where they are read from.</summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height) { return Resize(width, height, _format, false); }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			_width = width; _height = height; _format = format;
			_pixels = new Color32[width * height];
			return true;
		}

		/// <summary>Reads the screen; nothing is rendered here, so it is the main camera's clear colour.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Camera cam = Camera.main;
			Color32 clear = cam != null ? (Color32)cam.backgroundColor : new Color32(0, 0, 0, 255);
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, clear);
		}
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { ReadPixels(source, destX, destY); }

		/// <summary>Decodes PNG or JPEG data into this texture, which takes the image's size.</summary>
		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			bool jpeg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
			Resize(image.Width, image.Height, jpeg ? TextureFormat.RGB24 : TextureFormat.ARGB32, false);
			for (int y = 0; y < _height; y++)
			{
				int src = (_height - 1 - y) * _width * 4;
				for (int x = 0; x < _width; x++, src += 4)
					_pixels[y * _width + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
			}
			return true;
		}

		internal static Texture2D FromImage(byte[] data, string name)
		{
			Texture2D t = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			if (!t.LoadImage(data)) return null;
			t.name = name;
			return t;
		}

		byte[] TopDownRgba()
		{
			byte[] data = new byte[_width * _height * 4];
			for (int y = 0; y < _height; y++)
			{
				int dst = (_height - 1 - y) * _width * 4;
				for (int x = 0; x < _width; x++, dst += 4)
				{
					Color32 c = _pixels[y * _width + x];
					data[dst] = c.r; data[dst + 1] = c.g; data[dst + 2] = c.b; data[dst + 3] = c.a;
				}
			}
			return data;
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WritePng(TopDownRgba(), _width, _height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
	}

	public class Sprite : Object
	{
		Texture2D _texture;
		Rect _rect;

		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			// The pivot and pixelsPerUnit arguments are not kept in this stub; Unity's sprite
			// stores both.
			return new Sprite { _texture = texture, _rect = rect, name = texture != null ? texture.name : "" };
		}

		public Texture2D texture { get { return _texture; } }
		public Rect rect { get { return _rect; } }
	}
}
