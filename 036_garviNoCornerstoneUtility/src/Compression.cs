/*
 * Wraps System.IO.Compression and Ionic.Zlib to turn byte arrays into raw deflate data and back,
 * to unpack GZip and zlib data, and to read a seekable stream into an array. Compress pairs with
 * the two-argument Decompress, which needs the original length from the caller because raw deflate
 * data stores no size.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace garviNo.Cornerstone.Utility
{
    public class Compression
    {
        public Compression() { }

        public static byte[] Compress(byte[] buffer)
        {
            byte[] compBuffer = new byte[buffer.Length];
            using (MemoryStream ms = new MemoryStream())
            {
                // leaveOpen is true so that disposing the DeflateStream flushes its last
                // compressed block into ms without closing ms, which is read back below.
                using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Compress, true))
                {
                    ds.Write(buffer, 0, buffer.Length);
                }
                // Rewind, since writing left the position at the end of the compressed data.
                ms.Position = 0;
                compBuffer = new byte[ms.Length];
                ms.Read(compBuffer, 0, compBuffer.Length);
            }
            return compBuffer;
        }

        public static byte[] Decompress(byte[] compressedBuffer, int uncompressedLength)
        {
            // If the data inflates to fewer than uncompressedLength bytes the tail stays zero;
            // bytes beyond that length are never read.
            byte[] uncompressedBuffer = new byte[uncompressedLength];

            using (MemoryStream ms = new MemoryStream(compressedBuffer))
            {
                using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Decompress))
                {
                    int totalRead = 0;
                    int read;
                    while (totalRead < uncompressedBuffer.Length
                        && (read = ds.Read(uncompressedBuffer, totalRead, uncompressedBuffer.Length - totalRead)) > 0)
                    {
                        totalRead += read;
                    }
                }
            }
            return uncompressedBuffer;
        }

        public static byte[] Decompress(byte[] compressedBuffer)
        {
            byte[] uncompressedBuffer = null;

            using (MemoryStream ms = new MemoryStream(compressedBuffer))
            {
                // This overload reads GZip-framed data, not the raw deflate form Compress writes,
                // and collects output 4096 bytes at a time.
                using (GZipStream ds = new GZipStream(ms, CompressionMode.Decompress))
                {
                    using( MemoryStream ms2 = new MemoryStream() )
                    {
                        byte[] buffer = new byte[4096];
                        int len;
                        while ((len = ds.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            ms2.Write(buffer, 0, len);
                        }
                        uncompressedBuffer = ms2.ToArray();
                    }
                }
            }
            return uncompressedBuffer;
        }

        public static byte[] ReadToEnd(Stream stream)
        {
            long originalPosition = stream.Position;
            // Reads from the start whatever the current position, which the finally block
            // restores; the stream must support seeking.
            stream.Position = 0;

            try
            {
                byte[] readBuffer = new byte[4096];

                int totalBytesRead = 0;
                int bytesRead;

                while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;

                    // When the buffer is full, one extra byte decides whether to grow. For a
                    // 5000-byte stream, reads fill 4096, ReadByte gets byte 4097, the buffer
                    // doubles to 8192, the next read adds 903, then 0 ends the loop and the result
                    // is trimmed to 5000.
                    if (totalBytesRead == readBuffer.Length)
                    {
                        int nextByte = stream.ReadByte();
                        if (nextByte != -1)
                        {
                            byte[] temp = new byte[readBuffer.Length * 2];
                            Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
                            Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);
                            readBuffer = temp;
                            totalBytesRead++;
                        }
                    }
                }

                byte[] buffer = readBuffer;
                if (readBuffer.Length != totalBytesRead)
                {
                    buffer = new byte[totalBytesRead];
                    Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                }
                return buffer;
            }
            finally
            {
                stream.Position = originalPosition;
            }
        }

        public static byte[] DecompressZLib(byte[] compressedBuffer)
        {
            return Ionic.Zlib.ZlibStream.UncompressBuffer(compressedBuffer);
        }
    }
}
