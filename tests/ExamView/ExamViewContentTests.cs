using System.Drawing;
using System.IO;
using System.Linq;
using garviNo.ExamViewContent;
using Xunit;
using F = Tests.ExamView.ExamViewFiles;

namespace Tests.ExamView
{
    [Collection("Drawing")]
    public class ExamViewContentTests
    {
        internal static F.Question MultipleChoice()
        {
            // TypeArea: answer index, scramble, choices, columns.
            return new F.Question { Id = 11, Type = (int)QuestionType.MultipleChoice, TypeArea = new[] { 1, 0, 3, 1, 0, 0 }, Points = 2, Text = F.Choices("What is 2 + 3?", "4", "5", "6") };
        }

        internal static F.Question TrueFalse()
        {
            return new F.Question { Id = 12, Type = (int)QuestionType.TrueFalse, Points = 1, Text = "Water boils at 100 degrees Celsius at sea level." };
        }

        internal static F.Question ShortAnswerWithVariables()
        {
            return new F.Question
            {
                Id = 13,
                Type = (int)QuestionType.ShortAnswer,
                Points = 3,
                Text = "What is a times 4 plus 1?",
                Answer = "b",
                Variables = new[]
                {
                    new F.Variable { Name = "c", Definition = "b - a", VarType = (int)VariableType.VARTYPE_NORMAL },
                    new F.Variable { Name = "a", VarType = (int)VariableType.VARTYPE_CONST, Value = 3 },
                    new F.Variable { Name = "b", Definition = "a*4 + 1", VarType = (int)VariableType.VARTYPE_NORMAL },
                    new F.Variable { Name = "", Definition = "b > a", VarType = (int)VariableType.VARTYPE_CONDITION },
                },
            };
        }

        internal static ExamViewContentContainer LoadTest()
        {
            return ExamViewFile.Load(F.Save(F.TestV6("Unit 1 Quiz", MultipleChoice(), TrueFalse(), ShortAnswerWithVariables()), ".tst"));
        }

        [Fact]
        public void VersionSixTestLoadsItsQuestionsAndAnswers()
        {
            var test = LoadTest();

            Assert.IsType<ExamViewTest>(test);
            Assert.Equal(6, test.MajorVersion);
            Assert.Equal("Unit 1 Quiz", test.Name);
            Assert.Equal(new[] { QuestionType.MultipleChoice, QuestionType.TrueFalse, QuestionType.ShortAnswer }, test.Questions.Select(q => q.Type).ToArray());

            var mc = test.Questions[0];
            Assert.Equal("What is 2 + 3?", mc.ExtractedValues.QuestionText);
            Assert.Equal(new[] { "4", "5", "6" }, mc.AnswerChoices);
            Assert.Equal(new[] { "5" }, mc.CorrectAnswers);
            Assert.Equal(2, mc.QuestionInfo.Points);

            Assert.Equal(new[] { bool.TrueString }, test.Questions[1].CorrectAnswers);
            Assert.Equal(new[] { "b" }, test.Questions[2].CorrectAnswers);
            Assert.Equal(4, test.Questions[2].AllVariables.Length);
        }

        [Fact]
        public void VersionSixBankLoadsItsQuestions()
        {
            var bank = ExamViewFile.Load(F.Save(F.BankV6(7, "Algebra Bank", MultipleChoice(), TrueFalse()), ".bnk"));

            Assert.IsType<ExamViewBank>(bank);
            Assert.Equal("Algebra Bank", bank.Name);
            Assert.Equal(7u, bank.BankHeaderInfo.BankId);
            Assert.Equal(2, bank.Questions.Count);
            Assert.Equal(new[] { "5" }, bank.Questions[0].CorrectAnswers);
            Assert.Equal(QuestionType.TrueFalse, bank.Questions[1].Type);
        }

        [Fact]
        public void AMatchingGroupWithoutChoiceTextLoadsInATestAndABank()
        {
            var test = ExamViewFile.Load(F.Save(F.TestV6("Groups", 1, TrueFalse()), ".tst"));
            var bank = ExamViewFile.Load(F.Save(F.BankV6(7, "Groups", 1, TrueFalse()), ".bnk"));

            foreach (var content in new[] { test, bank })
            {
                Assert.Equal(1u, content.MatchingGroups.Single().GroupID);
                Assert.Null(content.MatchingGroups[0].MatchingWPData);
                Assert.Equal(new[] { bool.TrueString }, content.Questions[0].CorrectAnswers);
            }
        }

        [Fact]
        public void VersionFiveTestLoadsItsQuestionsAndAnswers()
        {
            var coder = ExamViewFile.Load(F.Save(F.TestV6("coder"), ".tst"));
            var test = ExamViewFile.Load(F.Save(F.TestV5("Old Quiz", coder.Encrypt, MultipleChoice(), TrueFalse()), ".tst"));

            Assert.IsType<ExamViewTestV5>(test);
            Assert.Equal("Old Quiz", test.Name.TrimEnd('\0'));
            Assert.Equal(2, test.Questions.Count);
            Assert.Equal("What is 2 + 3?", test.Questions[0].ExtractedValues.QuestionText);
            Assert.Equal(new[] { "5" }, test.Questions[0].CorrectAnswers);
            Assert.Equal(2, test.Questions[0].QuestionInfo.Points);
            Assert.Equal(new[] { bool.TrueString }, test.Questions[1].CorrectAnswers);
        }

        /// <summary>
        /// The version 1-4 readers keep what they read in private fields; the Desktop's self-paced
        /// start refuses those files as too old before anything reads their questions.
        /// </summary>
        [Fact]
        public void SelfPacedStartRefusesAVersionFourTestAndTakesAVersionSixOne()
        {
            byte[] header = System.Text.Encoding.ASCII.GetBytes("FSCTST#W#4#0####");
            string v4 = F.Save(header.Concat(new byte[2048]).ToArray(), ".tst");
            var start = new SteamPunkMessaging.StartSelfPacedTestMessage { TestType = SteamPunkMessaging.SelfPacedTestType.ExamView, ExamViewFilePath = v4 };
            ExamViewContentContainer content;

            var result = garviNo.Desktop.SRS.SrsSessionUtility.CheckSelfPacedTestFailure(start, null, out content);
            Assert.IsType<ExamViewTestV4>(content);
            Assert.False(result.Success);
            Assert.Equal(SteamPunkMessaging.StartSelfPacedFailure.ExamViewVersionTooOld, result.FailureReason);

            start.ExamViewFilePath = F.Save(F.TestV6("Unit 1 Quiz", MultipleChoice()), ".tst");
            result = garviNo.Desktop.SRS.SrsSessionUtility.CheckSelfPacedTestFailure(start, null, out content);
            Assert.True(result.Success);
            Assert.Equal(new[] { "5" }, content.Questions[0].CorrectAnswers);
        }

        [Fact]
        public void AFileWithoutAnExamViewSignatureIsRejected()
        {
            string path = F.Save(System.Text.Encoding.ASCII.GetBytes("NOTANEXAMVIEWFILE..."), ".tst");
            Assert.Throws<System.FormatException>(() => ExamViewFile.Load(path));

            // A bank cut short is rejected too, not returned half read: a version 6 bank without
            // its last 100 bytes, and banks of the older versions that end inside their header.
            byte[] bank = F.BankV6(7, "Algebra Bank", MultipleChoice(), TrueFalse());
            byte[] body = Ionic.Zlib.ZlibStream.UncompressBuffer(bank.Skip(16).ToArray());
            byte[] cut = bank.Take(16).Concat(Ionic.Zlib.ZlibStream.CompressBuffer(body.Take(body.Length - 100).ToArray())).ToArray();
            Assert.Throws<System.FormatException>(() => ExamViewFile.Load(F.Save(cut, ".bnk")));
            foreach (string signature in new[] { "FSCBNK01", "FSCBNK#W#3#1####", "FSCBNK#W#3#60###", "FSCBNK#W#4#0####", "FSCBNK#W#5#0####" })
            {
                string shortBank = F.Save(System.Text.Encoding.ASCII.GetBytes(signature).Concat(new byte[64]).ToArray(), ".bnk");
                Assert.Throws<System.FormatException>(() => ExamViewFile.Load(shortBank));
            }
        }

        [Fact]
        public void VariablesRecalculateToTheValuesTheirDefinitionsGive()
        {
            var test = LoadTest();

            Assert.True(ExamViewFile.RecalculateVariables(2, test));

            var variables = test.Questions[2].AllVariables.ToDictionary(v => v.name);
            Assert.Equal(13, variables["b"].value);
            Assert.Equal("13", variables["b"].stringValue);
            Assert.Equal(10, variables["c"].value);
            Assert.Equal(1, variables["(condition)"].value);
        }

        [Fact]
        public void AConditionThatNeverHoldsStopsTheRecalculation()
        {
            var question = ShortAnswerWithVariables();
            question.Variables = new[]
            {
                new F.Variable { Name = "a", Definition = "rand(1, 3)", VarType = (int)VariableType.VARTYPE_NORMAL },
                new F.Variable { Name = "", Definition = "a > 5", VarType = (int)VariableType.VARTYPE_CONDITION },
            };
            var test = ExamViewFile.Load(F.Save(F.TestV6("Never", question), ".tst"));

            Assert.Throws<System.FormatException>(() => ExamViewFile.RecalculateVariables(0, test));
            Assert.InRange(test.Questions[0].AllVariables[0].value, 1, 3);
        }

        [Fact]
        public void AVariableOfAnUnknownNameStopsTheRecalculation()
        {
            var question = ShortAnswerWithVariables();
            question.Variables = new[] { new F.Variable { Name = "a", Definition = "half(4)", VarType = (int)VariableType.VARTYPE_NORMAL } };
            var test = ExamViewFile.Load(F.Save(F.TestV6("Unknown", question), ".tst"));

            var recalc = System.Threading.Tasks.Task.Run(() => Assert.Throws<System.FormatException>(() => ExamViewFile.RecalculateVariables(0, test)));
            Assert.True(recalc.Wait(30000));
        }

        [Fact]
        public void AnEquationRendersToANonEmptyBitmap()
        {
            // Equation block: DataSize, the 40-byte header, then the packed text: a style
            // (tag 9: master, override, size) and the characters, ended by 0.
            var text = new MemoryStream();
            var t = new BinaryWriter(text);
            t.Write((byte)9); t.Write(-1); t.Write(-1); t.Write(-1);
            t.Write(System.Text.Encoding.ASCII.GetBytes("x+1=2"));
            t.Write((byte)0);
            byte[] packed = text.ToArray();

            var block = new MemoryStream();
            var w = new BinaryWriter(block);
            w.Write(40 + packed.Length);             // DataSize
            w.Write(6); w.Write(40 + packed.Length); w.Write(packed.Length);
            w.Write(1); w.Write(1); w.Write(0); w.Write(1); w.Write(0); w.Write(0); w.Write(0);
            w.Write(packed);

            var record = new EquationRecord { DataSize = 40 + packed.Length };
            var equation = new WPEquation { fVersion = 6, objEQRect = new RECT { right = 200, bottom = 60 } };
            equation.SetDefaultPreferences(record);
            block.Seek(4, SeekOrigin.Begin);
            equation.UnpackEquationHeader(record, block);

            using (Bitmap bitmap = equation.InitNUnpackDrawingEQ(record, block, 0, block.Position - 4, null))
            {
                Assert.True(Drawn(bitmap) > 0);
            }
        }

        [Fact]
        public void SymbolFontArrowsAndIntegralPieceMapToTheirCharacters()
        {
            // Symbol-font bytes 226-228 (up-down arrow, up-down double arrow, maps-to) and 244 (integral connector).
            WPEquation.FillFSCSymbol();
            Assert.Equal("\u2195\u21D5\u21A6\u23AE", string.Concat(new[] { 226, 227, 228, 244 }.Select(b => char.ConvertFromUtf32(WPEquation.SymbolCharTable[b]))));
        }

        [Fact]
        public void AGraphRendersToANonEmptyBitmap()
        {
            var font = new globalFontInfo { FontName = "Arial", PointSize = 8 };
            var axis = new WPGraphAxisRecordW { label = "x", unitsPerTick = 1, ticksPerInch = 4, ticksPerLabel = 2, axisWidth = 1, axisColor = 1, fontInfo = font, showTickMarks = true, labelTickMarks = true };
            var parabola = new WPGraphEquationRecordW
            {
                equationType = 0, color = 2, shade = -1, continuous = 1, drawEquation = 1, minDomain = "-3", maxDomain = "3", condition = string.Empty,
                info = new WPGraphEqRecordW { function = new WPGraphEqFunctionRecordW { f = "x^2 - 2" } },
            };
            var graphObject = new ExamViewGraph
            {
                centerX = "0", centerY = "0", minX = "-5", minY = "-5", graphType = 0, numEquations = 1,
                axis = new[] { axis, axis }, display = new WPGraphDisplayRecordW { backgroundColor = 8 }, wpEq = new[] { parabola },
            };
            var graph = new WPGraph { objGraphRect = new RECT { right = 240, bottom = 240 } };

            using (Bitmap bitmap = graph.ConvertGraphObjectToBitmap(graphObject, null))
            {
                Assert.True(Drawn(bitmap) > 100);
            }
        }

        /// <summary>Pixels that are neither transparent nor white.</summary>
        private static int Drawn(Bitmap bitmap)
        {
            int count = 0;
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    if (c.A > 0 && !(c.R > 240 && c.G > 240 && c.B > 240))
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }
}
