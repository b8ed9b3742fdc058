using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Tests.ExamView
{
    /// <summary>
    /// Lays out small test (.tst) and bank (.bnk) files field by field, in the order the readers
    /// read them (ExamViewTest.Load, ExamViewBank.Load, ExamViewTestV5.Load). Fields the tests do
    /// not look at are zero.
    /// </summary>
    internal static class ExamViewFiles
    {
        public class Question
        {
            public int Id;
            public int Type;
            public int[] TypeArea = new int[6];
            public int Points;
            public string Text;
            public string Answer;
            public Variable[] Variables = new Variable[0];
            public string NationalStandard;
            public string State;                     // a test's state names are its questions' states
            public string StateStandard;
        }

        public class Variable
        {
            public string Name;
            public string Definition = string.Empty;
            public int VarType;
            public int AlgType = 1;
            public double Value;
        }

        /// <summary>Question stem, then the choice table: \x10 a. \x11 text \x11 b. ...</summary>
        public static string Choices(string stem, params string[] choices)
        {
            var sb = new StringBuilder(stem).Append('\x10');
            for (int i = 0; i < choices.Length; i++)
            {
                sb.Append((char)('a' + i)).Append('.').Append('\x11').Append(choices[i]).Append('\x11');
            }
            return sb.ToString();
        }

        /// <summary>A version 6 test: 16-byte signature and a zlib body (1968-byte header, no banks).</summary>
        public static byte[] TestV6(string name, params Question[] questions)
        {
            return TestV6(name, 0, questions);
        }

        /// <summary>A version 6 test with matching groups (ids 1, 2, ...) that have no choice text.</summary>
        public static byte[] TestV6(string name, int matchingGroups, params Question[] questions)
        {
            var body = new BinaryWriter(new MemoryStream());
            Wide(body, name, 360);
            body.Write(new byte[504 - 360]);
            string[] states = questions.Select(q => q.State).Where(st => st != null).Distinct().ToArray();
            for (int i = 0; i < 51; i++)
            {
                Wide(body, i < states.Length ? states[i] : string.Empty, 8);   // 504 StateNames
            }
            body.Write(new byte[1800 - 912]);
            body.Write(questions.Length);            // 1800 NumQuestions
            body.Write(0);                           // NumNarratives
            body.Write(matchingGroups);              // NumMatchingGroups
            body.Write(new byte[1968 - 1812]);       // ..., numBanks = 0
            foreach (var q in questions)
            {
                WriteQuestion(body, q, states);
            }
            WriteMatchingGroups(body, matchingGroups);
            return Signed("FSCTST", 6, body);
        }

        /// <summary>A version 6 bank: 4092-byte header (BankId, Name, ... NumQuestions at 3928).</summary>
        public static byte[] BankV6(int bankId, string name, params Question[] questions)
        {
            return BankV6(bankId, name, 0, questions);
        }

        /// <summary>A version 6 bank with matching groups (ids 1, 2, ...) that have no choice text.</summary>
        public static byte[] BankV6(int bankId, string name, int matchingGroups, params Question[] questions)
        {
            var body = new BinaryWriter(new MemoryStream());
            body.Write(bankId);
            Wide(body, name, 360);
            body.Write(new byte[3928 - 364]);
            body.Write(questions.Length);
            body.Write(0);                           // NumNarratives
            body.Write(matchingGroups);              // NumMatchingGroups
            body.Write(new byte[4092 - 3940]);
            foreach (var q in questions)
            {
                WriteQuestion(body, q, new string[0]);
            }
            WriteMatchingGroups(body, matchingGroups);
            return Signed("FSCBNK", 6, body);
        }

        /// <summary>
        /// A version 5 test (uncompressed, narrow text): 1276-byte header, a 340-byte head per
        /// question whose WP offsets count from the start of the file, then the WP blocks, each
        /// passed through the format's block coder (the container's Encrypt).
        /// </summary>
        public static byte[] TestV5(string name, Func<byte[], byte[]> coder, params Question[] questions)
        {
            var body = new BinaryWriter(new MemoryStream());
            byte[] field = new byte[180];
            Encoding.ASCII.GetBytes(name).CopyTo(field, 0);
            body.Write(field);
            body.Write(new byte[1152 - 180]);
            body.Write(questions.Length);            // 1152 NumQuestions
            body.Write(new byte[1276 - 1156]);       // narratives, groups, ..., numBanks = 0
            long blocks = 1276 + 340 * questions.Length;
            var data = new MemoryStream();
            foreach (var q in questions)
            {
                body.Write(q.Id);
                body.Write(1);
                body.Write(q.Type);
                body.Write(0);
                body.Write(0);
                foreach (string text in new[] { q.Text, q.Answer })
                {
                    body.Write(text != null ? (int)(16 + blocks + data.Length) : 0);
                    byte[] block = text != null ? NarrowWPBlock(text, coder) : new byte[0];
                    data.Write(block, 0, block.Length);
                }
                foreach (int v in q.TypeArea)
                {
                    body.Write(v);
                }
                body.Write(new byte[4 * 7]);         // variable group, sizes and offsets: none
                body.Write(new byte[4 * (4 + 51 + 5 + 2)]);
                body.Write(0);                       // AnswerSpace
                body.Write(q.Points);
                body.Write(0);                       // four flag bytes
            }
            body.Write(data.ToArray());
            return Signed("FSCTST", 5, body);
        }

        /// <summary>A version 5 WP block: size, then the coded header ints, narrow text and table records.</summary>
        private static byte[] NarrowWPBlock(string text, Func<byte[], byte[]> coder)
        {
            int cells = text.Split('\x11').Length - 1;
            int tables = cells > 0 ? 1 : 0;
            var w = new BinaryWriter(new MemoryStream());
            w.Write(6);
            w.Write(text.Length);
            w.Write(new byte[4 * 7]);
            w.Write(tables);
            w.Write(cells);
            w.Write(0);
            w.Write(0);                              // narrow characters
            w.Write(0);
            w.Write(Encoding.ASCII.GetBytes(text + "\0"));
            w.Write(new byte[tables * 20 + cells * 52]);
            byte[] coded = coder(((MemoryStream)w.BaseStream).ToArray());
            var block = new BinaryWriter(new MemoryStream());
            block.Write(coded.Length + 4);
            block.Write(coded);
            return ((MemoryStream)block.BaseStream).ToArray();
        }

        /// <summary>The 540-byte question record, its info strings (standards), variables and two WP blocks.</summary>
        private static void WriteQuestion(BinaryWriter w, Question q, string[] states)
        {
            w.Write(q.Id);
            w.Write(1);                              // bank
            w.Write(q.Type);
            w.Write(0);                              // narrative id
            w.Write(0);                              // narrative bank
            w.Write(q.Text != null ? 1 : 0);
            w.Write(q.Answer != null ? 1 : 0);
            foreach (int v in q.TypeArea)
            {
                w.Write(v);
            }
            w.Write(0);                              // VarGroupId
            w.Write(0);                              // CreateTime
            w.Write(q.Variables.Length);
            w.Write(0);                              // Flags
            w.Write(new byte[4 * 3]);                // difficulty .. objective offsets
            w.Write(q.NationalStandard != null ? 1 : 0);
            for (int i = 0; i < 51; i++)
            {
                w.Write(i == Array.IndexOf(states, q.State) ? 1 : 0);
            }
            w.Write(new byte[4 * (5 + 51 + 2)]);
            w.Write(0);                              // AnswerSpace
            w.Write(q.Points);
            w.Write(0);                              // four flag bytes
            string info = string.Concat(new[] { q.NationalStandard, q.StateStandard }.Where(st => st != null).Select(st => st + "\0"));
            w.Write(info.Length > 0 ? 4 + info.Length * 2 : 0);
            w.Write(Encoding.Unicode.GetBytes(info));
            byte[] variables = VariableBlock(q.Variables);
            w.Write(variables.Length > 0 ? variables.Length + 4 : 0);
            w.Write(variables);
            if (q.Text != null)
            {
                w.Write(WPBlock(q.Text));
            }
            if (q.Answer != null)
            {
                w.Write(WPBlock(q.Answer));
            }
        }

        /// <summary>48-byte group records: id, bank, choices, columns, has-text flag 0, no variables.</summary>
        private static void WriteMatchingGroups(BinaryWriter w, int count)
        {
            for (int i = 1; i <= count; i++)
            {
                w.Write(i);
                w.Write(new byte[44]);
            }
        }

        /// <summary>Variables: 8 ints and a double each, then name, definition and value text.</summary>
        private static byte[] VariableBlock(Variable[] variables)
        {
            var w = new BinaryWriter(new MemoryStream());
            foreach (var v in variables)
            {
                w.Write(v.Name.Length);
                w.Write(v.Definition.Length);
                w.Write(0);                          // string length
                w.Write(v.VarType);
                w.Write(v.AlgType);
                w.Write(0);                          // format
                w.Write(0);                          // decimals
                w.Write(1);                          // flags: leading zeros
                w.Write(v.Value);
                w.Write(Encoding.Unicode.GetBytes(v.Name + "\0"));
                if (v.Definition.Length > 0)
                {
                    w.Write(Encoding.Unicode.GetBytes(v.Definition + "\0"));
                }
                w.Write((short)0);                   // value terminator
            }
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        /// <summary>
        /// A word-processor block: size, 14 header ints, wide text, then one 20-byte table record
        /// and a 52-byte cell record for every cell separator (\x11) when the text has a table.
        /// </summary>
        public static byte[] WPBlock(string text)
        {
            int cells = text.Split('\x11').Length - 1;
            int tables = cells > 0 ? 1 : 0;
            var w = new BinaryWriter(new MemoryStream());
            w.Write(4 + 56 + (text.Length + 1) * 2 + tables * 20 + cells * 52);
            w.Write(6);                              // DataVersion
            w.Write(text.Length);
            w.Write(new byte[4 * 7]);                // rulers .. sections: none
            w.Write(tables);
            w.Write(cells);
            w.Write(0);                              // objects
            w.Write(1);                              // WideChars
            w.Write(0);                              // ContentFlags
            w.Write(Encoding.Unicode.GetBytes(text + "\0"));
            w.Write(new byte[tables * 20 + cells * 52]);
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        public static void Wide(BinaryWriter w, string text, int bytes)
        {
            byte[] field = new byte[bytes];
            byte[] encoded = Encoding.Unicode.GetBytes(text);
            Array.Copy(encoded, field, Math.Min(encoded.Length, bytes));
            w.Write(field);
        }

        private static byte[] Signed(string kind, int major, BinaryWriter body)
        {
            byte[] raw = ((MemoryStream)body.BaseStream).ToArray();
            var file = new List<byte>(Encoding.ASCII.GetBytes((kind + "#W#" + major + "#0").PadRight(16, '#')));
            file.AddRange(major >= 6 ? Ionic.Zlib.ZlibStream.CompressBuffer(raw) : raw);
            return file.ToArray();
        }

        public static string Save(byte[] contents, string extension)
        {
            string path = Path.Combine(Path.GetTempPath(), "ev-" + Guid.NewGuid().ToString("N") + extension);
            File.WriteAllBytes(path, contents);
            return path;
        }
    }
}
