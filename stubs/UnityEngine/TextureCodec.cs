// Unity engine stand-in: image codec behind Texture2D.LoadImage / EncodeToPNG (PNG read and write with System.IO.Compression, JPEG size only), own code.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// Turns Color32 pixel arrays into PNG bytes and back, and reads a JPEG's size, for Texture2D's
	/// EncodeToPNG and LoadImage. Encoding writes the bottom-first rows in PNG's top-first order,
	/// starts each row with filter byte 0, zlib-compresses them and wraps the result in IHDR, IDAT
	/// and IEND chunks, each ending in a CRC-32 of its type and data from a table built on first
	/// use. Decoding walks the chunks, joins the IDAT data before inflating it, then unfilters each
	/// scanline against the one before and turns its samples into Color32 by color type, storing
	/// rows bottom first; an interlaced image takes seven such passes, each with its own start and
	/// step. Malformed data that throws one of the four caught exception types gives false, while
	/// any other exception propagates.
	/// </summary>
	internal static class ImageCodec
	{
		private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		private static uint[] s_CrcTable;

		// ---------------------------------------------------------------- PNG writing

		// RGBA, 8 bits, no interlace; pixels are bottom row first (Unity's order), PNG rows top first.
		public static byte[] EncodePng(int width, int height, Color32[] pixels)
		{
			byte[] raw = new byte[height * (width * 4 + 1)];
			int pos = 0;
			for (int row = height - 1; row >= 0; row--)
			{
				raw[pos++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[row * width + x];
					raw[pos++] = c.r;
					raw[pos++] = c.g;
					raw[pos++] = c.b;
					raw[pos++] = c.a;
				}
			}
			byte[] compressed;
			using (MemoryStream ms = new MemoryStream())
			{
				using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true))
				{
					z.Write(raw, 0, raw.Length);
				}
				compressed = ms.ToArray();
			}
			using (MemoryStream png = new MemoryStream())
			{
				png.Write(PngSignature, 0, PngSignature.Length);
				byte[] header = new byte[13];
				WriteBigEndian(header, 0, (uint)width);
				WriteBigEndian(header, 4, (uint)height);
				header[8] = 8;
				header[9] = 6;
				WriteChunk(png, "IHDR", header);
				WriteChunk(png, "IDAT", compressed);
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			WriteBigEndian(len, 0, (uint)data.Length);
			s.Write(len, 0, 4);
			byte[] typeAndData = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
			{
				typeAndData[i] = (byte)type[i];
			}
			Buffer.BlockCopy(data, 0, typeAndData, 4, data.Length);
			s.Write(typeAndData, 0, typeAndData.Length);
			byte[] crc = new byte[4];
			WriteBigEndian(crc, 0, Crc32(typeAndData));
			s.Write(crc, 0, 4);
		}

		private static void WriteBigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		private static uint ReadBigEndian(byte[] b, int at)
		{
			return ((uint)b[at] << 24) | ((uint)b[at + 1] << 16) | ((uint)b[at + 2] << 8) | b[at + 3];
		}

		private static uint Crc32(byte[] data)
		{
			if (s_CrcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[n] = c;
				}
				s_CrcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data)
			{
				crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFFu;
		}

		// ---------------------------------------------------------------- PNG reading

		// Decodes grey, grey+alpha, RGB, RGBA (8 or 16 bits) and palette images (1-8 bits, tRNS alpha),
		// interlaced or not. Pixels come out bottom row first.
		public static bool TryDecodePng(byte[] data, out int width, out int height, out Color32[] pixels)
		{
			width = 0;
			height = 0;
			pixels = null;
			if (data.Length < 8)
			{
				return false;
			}
			for (int i = 0; i < 8; i++)
			{
				if (data[i] != PngSignature[i])
				{
					return false;
				}
			}
			try
			{
				return Decode(data, out width, out height, out pixels);
			}
			catch (Exception e)
			{
				if (e is InvalidDataException || e is IndexOutOfRangeException || e is ArgumentException || e is EndOfStreamException)
				{
					return false;
				}
				throw;
			}
		}

		private static bool Decode(byte[] data, out int width, out int height, out Color32[] pixels)
		{
			width = 0;
			height = 0;
			pixels = null;
			int bitDepth = 0;
			int colorType = 0;
			int interlace = 0;
			byte[] palette = null;
			byte[] transparency = null;
			MemoryStream idat = new MemoryStream();
			int pos = 8;
			while (pos + 8 <= data.Length)
			{
				int length = (int)ReadBigEndian(data, pos);
				string type = new string(new char[] { (char)data[pos + 4], (char)data[pos + 5], (char)data[pos + 6], (char)data[pos + 7] });
				int start = pos + 8;
				if (length < 0 || start + length > data.Length)
				{
					return false;
				}
				if (type == "IHDR")
				{
					width = (int)ReadBigEndian(data, start);
					height = (int)ReadBigEndian(data, start + 4);
					bitDepth = data[start + 8];
					colorType = data[start + 9];
					interlace = data[start + 12];
				}
				else if (type == "PLTE")
				{
					palette = new byte[length];
					Buffer.BlockCopy(data, start, palette, 0, length);
				}
				else if (type == "tRNS")
				{
					transparency = new byte[length];
					Buffer.BlockCopy(data, start, transparency, 0, length);
				}
				else if (type == "IDAT")
				{
					idat.Write(data, start, length);
				}
				else if (type == "IEND")
				{
					break;
				}
				pos = start + length + 4;
			}
			if (width <= 0 || height <= 0 || bitDepth == 0)
			{
				return false;
			}
			int channels;
			switch (colorType)
			{
				case 0: channels = 1; break;
				case 2: channels = 3; break;
				case 3: channels = 1; break;
				case 4: channels = 2; break;
				case 6: channels = 4; break;
				default: return false;
			}
			if (colorType == 3 && palette == null)
			{
				return false;
			}
			byte[] raw;
			idat.Position = 0;
			using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
			using (MemoryStream outStream = new MemoryStream())
			{
				z.CopyTo(outStream);
				raw = outStream.ToArray();
			}
			int bitsPerPixel = channels * bitDepth;
			int bytesPerPixel = Math.Max(1, bitsPerPixel / 8);
			Color32[] result = new Color32[width * height];
			int offset = 0;
			if (interlace == 0)
			{
				DecodePass(raw, ref offset, width, height, 0, 0, 1, 1, bitsPerPixel, bytesPerPixel, colorType, bitDepth, palette, transparency, result, width, height);
			}
			else
			{
				int[] startX = { 0, 4, 0, 2, 0, 1, 0 };
				int[] startY = { 0, 0, 4, 0, 2, 0, 1 };
				int[] stepX = { 8, 8, 4, 4, 2, 2, 1 };
				int[] stepY = { 8, 8, 8, 4, 4, 2, 2 };
				for (int p = 0; p < 7; p++)
				{
					int pw = (width - startX[p] + stepX[p] - 1) / stepX[p];
					int ph = (height - startY[p] + stepY[p] - 1) / stepY[p];
					if (pw > 0 && ph > 0)
					{
						DecodePass(raw, ref offset, pw, ph, startX[p], startY[p], stepX[p], stepY[p], bitsPerPixel, bytesPerPixel, colorType, bitDepth, palette, transparency, result, width, height);
					}
				}
			}
			pixels = result;
			return true;
		}

		private static void DecodePass(byte[] raw, ref int offset, int pw, int ph, int x0, int y0, int dx, int dy, int bitsPerPixel, int bytesPerPixel,
			int colorType, int bitDepth, byte[] palette, byte[] transparency, Color32[] result, int width, int height)
		{
			int stride = (pw * bitsPerPixel + 7) / 8;
			byte[] previous = new byte[stride];
			byte[] line = new byte[stride];
			for (int row = 0; row < ph; row++)
			{
				int filter = raw[offset++];
				Buffer.BlockCopy(raw, offset, line, 0, stride);
				offset += stride;
				Unfilter(filter, line, previous, bytesPerPixel);
				int y = y0 + row * dy;
				for (int col = 0; col < pw; col++)
				{
					int x = x0 + col * dx;
					result[(height - 1 - y) * width + x] = PixelAt(line, col, colorType, bitDepth, palette, transparency);
				}
				byte[] swap = previous;
				previous = line;
				line = swap;
			}
		}

		private static void Unfilter(int filter, byte[] line, byte[] previous, int bpp)
		{
			for (int i = 0; i < line.Length; i++)
			{
				int left = i >= bpp ? line[i - bpp] : 0;
				int up = previous[i];
				int upLeft = i >= bpp ? previous[i - bpp] : 0;
				int add;
				switch (filter)
				{
					case 0: add = 0; break;
					case 1: add = left; break;
					case 2: add = up; break;
					case 3: add = (left + up) / 2; break;
					case 4: add = Paeth(left, up, upLeft); break;
					default: throw new InvalidDataException("PNG: unknown filter " + filter);
				}
				line[i] = (byte)(line[i] + add);
			}
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a);
			int pb = Math.Abs(p - b);
			int pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc)
			{
				return a;
			}
			return pb <= pc ? b : c;
		}

		// Sample 'index' of a line (channel 'index' of pixel 'index / channels'), scaled to 8 bits.
		private static int Sample(byte[] line, int index, int bitDepth)
		{
			switch (bitDepth)
			{
				case 8:
					return line[index];
				case 16:
					return line[index * 2];
				default:
				{
					int bit = index * bitDepth;
					int v = (line[bit >> 3] >> (8 - bitDepth - (bit & 7))) & ((1 << bitDepth) - 1);
					return v;
				}
			}
		}

		private static byte Scale(int v, int bitDepth)
		{
			if (bitDepth >= 8)
			{
				return (byte)v;
			}
			return (byte)(v * 255 / ((1 << bitDepth) - 1));
		}

		private static Color32 PixelAt(byte[] line, int x, int colorType, int bitDepth, byte[] palette, byte[] transparency)
		{
			switch (colorType)
			{
				case 0:
				{
					byte g = Scale(Sample(line, x, bitDepth), bitDepth);
					byte a = 255;
					if (transparency != null && transparency.Length >= 2 && bitDepth <= 8 && Sample(line, x, bitDepth) == transparency[1])
					{
						a = 0;
					}
					return new Color32(g, g, g, a);
				}
				case 2:
				{
					byte r = (byte)Sample(line, x * 3, bitDepth);
					byte g = (byte)Sample(line, x * 3 + 1, bitDepth);
					byte b = (byte)Sample(line, x * 3 + 2, bitDepth);
					byte a = 255;
					if (transparency != null && transparency.Length >= 6 && bitDepth == 8 && r == transparency[1] && g == transparency[3] && b == transparency[5])
					{
						a = 0;
					}
					return new Color32(r, g, b, a);
				}
				case 3:
				{
					int i = Sample(line, x, bitDepth);
					if (i * 3 + 2 >= palette.Length)
					{
						return new Color32(0, 0, 0, 255);
					}
					byte a = transparency != null && i < transparency.Length ? transparency[i] : (byte)255;
					return new Color32(palette[i * 3], palette[i * 3 + 1], palette[i * 3 + 2], a);
				}
				case 4:
				{
					byte g = (byte)Sample(line, x * 2, bitDepth);
					return new Color32(g, g, g, (byte)Sample(line, x * 2 + 1, bitDepth));
				}
				default:
					return new Color32((byte)Sample(line, x * 4, bitDepth), (byte)Sample(line, x * 4 + 1, bitDepth), (byte)Sample(line, x * 4 + 2, bitDepth), (byte)Sample(line, x * 4 + 3, bitDepth));
			}
		}

		// ---------------------------------------------------------------- JPEG

		// The size from the first start-of-frame marker (baseline, progressive, ...).
		public static bool TryReadJpegSize(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
			{
				return false;
			}
			int pos = 2;
			while (pos + 4 <= data.Length)
			{
				if (data[pos] != 0xFF)
				{
					return false;
				}
				int marker = data[pos + 1];
				if (marker == 0xFF)
				{
					pos++;
					continue;
				}
				if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
				{
					pos += 2;
					continue;
				}
				int length = (data[pos + 2] << 8) | data[pos + 3];
				bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (startOfFrame)
				{
					if (pos + 9 > data.Length)
					{
						return false;
					}
					height = (data[pos + 5] << 8) | data[pos + 6];
					width = (data[pos + 7] << 8) | data[pos + 8];
					return width > 0 && height > 0;
				}
				if (marker == 0xD9 || marker == 0xDA)
				{
					return false;
				}
				pos += 2 + length;
			}
			return false;
		}
	}
}
