// Unity engine stand-in: Texture and Texture2D with real pixels (get/set, blocks, ReadPixels, PNG load and save), TextureFormat, FilterMode, TextureWrapMode, written from the game's callers.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public virtual int height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
		public int anisoLevel { get; set; } = 1;

		// The pixels the CPU can read, bottom row first (width * height), or null when it has none.
		// Texture2D.ReadPixels reads the active RenderTexture through this.
		internal virtual Color32[] ReadablePixels()
		{
			return null;
		}
	}

	// A texture whose pixels live in memory: Color32 per pixel, row 0 at the bottom, as in Unity.
	public sealed class Texture2D : Texture
	{
		private Color32[] m_Pixels;
		private TextureFormat m_Format;
		private bool m_Bogus;
		private bool m_Readable = true;
		private bool m_ReportedUnreadable;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			if (width < 0 || height < 0)
			{
				throw new ArgumentException("Texture2D: width and height must not be negative (" + width + "x" + height + ")");
			}
			m_Format = format;
			Allocate(width, height);
		}

		public override int width
		{
			get { return m_Width; }
			set { throw new NotSupportedException("Texture2D.width can not be set; use Resize"); }
		}

		public override int height
		{
			get { return m_Height; }
			set { throw new NotSupportedException("Texture2D.height can not be set; use Resize"); }
		}

		public TextureFormat format
		{
			get { return m_Format; }
		}

		internal override Color32[] ReadablePixels()
		{
			return m_Pixels;
		}

		private void Allocate(int w, int h)
		{
			m_Width = w;
			m_Height = h;
			m_Pixels = new Color32[w * h];
		}

		private bool HasAlpha
		{
			get { return m_Format != TextureFormat.RGB24 && m_Format != TextureFormat.RGB565 && m_Format != TextureFormat.DXT1; }
		}

		private Color32 Stored(Color32 c)
		{
			if (!HasAlpha)
			{
				c.a = 255;
			}
			return c;
		}

		// A coordinate outside the texture is clamped or repeated, as its wrapMode says.
		private int Wrap(int v, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp)
			{
				return v < 0 ? 0 : (v >= size ? size - 1 : v);
			}
			int m = v % size;
			return m < 0 ? m + size : m;
		}

		private void CheckBlock(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
			{
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + ", " + y + ", " + blockWidth + "x" + blockHeight + " in " + m_Width + "x" + m_Height + " '" + name + "')");
			}
		}

		private void CheckReadable()
		{
			if (!m_Readable && !m_ReportedUnreadable)
			{
				m_ReportedUnreadable = true;
				Debug.LogError("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts. You can make the texture readable in the Texture Import Settings.");
			}
		}

		private static void CheckLength(int length, int needed)
		{
			if (length < needed)
			{
				throw new ArgumentException("Array size must be at least width*height (" + needed + "), it is " + length);
			}
		}

		// ---------------------------------------------------------------- single pixels

		public void SetPixel(int x, int y, Color color)
		{
			CheckReadable();
			if (m_Pixels.Length == 0)
			{
				return;
			}
			m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)] = Stored(color);
		}

		// ---------------------------------------------------------------- blocks

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckReadable();
			CheckBlock(x, y, blockWidth, blockHeight);
			Color[] result = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
			{
				int src = (y + row) * m_Width + x;
				int dst = row * blockWidth;
				for (int col = 0; col < blockWidth; col++)
				{
					result[dst + col] = m_Pixels[src + col];
				}
			}
			return result;
		}

		public Color32[] GetPixels32()
		{
			CheckReadable();
			return (Color32[])m_Pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, m_Width, m_Height, colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (colors == null)
			{
				throw new ArgumentNullException("colors");
			}
			SetPixels32(x, y, blockWidth, blockHeight, Array.ConvertAll(colors, c => (Color32)c));
		}

		public void SetPixels32(Color32[] colors)
		{
			SetPixels32(0, 0, m_Width, m_Height, colors);
		}

		public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
		{
			CheckReadable();
			if (colors == null)
			{
				throw new ArgumentNullException("colors");
			}
			CheckBlock(x, y, blockWidth, blockHeight);
			CheckLength(colors.Length, blockWidth * blockHeight);
			for (int row = 0; row < blockHeight; row++)
			{
				int dst = (y + row) * m_Width + x;
				int src = row * blockWidth;
				for (int col = 0; col < blockWidth; col++)
				{
					m_Pixels[dst + col] = Stored(colors[src + col]);
				}
			}
		}

		// ---------------------------------------------------------------- whole texture

		// Uploads the pixels to the GPU in Unity; here they are already what is drawn. A texture made no
		// longer readable keeps its pixels, but reading or writing them then logs Unity's error once.
		public void Apply()
		{
			Apply(true, false);
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
			if (makeNoLongerReadable)
			{
				m_Readable = false;
			}
		}

		// Unity compresses to DXT only where the GPU reads it; the headless device reads no compressed
		// format, so the texture keeps its format and pixels, as Unity leaves it on such a device.
		public void Compress(bool highQuality)
		{
			CheckReadable();
		}

		// Copies a rect of the active RenderTexture (or of the screen, which shows nothing here: clear)
		// to (destX, destY); both have their origin at the bottom left.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			CheckReadable();
			Texture target = RenderTexture.active;
			if (RenderTexture.active != null && RenderTexture.active.drawnText != null) name = RenderTexture.active.drawnText;
			Color32[] from = target != null ? target.ReadablePixels() : null;
			int fromWidth = target != null ? target.width : Screen.width;
			int fromHeight = target != null ? target.height : Screen.height;
			int sx = (int)source.x;
			int sy = (int)source.y;
			int w = (int)source.width;
			int h = (int)source.height;
			for (int row = 0; row < h; row++)
			{
				int ty = destY + row;
				int fy = sy + row;
				if (ty < 0 || ty >= m_Height)
				{
					continue;
				}
				for (int col = 0; col < w; col++)
				{
					int tx = destX + col;
					int fx = sx + col;
					if (tx < 0 || tx >= m_Width)
					{
						continue;
					}
					Color32 c = new Color32(0, 0, 0, 0);
					if (from != null && fx >= 0 && fy >= 0 && fx < fromWidth && fy < fromHeight && fy * fromWidth + fx < from.Length)
					{
						c = from[fy * fromWidth + fx];
					}
					m_Pixels[ty * m_Width + tx] = Stored(c);
				}
			}
		}

		// Loads a PNG (decoded) or a JPG (its size, pixels grey); the texture takes the image's size.
		// Bytes of neither leave the 8x8 placeholder Unity shows then, and isBogus() says so.
		public bool LoadImage(byte[] data)
		{
			return LoadImage(data, false);
		}

		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			int w;
			int h;
			Color32[] pixels;
			if (data != null && ImageCodec.TryDecodePng(data, out w, out h, out pixels))
			{
				m_Format = TextureFormat.ARGB32;
			}
			else if (data != null && ImageCodec.TryReadJpegSize(data, out w, out h))
			{
				m_Format = TextureFormat.RGB24;
				pixels = new Color32[w * h];
				for (int i = 0; i < pixels.Length; i++)
				{
					pixels[i] = new Color32(128, 128, 128, 255);
				}
			}
			else
			{
				m_Format = TextureFormat.ARGB32;
				Allocate(8, 8);
				for (int i = 0; i < m_Pixels.Length; i++)
				{
					m_Pixels[i] = new Color32(255, 0, 0, 255);
				}
				m_Bogus = true;
				return false;
			}
			m_Width = w;
			m_Height = h;
			m_Pixels = pixels;
			m_Bogus = false;
			m_Readable = !markNonReadable;
			return true;
		}

		// True while the texture holds the placeholder of an image that could not be loaded.
		public bool isBogus()
		{
			return m_Bogus;
		}

		public byte[] EncodeToPNG()
		{
			return ImageCodec.EncodePng(m_Width, m_Height, m_Pixels);
		}
	}
}
