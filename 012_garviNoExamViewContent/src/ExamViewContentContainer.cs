/*
 * Holds everything parsed from a test or bank file: the narrative, question, matching-group,
 * instruction, header and footer lists, plus the test and bank header records. Platform origin and
 * version are fixed when a version-specific subclass is built, and are exposed read-only.
 * ExamViewLoader calls the subclass's Load override, which fills the collections. The protected
 * helpers turn fixed-length byte fields from the reader into strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace garviNo.ExamViewContent
{
    /// <summary>
    /// ExamViewContentContainer is the container that holds all metadata in the test or bank file.
    /// </summary>
    public abstract partial class ExamViewContentContainer
    {
        /// <summary>
        /// These three fields are assigned only in the constructor, so the defaults here are always
        /// overwritten before any property can read them.
        /// </summary>
        private int majorVersion = 0;
        private int minorVersion = 0;
        private ExamViewPlatformOrigin platformOrigin = ExamViewPlatformOrigin.Invalid;
        protected string password;

        /// <summary>
        /// ExamViewLoader calls this after the signature header is stripped, so the reader starts
        /// at the first byte of the body.
        /// </summary>
        abstract internal void Load(BinaryReader reader);

        internal ExamViewContentContainer(ExamViewPlatformOrigin platformOrigin, int majorVersion, int minorVersion)
        {
            // Every collection and both header records are created here, so they are non-null
            // before Load runs and stay non-null even if Load reads nothing.
            this.Narratives = new List<ExamViewNarrative>();
            this.Questions = new List<ExamViewQuestion>();
            this.MatchingGroups = new List<ExamViewMatchingGroups>();
            this.Instructions = new List<ExamViewInstructions>();
            this.Headers = new List<ExamViewHeaders>();
            this.Footers = new List<ExamViewFooters>();
            this.TestHeaderInfo = new TestRecordHeaderInfo();
            this.BankHeaderInfo = new BankRecordHeaderInfo();

            this.platformOrigin = platformOrigin;
            this.majorVersion = majorVersion;
            this.minorVersion = minorVersion;
        }

        protected string ReadWCharString(BinaryReader reader, int length)
        {
            // ReadBytes can return fewer than length bytes at end of stream, so the decoded string
            // may be shorter than the field.
            byte[] unicodeBytes = reader.ReadBytes(length);
            return ReadWCharString(unicodeBytes);
        }

        protected string ReadWCharStringExtra(BinaryReader reader, int length)
        {
            byte[] unicodeBytes = reader.ReadBytes(length);
            // Unlike the two-argument form, this passes the requested length on to the byte-array
            // overload.
            return ReadWCharString(unicodeBytes, length);
        }

        protected string ReadCharString(BinaryReader reader, int length)
        {
            string byteString;
            byte[] unicodeBytes = reader.ReadBytes(length);
            // Decodes as UTF-8, and any embedded NUL padding stays in the result; GetString can
            // trim it afterwards.
            byteString = Encoding.UTF8.GetString(unicodeBytes);
            return byteString;
        }

        protected string ConvertByteArrayToString(byte[] strBytes)
        {
            return Encoding.UTF8.GetString(strBytes);
        }

        protected string GetString(string str)
        {
            // Returns the text before the first NUL only when that NUL is past index 0. For
            // example, "AB\0C" stops the loop at i = 2 and gives "AB". A string with no NUL, or
            // one that starts with NUL, leaves i at 0 and yields an empty string.
            int i = 0;
            string newStr = "";
            if (!String.IsNullOrEmpty(str) && str.IndexOf('\0') > 0)
            {
                for (; str[i] != 0 && i < str.Length; i++) ;
            }
            if (i > 0)
            {
                // Make a new string without the extra \0
                newStr = str.Substring(0, i);
            }
            return newStr;
        }

        /// <summary>
        /// XORs every byte in place and returns the same array, so the caller's buffer is changed.
        /// Because XOR undoes itself, calling this again on the result restores the input.
        /// </summary>
        public byte[] Encrypt(byte[] packedBytes)
        /// <summary>
        /// A dummy encryption to prevent casual viewing of the test bank contents.
        /// </summary>
        /// <param name="packedBytes"></param>
        /// <returns></returns>
        {
            string key = "*6Jx9ij%z#!w";
            for (int i = 0; i < packedBytes.Length; i++)
            {
                // The cast wraps the index every 256 bytes; for example, index 300 becomes 44,
                // which is then XORed with the key character at 300 % key.Length.
                int remaining = (byte)i;
                int result = remaining ^ (byte)key[i % key.Length];
                packedBytes[i] = (byte)((byte)packedBytes[i] ^ (byte)result);
            }

            return packedBytes;
        }

        public ExamViewPlatformOrigin PlatformOrigin
        {
            get
            {
                return platformOrigin;
            }
        }

        public int MajorVersion
        {
            get
            {
                return majorVersion;
            }
        }

        public int MinorVersion
        {
            get
            {
                return minorVersion;
            }
        }

        /// <summary>
        /// The test header name wins over the bank header name. Both header records are always
        /// created in the constructor, so the bank name is used only when the test name is null. If
        /// both names are null, the result is an empty string.
        /// </summary>
        public string Name
        {
            get
            {
                string name = string.Empty;
                if (TestHeaderInfo != null && TestHeaderInfo.Name != null)
                {
                    name = TestHeaderInfo.Name;
                }
                else if (BankHeaderInfo != null && BankHeaderInfo.Name != null)
                {
                    name = BankHeaderInfo.Name;
                }

                return name;
            }
        }

        /// <summary>
        /// The path that was used to load this container. 
        /// </summary>
        public string FilePath { get; internal set; }

        public List<ExamViewNarrative> Narratives { get; private set; }

        public List<ExamViewQuestion> Questions { get; private set; }

        public List<ExamViewMatchingGroups> MatchingGroups { get; private set; }

        public TestRecordHeaderInfo TestHeaderInfo { get; private set; }

        public BankRecordHeaderInfo BankHeaderInfo { get; private set; }

        public List<ExamViewInstructions> Instructions { get; private set; }

        public List<ExamViewHeaders> Headers { get; private set; }

        public List<ExamViewFooters> Footers { get; private set; }
    }
}
