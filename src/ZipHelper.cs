using System.IO;
using System.IO.Compression;

/// <summary>
/// Unpacks the gzip data the server sends for version and notice texts.
/// </summary>
public static class ZipHelper
{
    public static byte[] Decompress(byte[] data)
    {
        using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
        using (MemoryStream output = new MemoryStream())
        {
            zip.CopyTo(output);
            return output.ToArray();
        }
    }
}
