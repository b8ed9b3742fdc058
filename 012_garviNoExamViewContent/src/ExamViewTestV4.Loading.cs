/*
 * Reads one binary test file into this object's fields, walking a fixed-layout header, a bank
 * list, three record tables (questions, narratives, matching groups) and then the length-prefixed
 * instruction, header and footer blocks. A single cursor, pos, marks where the next table record
 * or block starts. Each record's payloads sit elsewhere in the stream, so they are reached by
 * seeking to stored offsets, and pos then brings the reader back. The header flag arrays decide
 * later how many trailing blocks exist. InitEquationTemplates runs before the first ReadWPData
 * call, and EnsureAvailable checks lengths read from the file before the matching reads.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace garviNo.ExamViewContent
{
    public partial class ExamViewTestV4 : ExamViewContentContainer
    {
        /// <summary>
        /// Throws EndOfStreamException when fewer than count bytes remain between the current
        /// position and the end of the stream, so a length taken from the file fails here rather
        /// than in a short read. A zero or negative count always passes, because the remaining
        /// length is never negative. For example, with Length 1000 and Position 900, a count of 100
        /// passes and a count of 101 throws.
        /// </summary>
        private static void EnsureAvailable(BinaryReader reader, long count)
        {
            if (count > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new EndOfStreamException();
        }

        /// <summary>
        /// Reads the fixed test header, then the bank list, then one record per question, narrative
        /// and matching group, and finally the instruction, header and footer blocks. Each record
        /// table is walked through pos, while the record's payloads are reached by seeking to
        /// stored offsets, so the reader jumps back to pos before every record. Any exception stops
        /// the load, is written to the console and is then rethrown to the caller.
        /// </summary>
        internal override void Load(BinaryReader reader)
        {
            try
            {
                // Fixed-width text fields are read with ReadChars, so any unused tail of a field
                // stays inside the string. The byte width of each field depends on the reader's
                // encoding.
                this.testName = new string(reader.ReadChars(180));
                this.testPassword = new string(reader.ReadChars(21));
                // Flags stored as Int32 count as true only when positive, so zero and negative
                // values both load as false. The same test is used for every Int32 and Int16 flag
                // below.
                this.showTestTitle = reader.ReadInt32() > 0;
                // Advances the stream past three chars between the title flag and the flag arrays,
                // keeping every later field aligned.
                char[] tmp = reader.ReadChars(3);

                // These four flag arrays, sized 13, 3 and 2, decide whether each of the matching
                // 13 instruction, 3 header and 2 footer blocks at the end of the file is present.
                this.hasWPInstruction = new bool[13];
                for (int i = 0; i < 13; ++i)
                    this.hasWPInstruction[i] = reader.ReadInt32() > 0;

                this.showInstruction = new bool[13];
                for (int i = 0; i < 13; ++i)
                    this.showInstruction[i] = reader.ReadInt32() > 0;

                this.hasHeader = new bool[3];
                for (int i = 0; i < 3; ++i)
                    this.hasHeader[i] = reader.ReadInt32() > 0;

                this.hasFooter = new bool[2];
                for (int i = 0; i < 2; ++i)
                    this.hasFooter[i] = reader.ReadInt32() > 0;

                this.testVersion = reader.ReadInt32();
                this.testFileHeaderFlags = reader.ReadInt16() > 0;

                // The three largest IDs and the following Int32 are read only to keep the header
                // aligned; the records are not checked against them.
                this.maxQuestionID = reader.ReadUInt32();
                this.maxNarrativeID = reader.ReadUInt32();
                this.maxGroupID = reader.ReadUInt32();
                this.unused = reader.ReadUInt32();

                // Each state name is a 2-char field followed by two more chars that are read past.
                // EQ_CODE_MIDDLEUPPERHORZBRACE also sizes the per-question state objective arrays
                // below.
                this.stateNames = new string[EQ_CODE_MIDDLEUPPERHORZBRACE];
                for (int i = 0; i < EQ_CODE_MIDDLEUPPERHORZBRACE; ++i)
                {
                    this.stateNames[i] = "";
                    this.stateNames[i] += new string(reader.ReadChars(2));
                    char[] tmp1 = reader.ReadChars(2);
                }

                this.leaveSpace = new bool[13];
                for (int i = 0; i < 13; ++i)
                    this.leaveSpace[i] = reader.ReadInt32() > 0;
                this.show = new bool[9];
                for (int i = 0; i < 9; ++i)
                    this.show[i] = reader.ReadInt32() > 0;

                this.showRationale = reader.ReadInt32() > 0;
                char[] tmp2 = reader.ReadChars(2);

                this.extraVerticalSpace = reader.ReadInt32();
                this.bimodalDisplayType = reader.ReadInt32();

                this.sectionPageBreak = reader.ReadInt16() > 0;
                this.showAnswerLines = reader.ReadInt16() > 0;

                // The five font entries are read field by field into a local array. Each entry has
                // two 2-char gaps, one after textFace and one after textColor, so the layout stays
                // aligned.
                ExamViewTestV4.gFont[] gFonts = new ExamViewTestV4.gFont[5];
                for (int i = 0; i < 5; ++i)
                {
                    gFonts[i].dataMask = reader.ReadUInt16();
                    gFonts[i].fontName = new string(reader.ReadChars(33));
                    gFonts[i].pitchAndFamily = reader.ReadByte();
                    gFonts[i].charSet = reader.ReadByte();
                    gFonts[i].outPrecision = reader.ReadByte();
                    gFonts[i].textFace = reader.ReadUInt32();
                    char[] tmp13 = reader.ReadChars(2);
                    gFonts[i].textMask = reader.ReadUInt32();
                    gFonts[i].pointSize = reader.ReadUInt16();
                    gFonts[i].textColor = reader.ReadUInt32();
                    char[] tmp15 = reader.ReadChars(2);
                }

                this.numberStyle = reader.ReadInt32();
                this.choiceStyle = reader.ReadInt32();
                // Advances past three chars after the single choice character, and below past one
                // char after the 21-char quick style ID.
                this.choiceChar = reader.ReadChar();
                char[] tmp16 = reader.ReadChars(3);
                this.mcChoiceSequence = reader.ReadInt32();
                this.tfShowChoices = reader.ReadInt16() > 0;
                this.mcConservePaper = reader.ReadInt16() > 0;
                this.numberContinuously = reader.ReadInt16() > 0;
                this.quickStyleID = new string(reader.ReadChars(21));
                char[] tmp17 = reader.ReadChars(1);

                // These three counts set how many records each of the three tables holds after the
                // bank list. The 13 typeOrder entries follow directly.
                this.numQuestions = reader.ReadInt32();
                this.numNarratives = reader.ReadInt32();
                this.numMatchingGroups = reader.ReadInt32();
                this.typeOrder = new int[13];
                for (int i = 0; i < 13; ++i)
                    this.typeOrder[i] = reader.ReadInt32();

                this.numBanks = reader.ReadInt32();

                // Each bank entry overwrites the same fields, so after the loop they hold the
                // values of the last bank. With numBanks zero or negative the loop body never
                // runs.
                for (int i = 0; i < this.numBanks; ++i)
                {
                    this.bankName = new string(reader.ReadChars(180));
                    this.bankID = reader.ReadInt32();

                    this.language = new string[2];

                    for (int j = 0; j < 2; ++j)
                        this.language[j] = new string(reader.ReadChars(ExamViewTestV4.EQ_EMBELL_FROWN));

                    this.alternateBankPath = new string(reader.ReadChars(261));
                    char[] tmp18 = reader.ReadChars(1);
                    this.alternateBankID = reader.ReadInt32();
                }

                // The question table starts right after the bank list. The narrative table follows
                // the question table directly, and the matching-group table follows the narrative
                // table.
                long pos = reader.BaseStream.Position;

                InitEquationTemplates();

                for (int i = 0; i < this.numQuestions; ++i)
                {
                    // Payload reads at the end of the previous iteration move the stream
                    // elsewhere, so every record starts with a seek back to pos.
                    reader.BaseStream.Seek(pos, SeekOrigin.Begin);

                    this.questionID = reader.ReadInt32();
                    this.QuesbankID = reader.ReadInt32();

                    this.type = reader.ReadInt32();
                    this.narrative = reader.ReadInt32();
                    this.narrativeBankID = reader.ReadInt32();
                    this.QuestionOffset = reader.ReadInt32();
                    this.WpAnswerOffset = reader.ReadInt32();

                    // The tag section is chosen by type. Unknown types fall to the short-answer
                    // layout. If each char read is one byte, every branch takes 24 bytes; for
                    // example, four Int32 plus 8 chars, or one Int32 plus 20 chars. That keeps the
                    // later fields at the same place in every record.
                    switch (this.type)
                    {
                        case 2:
                            ExamViewTestV4.MultipleChoiceTag mc;
                            mc.answer = reader.ReadInt32();
                            mc.scramble = reader.ReadInt32();
                            mc.choices = reader.ReadInt32();
                            mc.columns = reader.ReadInt32();
                            char[] tmp19 = reader.ReadChars(8);
                            break;
                        case 0:
                            ExamViewTestV4.TrueFalseTag tf;
                            tf.answer = reader.ReadInt32();
                            char[] tmp20 = reader.ReadChars(20);
                            break;
                        case 1:
                            ExamViewTestV4.ModifiedTrueFalseTag mtf;
                            mtf.answerHeight = reader.ReadInt32();
                            mtf.answer = reader.ReadInt32();
                            char[] tmp21 = reader.ReadChars(16);
                            break;
                        case 6:
                            ExamViewTestV4.NumericResponseTag nmr;
                            nmr.answerHeight = reader.ReadInt32();
                            nmr.gridType = reader.ReadInt32();
                            nmr.numAnswerBoxes = reader.ReadInt32();
                            nmr.numDecimalPlaces = reader.ReadInt32();
                            char[] tmp22 = reader.ReadChars(8);
                            break;
                        case 3:
                            ExamViewTestV4.MultipleResponseTag mr;
                            mr.answers = reader.ReadInt32();
                            mr.scramble = reader.ReadInt32();
                            mr.choices = reader.ReadInt32();
                            mr.columns = reader.ReadInt32();
                            char[] tmp23 = reader.ReadChars(8);
                            break;
                        case 4:
                            ExamViewTestV4.BimodalTag bm;
                            bm.answer = reader.ReadInt32();
                            bm.scramble = reader.ReadInt32();
                            bm.choices = reader.ReadInt32();
                            bm.columns = reader.ReadInt32();
                            bm.displayMode = reader.ReadInt32();
                            bm.answerHeight = reader.ReadInt32();
                            break;
                        case 5:
                            ExamViewTestV4.YesNoTag yn;
                            yn.answer = reader.ReadInt32();
                            char[] tmp24 = reader.ReadChars(20);
                            break;
                        case 7:
                            ExamViewTestV4.CompletionTag comp;
                            comp.answerHeight = reader.ReadInt32();
                            char[] tmp25 = reader.ReadChars(20);
                            break;
                        case 8:
                            ExamViewTestV4.MatchingTag matching;
                            matching.groupID = reader.ReadInt32();
                            matching.groupBankID = reader.ReadInt32();
                            matching.answer = reader.ReadInt32();
                            char[] tmp26 = reader.ReadChars(12);
                            break;
                        default:
                            ExamViewTestV4.ShortAnswerTag sa;
                            sa.answerHeight = reader.ReadInt32();
                            char[] tmp27 = reader.ReadChars(20);
                            break;
                    } //switch
                    // The common tail of each question record begins here. Per-question values
                    // overwrite the same fields each time, so only the last record's values remain
                    // after the loop.
                    this.groupID = (ulong)reader.ReadInt32();
                    this.createTime = (ulong)reader.ReadInt32();
                    this.numVariables = reader.ReadInt32();
                    this.totalSize = reader.ReadInt32();
                    this.flags = reader.ReadInt32();
                    this.varOffset = reader.ReadInt32();
                    this.stringOffset = reader.ReadInt32();
                    this.difficultyOffset = reader.ReadInt32();
                    this.referenceOffset = reader.ReadInt32();
                    this.textObjectiveOffset = reader.ReadInt32();
                    // One Int32 offset is read per state, using the same count as stateNames.
                    this.stateObjectiveOffset = new int[EQ_CODE_MIDDLEUPPERHORZBRACE];
                    for (int j = 0; j < EQ_CODE_MIDDLEUPPERHORZBRACE; ++j)
                        this.stateObjectiveOffset[j] = reader.ReadInt32();
                    this.topicOffset = reader.ReadInt32();
                    this.keywordsOffset = reader.ReadInt32();
                    this.miscOffset = reader.ReadInt32();
                    this.notesOffset = reader.ReadInt32();
                    this.linkOffset = reader.ReadInt32();
                    this.answerSpace = reader.ReadInt32();
                    this.points = reader.ReadInt32();
                    this.excludeFromTest = reader.ReadByte();
                    this.usedOnStateTest = reader.ReadByte();

                    // pos moves on by a fixed 328 no matter which tag was read. It is advanced
                    // before any payload seek, so the next iteration finds the next record.
                    pos += 328;

                    //read string data
                    int count = 0;
                    // Stored offsets are used after subtracting 16, so any offset of 16 or less is
                    // treated as absent. For example, a stringOffset of 120 seeks to 104, while 16
                    // skips the block.
                    if (this.stringOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(this.stringOffset - 16, SeekOrigin.Begin);
                        // The Int32 at the target gives the string block's length in chars. A zero
                        // or negative length leaves every string field untouched for this
                        // question.
                        int sLength = reader.ReadInt32();
                        this.blockSize = sLength;

                        UInt16 len = 0;
                        if (sLength > 0)
                        {
                            EnsureAvailable(reader, sLength);
                            this.stringData = new string(reader.ReadChars(sLength));

                            this.difficultyString = string.Empty;
                            // The per-field offsets act only as presence flags here. Present
                            // fields are parsed one after another from a shared index, count, in a
                            // fixed order: difficulty, reference, text objective, each state
                            // objective, topic, keywords, misc, notes and link.
                            if (this.difficultyOffset > 0)
                            {
                                len = Convert.ToUInt16(this.stringData[count]);
                                count += 2;
                                for (; len > 0 && count < sLength && stringData[count] != '\0'; ++count, len--)
                                    this.difficultyString += stringData[count];
                            }

                            this.refString = string.Empty;
                            if (this.referenceOffset > 0)
                            {
                                len = Convert.ToUInt16(this.stringData[count]);
                                count += 2;
                                for (; len > 0 && count < sLength && stringData[count] != '\0'; ++count, len--)
                                    this.refString += stringData[count].ToString();
                            }

                            this.textObjectiveString = string.Empty;
                            if (this.textObjectiveOffset > 0)
                            {
                                len = Convert.ToUInt16(this.stringData[count]);
                                count += 2;
                                for (; len > 0 && count < sLength && stringData[count] != '\0'; ++count, len--)
                                    this.textObjectiveString += stringData[count].ToString();
                            }

                            // Each state objective string starts empty and is filled only when its
                            // own offset is positive, still reading from the shared index.
                            this.stateObjectiveString = new string[EQ_CODE_MIDDLEUPPERHORZBRACE];
                            for (int z = 0; z < EQ_CODE_MIDDLEUPPERHORZBRACE; ++z)
                            {
                                this.stateObjectiveString[z] = string.Empty;
                                if (this.stateObjectiveOffset[z] > 0)
                                {
                                    len = Convert.ToUInt16(this.stringData[count]);
                                    count += 2;
                                    for (; len > 0 && count < sLength && stringData[count] != '\0'; ++count, len--)
                                        this.stateObjectiveString[z] += stringData[count].ToString();
                                }
                            }

                            this.topicString = string.Empty;
                            if (this.topicOffset > 0)
                            {
                                len = Convert.ToUInt16(this.stringData[count]);
                                count += 2;
                                for (; len > 0 && count < sLength && stringData[count] != '\0'; ++count, len--)
                                    this.topicString += stringData[count].ToString();
                            }

                            this.keywordsString = string.Empty;
                            if (this.keywordsOffset > 0)
                            {
                                len = Convert.ToUInt16(this.stringData[count]);
                                count += 2;
                                for (; len > 0 && count < sLength && stringData[count] != '\0'; ++count, len--)
                                    this.keywordsString += stringData[count].ToString();
                            }

                            this.miscString = string.Empty;
                            if (this.miscOffset > 0)
                            {
                                len = Convert.ToUInt16(this.stringData[count]);
                                count += 2;
                                for (; len > 0 && count < sLength && stringData[count] != '\0'; ++count, len--)
                                    this.miscString += stringData[count].ToString();
                            }

                            this.notesString = string.Empty;
                            if (this.notesOffset > 0)
                            {
                                len = Convert.ToUInt16(this.stringData[count]);
                                count += 2;
                                for (; len > 0 && count < sLength && stringData[count] != '\0'; ++count, len--)
                                    this.notesString += stringData[count].ToString();
                            }

                            this.linkString = string.Empty;
                            if (this.linkOffset > 0)
                            {
                                len = Convert.ToUInt16(this.stringData[count]);
                                count += 2;
                                for (; len > 0 && count < sLength && stringData[count] != '\0'; ++count, len--)
                                    this.linkString += stringData[count].ToString();
                            }
                        }
                    }

                    // For questions, the variable block's length comes from totalSize in the
                    // record, not from the stream. totalSize - 4 bytes are read straight from
                    // varOffset - 16; for example, totalSize 200 reads 196 bytes. EnsureAvailable
                    // checks the count before the read.
                    if (this.varOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(this.varOffset - 16, SeekOrigin.Begin);
                        Int64 varLength = this.totalSize;
                        EnsureAvailable(reader, varLength - 4);
                        byte[] varValues = reader.ReadBytes((int)varLength - 4);

                        if (varLength > 0)
                        {
                            string varXml = this.ConvertByteArrayToString(varValues);
                        }
                    }

                    // The question body and its answer are each read by ReadWPData from their own
                    // offset, and only when that offset exceeds 16.
                    if (this.QuestionOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(this.QuestionOffset - 16, SeekOrigin.Begin);
                        ReadWPData(reader);
                    }
                    if (this.WpAnswerOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(this.WpAnswerOffset - 16, SeekOrigin.Begin);
                        ReadWPData(reader);
                    }
                }

                // Narrative records are read the same way, starting at the pos left after the last
                // question.
                for (int i = 0; i < this.numNarratives; ++i)
                {
                    reader.BaseStream.Seek(pos, SeekOrigin.Begin);

                    this.narrativeID = reader.ReadInt32();
                    this.narrativeBankID = reader.ReadInt32();
                    // The name is 26 chars, followed by 2 chars that are read past. If each char
                    // is one byte, nine Int32 plus these 28 chars make the 64 bytes added to pos.
                    this.narrativeName = new string(reader.ReadChars(13 * 2));
                    char[] tmp99 = reader.ReadChars(2);
                    this.wpNarrativeOffset = reader.ReadInt32();

                    this.groupID = (ulong)reader.ReadInt32();
                    this.createTime = (ulong)reader.ReadInt32();
                    this.numVariables = reader.ReadInt32();
                    this.totalSize = reader.ReadInt32();
                    this.flags = reader.ReadInt32();
                    this.varOffset = reader.ReadInt32();

                    pos += 16 * 4;

                    if (this.varOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(this.varOffset - 16, SeekOrigin.Begin);
                        // Unlike questions, narrative variable blocks begin with their own Int32
                        // length, which counts the 4-byte prefix. That is why only length - 4
                        // bytes follow; a length of 100 reads 96.
                        Int64 varLength = reader.ReadInt32();
                        EnsureAvailable(reader, varLength - 4);
                        byte[] varValues = reader.ReadBytes((int)varLength - 4);

                        // The bytes pass through Encrypt before conversion. The same step is
                        // applied to matching-group variables and to every trailing block.
                        varValues = Encrypt(varValues);

                        if (varLength > 0)
                        {
                            string varXml = this.ConvertByteArrayToString(varValues);
                        }
                    }

                    // Each narrative's payload is read at wpNarrativeOffset - 16, with no presence
                    // check on the offset.
                    reader.BaseStream.Seek(this.wpNarrativeOffset - 16, SeekOrigin.Begin);
                    ReadWPData(reader);
                }

                for (int i = 0; i < this.numMatchingGroups; ++i)
                {
                    reader.BaseStream.Seek(pos, SeekOrigin.Begin);

                    this.matchingGroupID = reader.ReadInt32();
                    this.matchingGbankID = reader.ReadInt32();
                    this.numChoices = reader.ReadInt32();
                    this.numColumns = reader.ReadInt32();
                    this.choicesOffset = reader.ReadInt32();

                    this.groupID = (ulong)reader.ReadInt32();
                    this.createTime = (ulong)reader.ReadInt32();
                    this.numVariables = reader.ReadInt32();
                    this.totalSize = reader.ReadInt32();
                    this.flags = reader.ReadInt32();
                    this.varOffset = reader.ReadInt32();

                    // Eleven Int32 fields make each matching-group record 44 bytes.
                    pos += 11 * 4;

                    if (this.varOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(this.varOffset - 16, SeekOrigin.Begin);
                        Int64 varLength = reader.ReadInt32();
                        EnsureAvailable(reader, varLength - 4);
                        byte[] varValues = reader.ReadBytes((int)varLength - 4);

                        varValues = Encrypt(varValues);

                        if (varLength > 0)
                        {
                            string varXml = this.ConvertByteArrayToString(varValues);
                        }
                    }

                    // Each group's choices are read at choicesOffset - 16, again with no presence
                    // check on the offset.
                    reader.BaseStream.Seek(this.choicesOffset - 16, SeekOrigin.Begin);
                    ReadWPData(reader);
                }

                // After the tables, instruction, header and footer blocks are stored one after
                // another starting at pos. A block's leading Int32 is its full length, including
                // those 4 bytes. For example, a block length of 100 reads 96 bytes and moves pos
                // on by 100.
                int blockLength = 0;
                for (int i = 0; i < 13; ++i)
                {
                    blockLength = 0;
                    reader.BaseStream.Seek(pos, SeekOrigin.Begin);
                    // An absent block takes no space. pos stays where it is, and the next flagged
                    // block is read from the same place.
                    if (this.hasWPInstruction[i])
                    {
                        blockLength = reader.ReadInt32();
                        pos += blockLength;
                        // The length check is done in long arithmetic on blockLength - 4. It
                        // happens after pos has already been advanced, so a failure here ends the
                        // load through the catch below.
                        EnsureAvailable(reader, (long)blockLength - 4);
                        byte[] buffer = reader.ReadBytes(blockLength - 4);

                        buffer = Encrypt(buffer);

                        // Blocks shorter than 60 bytes are still read past but are not converted
                        // to a string.
                        if (blockLength >= 60)
                        {
                            string instructions = this.ConvertByteArrayToString(buffer);
                        }
                    }
                }

                // The three header blocks follow the instruction blocks, using the same
                // length-prefixed layout and the hasHeader flags.
                for (int i = 0; i < 3; ++i)
                {
                    blockLength = 0;
                    reader.BaseStream.Seek(pos, SeekOrigin.Begin);
                    if (this.hasHeader[i])
                    {
                        blockLength = reader.ReadInt32();
                        pos += blockLength;
                        EnsureAvailable(reader, (long)blockLength - 4);
                        byte[] buffer = reader.ReadBytes(blockLength - 4);

                        buffer = Encrypt(buffer);

                        if (blockLength >= 60)
                        {
                            string instructions = this.ConvertByteArrayToString(buffer);
                        }
                    }
                }

                // The two footer blocks come last, gated by hasFooter, with the same layout.
                for (int i = 0; i < 2; ++i)
                {
                    blockLength = 0;
                    reader.BaseStream.Seek(pos, SeekOrigin.Begin);
                    if (this.hasFooter[i])
                    {
                        blockLength = reader.ReadInt32();
                        pos += blockLength;
                        EnsureAvailable(reader, (long)blockLength - 4);
                        byte[] buffer = reader.ReadBytes(blockLength - 4);

                        buffer = Encrypt(buffer);

                        if (blockLength >= 60)
                        {
                            string instructions = this.ConvertByteArrayToString(buffer);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // All read errors end up here; they are written to the console and rethrown so a
                // truncated or malformed file reaches the caller as an exception.
                Console.Out.WriteLine("Error reading tst " + e.ToString());
                // A bare throw rethrows the same exception object and keeps its original stack
                // trace for the caller.
                throw;
            }
        }
    }
}
