// Stands in for CLZF2, the LZF byte compressor the game packs its save and stats files with.
// Written from the callers in src/ (Garnodex.GameController): Compress and Decompress round-trip; here
// the bytes are gzip-packed by System.IO.Compression rather than LZF.
using System.IO;
using System.IO.Compression;

public static class CLZF2
{
	public static byte[] Compress(byte[] inputBytes)
	{
		using (MemoryStream output = new MemoryStream())
		{
			using (GZipStream gz = new GZipStream(output, CompressionLevel.Optimal))
				gz.Write(inputBytes, 0, inputBytes.Length);
			return output.ToArray();
		}
	}

	public static byte[] Decompress(byte[] inputBytes)
	{
		using (GZipStream gz = new GZipStream(new MemoryStream(inputBytes), CompressionMode.Decompress))
		using (MemoryStream output = new MemoryStream())
		{
			gz.CopyTo(output);
			return output.ToArray();
		}
	}
}
