// Stand-in for the CLZF plug-in (C# LZF compression): a string compressed to bytes and back, the compression done by System.IO.Compression (Deflate), written from the game's callers.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

public class CLZF
{
	// the UTF-8 bytes of the string, compressed
	public static byte[] CompressStringToBytes(string text)
	{
		if (text == null) throw new ArgumentNullException("text");
		byte[] raw = Encoding.UTF8.GetBytes(text);
		using (MemoryStream output = new MemoryStream())
		{
			using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
			{
				deflate.Write(raw, 0, raw.Length);
			}
			return output.ToArray();
		}
	}

	// the string back from bytes made by CompressStringToBytes; throws InvalidDataException on bytes that are not such data
	public static string DecompressBytesToString(byte[] compressed)
	{
		if (compressed == null) throw new ArgumentNullException("compressed");
		using (MemoryStream input = new MemoryStream(compressed))
		using (DeflateStream inflate = new DeflateStream(input, CompressionMode.Decompress))
		using (MemoryStream output = new MemoryStream())
		{
			inflate.CopyTo(output);
			return Encoding.UTF8.GetString(output.ToArray());
		}
	}
}
