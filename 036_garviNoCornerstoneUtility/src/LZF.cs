using System;

namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// LZF compression for bulk data and video frames sent to devices.
    /// The stream is a series of runs, each starting with a control byte:
    /// below 32 it is a literal run of (control + 1) bytes; otherwise the top three bits hold the
    /// back-reference length minus 2 (7 means one more length byte follows) and the low five bits
    /// with the next byte hold the offset minus 1 (up to 8192 bytes back).
    /// An instance keeps its hash table between calls, so one instance serves one thread.
    /// </summary>
    public class LZF
    {
        private const int HashLog = 14;
        private const int HashSize = 1 << HashLog;
        private const int MaxLiteral = 32;
        private const int MaxOffset = 8192;
        private const int MaxReference = 7 + 255 + 2;

        // Positions are stored plus one, so 0 marks an empty slot.
        private readonly int[] hashTable = new int[HashSize];

        /// <summary>
        /// Compresses the first inputLength bytes of input into output.
        /// Returns the number of bytes written, or 0 when output is too small (or input empty).
        /// </summary>
        public int Compress(byte[] input, int inputLength, byte[] output, int outputLength)
        {
            if (inputLength <= 0 || outputLength <= 0)
            {
                return 0;
            }

            Array.Clear(hashTable, 0, HashSize);

            int ip = 0;
            int op = 1;     // output[0] is the control byte of the first literal run
            int lit = 0;

            while (ip < inputLength)
            {
                if (ip + 2 < inputLength)
                {
                    int h = Hash(input, ip);
                    int r = hashTable[h] - 1;
                    hashTable[h] = ip + 1;
                    int off = ip - r - 1;

                    if (r >= 0 && off < MaxOffset
                        && input[r] == input[ip] && input[r + 1] == input[ip + 1] && input[r + 2] == input[ip + 2])
                    {
                        int maxLen = Math.Min(inputLength - ip, MaxReference);
                        int len = 3;
                        while (len < maxLen && input[r + len] == input[ip + len])
                        {
                            len++;
                        }

                        // Close the literal run before the reference, or drop its unused control byte.
                        if (lit > 0)
                        {
                            output[op - lit - 1] = (byte)(lit - 1);
                        }
                        else
                        {
                            op--;
                        }

                        int code = len - 2;
                        if (op + (code >= 7 ? 3 : 2) + 1 > outputLength)
                        {
                            return 0;
                        }
                        if (code < 7)
                        {
                            output[op++] = (byte)((code << 5) + (off >> 8));
                        }
                        else
                        {
                            output[op++] = (byte)((7 << 5) + (off >> 8));
                            output[op++] = (byte)(code - 7);
                        }
                        output[op++] = (byte)off;

                        // Start the next literal run.
                        lit = 0;
                        op++;

                        for (int k = ip + 1; k < ip + len && k + 2 < inputLength; k++)
                        {
                            hashTable[Hash(input, k)] = k + 1;
                        }
                        ip += len;
                        continue;
                    }
                }

                if (op >= outputLength)
                {
                    return 0;
                }
                output[op++] = input[ip++];
                lit++;
                if (lit == MaxLiteral)
                {
                    output[op - lit - 1] = (byte)(lit - 1);
                    lit = 0;
                    if (op >= outputLength)
                    {
                        return 0;
                    }
                    op++;
                }
            }

            if (lit > 0)
            {
                output[op - lit - 1] = (byte)(lit - 1);
            }
            else
            {
                op--;
            }
            return op;
        }

        /// <summary>
        /// Decompresses the first inputLength bytes of input into output.
        /// Returns the number of bytes written, or 0 when the data is malformed or output is too small.
        /// </summary>
        public int Decompress(byte[] input, int inputLength, byte[] output, int outputLength)
        {
            int ip = 0;
            int op = 0;

            while (ip < inputLength)
            {
                int ctrl = input[ip++];
                if (ctrl < 32)
                {
                    int count = ctrl + 1;
                    if (op + count > outputLength || ip + count > inputLength)
                    {
                        return 0;
                    }
                    Buffer.BlockCopy(input, ip, output, op, count);
                    ip += count;
                    op += count;
                }
                else
                {
                    int len = ctrl >> 5;
                    if (len == 7)
                    {
                        if (ip >= inputLength)
                        {
                            return 0;
                        }
                        len += input[ip++];
                    }
                    if (ip >= inputLength)
                    {
                        return 0;
                    }
                    int r = op - ((ctrl & 0x1f) << 8) - input[ip++] - 1;
                    len += 2;
                    if (r < 0 || op + len > outputLength)
                    {
                        return 0;
                    }
                    // Byte by byte, since the reference may overlap what is being written.
                    for (int i = 0; i < len; i++)
                    {
                        output[op++] = output[r++];
                    }
                }
            }
            return op;
        }

        private static int Hash(byte[] data, int pos)
        {
            uint v = (uint)((data[pos] << 16) | (data[pos + 1] << 8) | data[pos + 2]);
            return (int)((v * 2654435761u) >> (32 - HashLog));
        }
    }
}
