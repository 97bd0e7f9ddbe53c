// Unity engine stand-in: RenderTexture (pixels only from Graphics.Blit; cameras draw nothing), RenderTextureFormat, RenderTextureReadWrite, Graphics, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGBFloat = 11 }
	public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

	public class RenderTexture : Texture
	{
		// the texts of the text meshes a camera rendered into it: the stand-in draws no glyphs, so this is what a texture read from it shows
		internal string drawnText;
		static readonly List<RenderTexture> freeTemporaries = new List<RenderTexture>();
		Color32[] pixels;   // null until something is blitted in: reads as clear
		bool created;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format == RenderTextureFormat.Default ? RenderTextureFormat.ARGB32 : format;
			sRGB = readWrite == RenderTextureReadWrite.sRGB;
		}

		public static RenderTexture active { get; set; }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool sRGB { get; private set; }
		public int antiAliasing { get; set; } = 1;
		public override int width { get { return m_Width; } set { m_Width = value; pixels = null; } }
		public override int height { get { return m_Height; } set { m_Height = value; pixels = null; } }

		public bool IsCreated() { return created; }
		public void DiscardContents() { pixels = null; }

		internal override Color32[] ReadablePixels() { return pixels; }
		internal Color32[] WritablePixels()
		{
			created = true;
			if (pixels == null || pixels.Length != m_Width * m_Height) pixels = new Color32[Math.Max(0, m_Width * m_Height)];
			return pixels;
		}

		// a released temporary of the same size and format is handed out again, as Unity does
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
		{
			RenderTextureFormat f = format == RenderTextureFormat.Default ? RenderTextureFormat.ARGB32 : format;
			for (int i = 0; i < freeTemporaries.Count; i++)
			{
				RenderTexture t = freeTemporaries[i];
				if (!t) { freeTemporaries.RemoveAt(i--); continue; }
				if (t.width == width && t.height == height && t.depth == depthBuffer && t.format == f && t.antiAliasing == antiAliasing)
				{
					freeTemporaries.RemoveAt(i);
					t.pixels = null;
					return t;
				}
			}
			RenderTexture rt = new RenderTexture(width, height, depthBuffer, f, readWrite);
			rt.antiAliasing = antiAliasing;
			rt.name = "TempBuffer " + rt.GetInstanceID() + " " + width + "x" + height;
			return rt;
		}
		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null && !freeTemporaries.Contains(temp)) freeTemporaries.Add(temp);
		}

		internal static void Reset()
		{
			active = null;
			freeTemporaries.Clear();
		}
	}

	public static class Graphics
	{
		// copies the source's pixels (nearest sample, scaled to fit) into dest; a material's shader is not run
		public static void Blit(Texture source, RenderTexture dest)
		{
			if (dest == null || source == null) return;
			dest.drawnText = (source as RenderTexture)?.drawnText;
			Color32[] from = source.ReadablePixels();
			Color32[] to = dest.WritablePixels();
			if (from == null) { Array.Clear(to, 0, to.Length); return; }
			int sw = source.width, sh = source.height, dw = dest.width, dh = dest.height;
			if (sw <= 0 || sh <= 0) return;
			for (int y = 0; y < dh; y++)
			{
				int sy = Math.Min(sh - 1, (int)((y + 0.5f) * sh / dh));
				for (int x = 0; x < dw; x++)
				{
					int sx = Math.Min(sw - 1, (int)((x + 0.5f) * sw / dw));
					int si = sy * sw + sx;
					to[y * dw + x] = si < from.Length ? from[si] : new Color32(0, 0, 0, 0);
				}
			}
		}
		public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest); }

		public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }

		// in OnGUI a texture drawn on the screen: it goes into the frame's draw list like GUI.DrawTexture
		static void Draw(Rect screenRect, Texture texture)
		{
			if (texture == null || Event.current == null) return;
			GUI.Record("Texture", screenRect, null, texture);
		}
		public static void DrawTexture(Rect screenRect, Texture texture) { Draw(screenRect, texture); }
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { Draw(screenRect, texture); }
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color, Material mat = null) { Draw(screenRect, texture); }
	}
}
