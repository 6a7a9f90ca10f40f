/*
 * Turns a string into raw Deflate bytes and back again. Both directions use UTF-16 little-endian
 * text, so a round trip returns the original string.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace IxlevelShared
{
    public static class CompressionExtensions
    {
        public static Byte[] ToCompressedByteArray(this String source)
        {
            using (var sourceStream = new MemoryStream(Encoding.Unicode.GetBytes(source)))
            {
                using (var compressedStream = new MemoryStream())
                {
                    // With leaveOpen true, compressedStream stays usable after the deflate stream
                    // is disposed. That dispose must come before ToArray, because it flushes the
                    // final compressed block.
                    using (var deflate = new DeflateStream(compressedStream, CompressionMode.Compress, true))
                    {
                        sourceStream.WriteTo(deflate);
                    }
                    return compressedStream.ToArray();
                }
            }
        }

        public static String ToUncompressedString(this byte[] source)
        {
            using (var sourceStream = new MemoryStream(source))
            {
                using (var deflate = new DeflateStream(sourceStream, CompressionMode.Decompress))
                {
                    // Decoding must use the same UTF-16 encoding the compressor used, or the text
                    // comes out garbled.
                    using (var streamReader = new StreamReader(deflate, Encoding.Unicode))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
            }
        }
    }
}
