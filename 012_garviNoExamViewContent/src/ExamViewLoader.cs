/*
 * Turns a raw test or bank file into a container. ParseSignature reads the 16-byte header to get
 * the file type, platform and version. That version selects a concrete subclass. A fresh reader is
 * then built over the bytes after the header, zlib-decompressed for major version 6 and above, and
 * the subclass's Load consumes it. The GZip Decompress helper is separate and is not called by
 * Load.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace garviNo.ExamViewContent
{    
    // Potential schemes: W1, W2, W3, W3#1, W3#2, W3#3
    //                    M1, M2, M3, M3#1, M3#2, M3#3

    public class ExamViewLoader
    {
        internal ExamViewLoader()
        {
        }
        
        internal ExamViewContentContainer Load(BinaryReader reader, byte[] entireContents)
        {
            ExamViewContentContainer examViewFile = null;

            // Load the signature and find out the type of the file and its platform origin
            ExamViewFileType fileType = ExamViewFileType.Invalid;
            ExamViewPlatformOrigin platformOrigin = ExamViewPlatformOrigin.Invalid;
            int majorVersion = 0;
            int minorVersion = 0; 
            // This consumes the first 16 bytes of the caller's reader; after that, the body is
            // read from entireContents instead of from that reader.
            ParseSignature(reader, out fileType, out platformOrigin, out majorVersion, out minorVersion);

            if (fileType == ExamViewFileType.Test)
            {
                switch (majorVersion)
                {
                    case 1:
                        examViewFile = new ExamViewTestV1(platformOrigin, majorVersion, minorVersion);
                        break;
                    case 3:
                        // Only minor version 60 gets its own class, so 3.60 maps to
                        // ExamViewTestV36 while 3.1 maps to ExamViewTestV3; the bank branch below
                        // follows the same rule.
                        if (minorVersion == 60)
                        {
                            examViewFile = new ExamViewTestV36(platformOrigin, majorVersion, minorVersion);
                        }
                        else
                        {
                            examViewFile = new ExamViewTestV3(platformOrigin, majorVersion, minorVersion);
                        }
                        break;
                    case 4:
                        examViewFile = new ExamViewTestV4(platformOrigin, majorVersion, minorVersion);
                        break;
                    case 5:
                        examViewFile = new ExamViewTestV5(platformOrigin, majorVersion, minorVersion);
                        break;
                    default:
                        // Any other major version, such as 6 or above, uses the generic
                        // ExamViewTest.
                        examViewFile = new ExamViewTest(platformOrigin, majorVersion, minorVersion);
                        break;
                }
            }
            else if (fileType == ExamViewFileType.Bank)
            {
                switch (majorVersion)
                {
                    case 1:
                        examViewFile = new ExamViewBankV1(platformOrigin, majorVersion, minorVersion);
                        break;
                    case 3:
                        if (minorVersion == 60)
                        {
                            examViewFile = new ExamViewBankV36(platformOrigin, majorVersion, minorVersion);
                        }
                        else
                        {
                            examViewFile = new ExamViewBankV3(platformOrigin, majorVersion, minorVersion);
                        }
                        break;
                    case 4:
                        examViewFile = new ExamViewBankV4(platformOrigin, majorVersion, minorVersion);
                        break;
                    case 5:
                        examViewFile = new ExamViewBankV5(platformOrigin, majorVersion, minorVersion);
                        break;
                    default:
                        examViewFile = new ExamViewBank(platformOrigin, majorVersion, minorVersion);
                        break;
                }
            }
            else
            {
                throw new FormatException("Not a valid ExamView data file");
            }

            if (majorVersion < 6)
            {
                // The full signature header is 16 bytes.
                int offset = 16;

                // 8 byte offset for non-versioned files.
                if (majorVersion <= 3 && minorVersion == 0)
                {
                    offset = 8;
                }

                // A file shorter than the offset gives a negative length here and throws, which
                // ExamViewFile.Load reports as FormatException.
                byte[] substring = new byte[entireContents.Length - offset];
                Array.Copy(entireContents, offset, substring, 0, substring.Length);
                using (MemoryStream memStream = new MemoryStream(substring))
                {
                    // This reassigns only the local parameter; on this path the caller's reader
                    // stays open and is disposed by the caller.
                    reader = new BinaryReader(memStream, Encoding.UTF8);
                    examViewFile.Load(reader);
                }
            }
            else if (majorVersion >= 6)
            {
                byte[] substring = new byte[entireContents.Length - 16];
                Array.Copy(entireContents, 16, substring, 0, substring.Length);
                // For major version 6 and up, everything after the fixed 16-byte header is
                // zlib-compressed, and Load parses the decompressed bytes.
                byte[] decompressedBytes = garviNo.Cornerstone.Utility.Compression.DecompressZLib(substring);
                // Closing the BinaryReader also closes its underlying file stream, since
                // BinaryReader closes its stream by default.
                reader.Close();

                using (MemoryStream memStream = new MemoryStream(decompressedBytes))
                {
                    reader = new BinaryReader(memStream);
                    examViewFile.Load(reader);
                }
            }

            return examViewFile;
        }

        public static byte[] Decompress(byte[] data)
        {
            // The input is copied into a seekable stream and rewound to position 0 before
            // GZipStream reads from it.
            MemoryStream input = new MemoryStream();
            input.Write(data, 0, data.Length);
            input.Position = 0;

            // decompress
            GZipStream gzip = new GZipStream(input, CompressionMode.Decompress);
            MemoryStream output = new MemoryStream();
            byte[] buff = new byte[4096];
            int read = -1;
            // The output is read in 4096-byte chunks until Read returns 0, then all chunks are
            // returned as one array.
            while ((read = gzip.Read(buff, 0, buff.Length)) > 0)
            {
                output.Write(buff, 0, read);
            }

            return output.ToArray();
        }

        /// <summary>
        /// Parses and validates the file signature.
        /// </summary>
        private void ParseSignature(BinaryReader reader, out ExamViewFileType fileType, out ExamViewPlatformOrigin platformOrigin, out int majorVersion, out int minorVersion)
        {
            try
            {
                // The header is read as 16 ASCII bytes; any byte above 127 decodes as '?'.
                byte[] buffer = reader.ReadBytes(16);
                string[] sigInfo = new string[4];
                string sigStr = System.Text.Encoding.ASCII.GetString(buffer);
                // The character at index 7 picks the layout. A 1, 2 or 3 there means fixed fields:
                // the first 8 characters, platform W, and minor 0. For '1' and '2' the major
                // version is 1, and for '3' it is 3.
                char firstZeroChar = sigStr[7];
                string platform = "W";
                string major = "1";
                string minor = "0";

                sigInfo[0] = sigStr.Substring(0, 8);
                sigInfo[1] = platform;
                sigInfo[2] = major;
                sigInfo[3] = minor;

                switch (firstZeroChar)
                {
                    case '3':
                        // v3 sig - "FSCTST1W#3#1" versus "FSCTST1W31"
                        major = "3";
                        sigInfo[2] = major;
                        break;
                    case '1':
                    case '2':
                        // Before V3 the minor version was not stored.
                        sigInfo[2] = major;
                        break;
                }

                // Please note that MAC files are now basically the same as Windows but with a new signature...
                if (firstZeroChar != '1' && firstZeroChar != '2' && firstZeroChar != '3')
                {
                    // Other headers are split on '#', with empty pieces dropped, and the tokens
                    // are read as type, platform, major, minor. For example, tokens FSCBNK, M, 5
                    // and 0 give a Mac bank at 5.0. Fewer than four tokens throws on indexing.
                    sigInfo = sigStr.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                }

                // Contains is used rather than equality, so the type token may carry extra
                // characters around the marker.
                if (sigInfo[0].Contains("FSCTST"))
                {
                    fileType = ExamViewFileType.Test;
                }
                else if (sigInfo[0].Contains("FSCBNK"))
                {
                    fileType = ExamViewFileType.Bank;
                }
                else
                {
                    throw new FormatException("Not a valid ExamView data file: the header type is invalid"); 
                }

                if (sigInfo[1] == "W")
                {
                    platformOrigin = ExamViewPlatformOrigin.Windows;
                }
                else if (sigInfo[1] == "M")
                {
                    platformOrigin = ExamViewPlatformOrigin.Mac;
                }
                else
                {
                    throw new FormatException("Not a valid ExamView data file: the header platform origin is invalid");
                }

                // Parse throws on a non-numeric token. The catch below rewraps every failure,
                // including the type and platform FormatExceptions above, as one FormatException
                // with the header-version message.
                majorVersion = Int32.Parse(sigInfo[2]);
                minorVersion = Int32.Parse(sigInfo[3]);

            }
            catch (Exception e)
            {
                throw new FormatException("Not a valid ExamView data file: the header version is invalid", e);
            }
        }
    }
}
