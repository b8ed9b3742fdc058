/*
 * Parses a binary bank stream into this object. It first reads a fixed-layout header of
 * fixed-width text, counts, display flags and font records. It then reads three runs of fixed-size
 * records in turn: questions, narratives and matching groups. A running position, filePos, marks
 * where the next record starts, and each record's offsets send the reader elsewhere in the stream
 * for its string block, variable data and content blocks, so every iteration seeks back to filePos
 * first. Per-record values land in shared members that each record overwrites, and any exception
 * is logged to the console and rethrown.
 */
using System;
using System.IO;

namespace garviNo.ExamViewContent
{
    /// <summary>
    /// A classed version of the ExamView bank
    /// </summary>
    public partial class ExamViewBankV4 : ExamViewContentContainer
    {
        #region overrides
        /// <summary>
        /// Reads from the reader's current position in strict file order, with explicit pad reads.
        /// Inserting, removing or resizing any read shifts every later field. Record offsets are
        /// later applied with absolute seeks from the stream's start, so the stream must support
        /// seeking.
        /// </summary>
        internal override void Load(BinaryReader reader)
        {
            // The catch below logs and rethrows with a bare throw, so callers see the original
            // exception and stack trace, while any members already assigned keep their new values.
            try
            {
                // bank header
                bankId = reader.ReadUInt32();
                // Fixed-width text: new string(char[]) keeps every char read, so trailing padding
                // characters inside the 180-char field stay in name, and the same holds for every
                // fixed-width string below. At the end of the stream ReadChars returns a shorter
                // array rather than throwing, while ReadUInt32 and ReadInt32 throw.
                name = new string(reader.ReadChars(180));
                subtitle = new string(reader.ReadChars(180));
                author = new string(reader.ReadChars(80));
                publisher = new string(reader.ReadChars(80));
                bookName = new string(reader.ReadChars(80));
                coverPicturePath = new string(reader.ReadChars(16));
                reader.ReadBytes(62);       // pad
                alternativeBankPath = new string(reader.ReadChars(261));
                alternateBankId = reader.ReadUInt32();
                reader.ReadByte();      // library
                password = new string(reader.ReadChars(21));
                stateObjectivesFilePath = new string(reader.ReadChars(13));
                reader.ReadBytes(2);    // pad
                // Thirteen per-type counts, the same length as the typeOrder array read at the end
                // of the header.
                availableQuestionTypeCounts = new uint[13];
                for (int i = 0; i < 13; i++)
                {
                    availableQuestionTypeCounts[i] = reader.ReadUInt32();
                }
                availableMatchingGroupCounts = new uint[30];
                for (int i = 0; i < 30; i++)
                {
                    availableMatchingGroupCounts[i] = reader.ReadUInt32();
                }
                maxQuestionID = reader.ReadUInt32();
                maxNarrativeID = reader.ReadUInt32();
                maxGroupID = reader.ReadUInt32();
                reader.ReadBytes(4);    // pad

                // One 4-char entry per slot. The same constant sizes stateObjectiveOffset and
                // stateObjectiveString for each question, so the three arrays line up index for
                // index.
                stateNames = new string[EQ_CODE_MIDDLEUPPERHORZBRACE];  // 51 states. a lot
                for (int i = 0; i < EQ_CODE_MIDDLEUPPERHORZBRACE; i++)
                {
                    stateNames[i] = "";
                    stateNames[i] += new string(reader.ReadChars(4));
                }
                show = new bool[9];
                for (int i = 0; i < 9; i++)
                {
                    // Stored as 32-bit ints, and only strictly positive values count as true, so a
                    // negative value reads as false.
                    show[i] = (reader.ReadInt32() > 0);
                }
                showRationale = (reader.ReadInt32() > 0);
                bimodalDisplayType = reader.ReadInt32();

                sectionPageBreak = reader.ReadByte();
                reader.ReadBytes(2);    // pad

                // Five font records, each made of a leading pad byte, the font fields with two pad
                // bytes in the middle, and a trailing pad byte. They are read into a local array.
                gFont[] typeFonts = new gFont[5];
                for (int i = 0; i < 5; i++)
                {
                    reader.ReadBytes(1);    // pad
                    typeFonts[i].dataMask = reader.ReadUInt16();
                    typeFonts[i].fontName = new string(reader.ReadChars(33));
                    typeFonts[i].pitchAndFamily = reader.ReadByte();
                    typeFonts[i].charSet = reader.ReadByte();
                    typeFonts[i].outPrecision = reader.ReadByte();
                    reader.ReadBytes(2);    // pad
                    typeFonts[i].textFace = reader.ReadUInt32();
                    typeFonts[i].textMask = reader.ReadUInt32();
                    typeFonts[i].pointSize = reader.ReadUInt16();
                    typeFonts[i].textColor = reader.ReadUInt32();
                    reader.ReadBytes(1);    // pad
                }
                reader.ReadBytes(1);    // pad

                numberStyle = reader.ReadInt32();
                choiceStyle = reader.ReadInt32();
                choiceChar = reader.ReadByte();
                mcChoiceSequence = reader.ReadInt32();
                reader.ReadBytes(3);    // pad
                tfShowChoices = reader.ReadByte();
                mcConservePaper = reader.ReadByte();
                reader.ReadBytes(2);    // pad

                // These three counts drive the record loops below. A zero or negative count skips
                // its loop entirely, because i < count fails at once.
                numQuestions = reader.ReadInt32();
                numNarratives = reader.ReadInt32();
                numMatchingGroups = reader.ReadInt32();

                typeOrder = new int[13];
                for (int i = 0; i < 13; i++)
                {
                    typeOrder[i] = reader.ReadInt32();
                }

                // now that we've loaded the header, init the equation templates
                InitEquationTemplates();

                // questions
                long filePos = reader.BaseStream.Position;
                // Each question record is 28 bytes of ids and offsets, 24 type-specific bytes, 24
                // common bytes, 16 + 4×N offset bytes, 20 more offset bytes, 8 for answerSpace and
                // points, and 4 for two flag bytes and pad. That totals 124 + 4×N bytes, where N
                // is EQ_CODE_MIDDLEUPPERHORZBRACE. The question, narrative and matching-group
                // records follow one another, so filePos carries on from one loop into the next.
                for (int i = 0; i < numQuestions; i++)
                {
                    // seek to the beginning of the current element
                    reader.BaseStream.Seek(filePos, SeekOrigin.Begin);

                    // The seek just above is needed because the offset reads at the end of each
                    // iteration leave the reader elsewhere in the stream, and filePos alone
                    // records where this record begins.
                    questionID = reader.ReadInt32();
                    QuesbankID = reader.ReadInt32();
                    type = reader.ReadInt32();
                    narrative = reader.ReadInt32();
                    narrativeBankID = reader.ReadInt32();
                    questionOffset = reader.ReadInt32();
                    answerOffset = reader.ReadInt32();

                    // filePos is advanced by hand in step with each read, so a read added without
                    // its matching increment misplaces every later record.
                    filePos += 7*4;

                    // Each tag is a struct local filled field by field, since a field of an
                    // unassigned local can only be set on a struct.
                    TrueFalseTag tfT;
                    ModifiedTrueFalseTag mtfT;
                    MultipleChoiceTag mcT;
                    BimodalTag biT;
                    YesNoTag ynT;
                    NumericResponseTag mrT;
                    CompletionTag cT;
                    MatchingTag matchingT;
                    ShortAnswerTag shortT;
                    // type selects one of the 24-byte layouts, and every case below reads and
                    // advances exactly 24 bytes. Any value outside the listed constants falls to
                    // the default case, which is read like a short answer (one height int and 20
                    // pad bytes), so unknown types still keep the record size.
                    switch (type)
                    {
                        case TF_TYPE:
                            tfT.answer = reader.ReadInt32();

                            // The true/false layout is 4 bytes of answer plus 20 pad bytes,
                            // together making the fixed 24.
                            filePos += 4;
                            filePos += 20;

                            // pad
                            reader.ReadBytes(20);
                            break;

                        case MTF_TYPE:
                            // The modified true/false layout is two ints (8 bytes) plus 16 pad
                            // bytes.
                            mtfT.answerHeight = reader.ReadInt32();
                            mtfT.answer = reader.ReadInt32();

                            filePos += 8;

                            // pad
                            reader.ReadBytes(16);
                            filePos += 16;

                            break;

                        case MC_TYPE:
                            // The multiple-choice layout is four ints (16 bytes) plus 8 pad bytes.
                            mcT.answer = reader.ReadInt32();
                            mcT.scramble = reader.ReadInt32();
                            mcT.choices = reader.ReadInt32();
                            mcT.columns = reader.ReadInt32();

                            filePos += 16;

                            reader.ReadBytes(8);
                            filePos += 8;
                            break;

                        case BI_TYPE:
                            biT.answer = reader.ReadInt32();
                            biT.scramble = reader.ReadInt32();
                            biT.choices = reader.ReadInt32();
                            biT.columns = reader.ReadInt32();
                            biT.displayMode = reader.ReadInt32();
                            biT.answerHeight = reader.ReadInt32();
                            // The bimodal layout fills all 24 bytes with its six ints, so it has
                            // no pad read.
                            filePos += 24;
                            break;

                        case YN_TYPE:
                            ynT.answer = reader.ReadInt32();

                            filePos += 4;

                            // pad
                            reader.ReadBytes(20);

                            filePos += 20;
                            break;

                        case NR_TYPE:
                            mrT.answerHeight = reader.ReadInt32();

                            filePos += 4;

                            // pad
                            reader.ReadBytes(20);

                            filePos += 20;
                            break;

                        case CO_TYPE:
                            cT.answerHeight = reader.ReadInt32();

                            filePos += 4;

                            // pad
                            reader.ReadBytes(20);

                            filePos += 20;
                            break;

                        case MA_TYPE:
                            // The matching layout is three ints (12 bytes) plus 12 pad bytes.
                            matchingT.groupID = reader.ReadInt32();
                            matchingT.groupBankID = reader.ReadInt32();
                            matchingT.answer = reader.ReadInt32();

                            filePos += 12;

                            // pad
                            reader.ReadBytes(12);

                            filePos += 12;
                            break;

                        default:
                            shortT.answerHeight = reader.ReadInt32();

                            filePos += 4;

                            // pad
                            reader.ReadBytes(20);

                            filePos += 20;
                            break;
                    }

                    // common data
                    groupID = (ulong)reader.ReadInt32();
                    // groupID and createTime are read as signed ints and cast to ulong. In the
                    // default unchecked context a negative value sign-extends, so -1 becomes
                    // 18446744073709551615.
                    createTime = (ulong)reader.ReadInt32();
                    numVariables = reader.ReadInt32();
                    totalSize = reader.ReadInt32();
                    flags = reader.ReadInt32();
                    varOffset = reader.ReadInt32();

                    // Covers the six common ints just read: groupID, createTime, numVariables,
                    // totalSize, flags and varOffset.
                    filePos += 6 * 4;

                    // problem data
                    stringOffset = reader.ReadInt32();
                    difficultyOffset = reader.ReadInt32();
                    referenceOffset = reader.ReadInt32();
                    textObjectiveOffset = reader.ReadInt32();
                    // A fresh array is made for each question, so no slot keeps the previous
                    // question's offset.
                    stateObjectiveOffset = new int[EQ_CODE_MIDDLEUPPERHORZBRACE];
                    for (int j = 0; j < EQ_CODE_MIDDLEUPPERHORZBRACE; j++)
                    {
                        stateObjectiveOffset[j] = reader.ReadInt32();
                    }
                    topicOffset = reader.ReadInt32();
                    keywordsOffset = reader.ReadInt32();
                    miscOffset = reader.ReadInt32();
                    notesOffset = reader.ReadInt32();
                    linkOffset = reader.ReadInt32();

                    answerSpace = reader.ReadInt32();
                    points = reader.ReadInt32();
                    excludeFromTest = reader.ReadByte();
                    usedOnStateTest = reader.ReadByte();
                    reader.ReadBytes(2);    // pad

                    // Adds 16 for the string, difficulty, reference and text-objective offsets, 4
                    // per state slot, 20 for the topic through link offsets, 8 for answerSpace and
                    // points, and 4 for the two flag bytes plus their pad.
                    filePos += (4 * 4) + EQ_CODE_MIDDLEUPPERHORZBRACE * 4 + (5 * 4) + (2 * 4) + 4;

                    // extra data
                    int selectPos = 0;
                    // Offsets are seeked as offset - 16 from the stream's start, and a value of 16
                    // or less is taken as no block. For example, stringOffset 1040 seeks to 1024,
                    // while 0 skips the block. The block itself is a length int followed by that
                    // many chars.
                    if (stringOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(stringOffset - 16, SeekOrigin.Begin);
                        int len = reader.ReadInt32();
                        blockSize = len;
                        ushort subLen = 0;
                        if (len > 0)
                        {
                            // The sub-strings below are packed back to back in stringData. Each
                            // per-field offset only decides whether that field is present, not
                            // where it sits. Fields must therefore be taken in this order:
                            // difficulty, reference, text objective, state slots, topic, keywords,
                            // misc, notes, link. An absent field consumes nothing.
                            stringData = new string(reader.ReadChars(len));

                            difficultyString = "";
                            if (difficultyOffset > 0)
                            {
                                // A present field's length is the code of the char at selectPos,
                                // then two chars are skipped as the length prefix. Copying stops
                                // after subLen chars, at the block end, or at a zero char.
                                // Example: data starting 3, 0, 'a', 'b', 'c' gives subLen 3,
                                // selectPos 2, copies "abc", and leaves selectPos at 5. If
                                // selectPos has already reached len, the index read throws and the
                                // catch rethrows.
                                subLen = Convert.ToUInt16(stringData[selectPos]);
                                selectPos += 2;
                                for (; (subLen > 0) && (selectPos < len) && (stringData[selectPos] != 0); ++selectPos, --subLen)
                                {
                                    difficultyString += stringData[selectPos];
                                }
                            }
                            refString = "";
                            if (referenceOffset > 0)
                            {
                                subLen = Convert.ToUInt16(stringData[selectPos]);
                                selectPos += 2;
                                for (; (subLen > 0) && (selectPos < len) && (stringData[selectPos] != 0); ++selectPos, --subLen)
                                {
                                    refString += stringData[selectPos];
                                }
                            }
                            textObjectiveString = "";
                            if (textObjectiveOffset > 0)
                            {
                                subLen = Convert.ToUInt16(stringData[selectPos]);
                                selectPos += 2;
                                for (; (subLen > 0) && (selectPos < len) && (stringData[selectPos] != 0); ++selectPos, --subLen)
                                {
                                    textObjectiveString += stringData[selectPos];
                                }
                            }
                            // One string per state slot. A slot whose offset is 0 or less stays
                            // empty, and present slots are read in slot order from the shared
                            // position.
                            stateObjectiveString = new string[EQ_CODE_MIDDLEUPPERHORZBRACE];
                            for (int j = 0; j < EQ_CODE_MIDDLEUPPERHORZBRACE; j++)
                            {
                                stateObjectiveString[j] = "";
                                if (stateObjectiveOffset[j] > 0)
                                {
                                    subLen = Convert.ToUInt16(stringData[selectPos]);
                                    selectPos += 2;
                                    for (; (subLen > 0) && (selectPos < len) && (stringData[selectPos] != 0); ++selectPos, --subLen)
                                    {
                                        stateObjectiveString[j] += stringData[selectPos];
                                    }
                                }
                            }
                            topicString = "";
                            if (topicOffset > 0)
                            {
                                subLen = Convert.ToUInt16(stringData[selectPos]);
                                selectPos += 2;
                                for (; (subLen > 0) && (selectPos < len) && (stringData[selectPos] != 0); ++selectPos, --subLen)
                                {
                                    topicString += stringData[selectPos];
                                }
                            }
                            keywordsString = "";
                            if (keywordsOffset > 0)
                            {
                                subLen = Convert.ToUInt16(stringData[selectPos]);
                                selectPos += 2;
                                for (; (subLen > 0) && (selectPos < len) && (stringData[selectPos] != 0); ++selectPos, --subLen)
                                {
                                    keywordsString += stringData[selectPos];
                                }
                            }
                            miscString = "";
                            if (miscOffset > 0)
                            {
                                subLen = Convert.ToUInt16(stringData[selectPos]);
                                selectPos += 2;
                                for (; (subLen > 0) && (selectPos < len) && (stringData[selectPos] != 0); ++selectPos, --subLen)
                                {
                                    miscString += stringData[selectPos];
                                }
                            }
                            notesString = "";
                            if (notesOffset > 0)
                            {
                                subLen = Convert.ToUInt16(stringData[selectPos]);
                                selectPos += 2;
                                for (; (subLen > 0) && (selectPos < len) && (stringData[selectPos] != 0); ++selectPos, --subLen)
                                {
                                    notesString += stringData[selectPos];
                                }
                            }
                            linkString = "";
                            if (linkOffset > 0)
                            {
                                subLen = Convert.ToUInt16(stringData[selectPos]);
                                selectPos += 2;
                                for (; (subLen > 0) && (selectPos < len) && (stringData[selectPos] != 0); ++selectPos, --subLen)
                                {
                                    linkString += stringData[selectPos];
                                }
                            }
                        }
                    }

                    if (varOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(varOffset - 16, SeekOrigin.Begin);
                        // For questions the variable block's length comes from totalSize. The
                        // narrative and group loops instead read it from the block's first int.
                        int len = totalSize;
                        if (len > 0)
                        {
                            string tmp = ReadCharString(reader, len - 4);
                        }
                    }
                    // process the question/answer parts
                    if (questionOffset - 16 > 0)
                    {
                        // The question block, then the answer block, are each handed to ReadWPData
                        // at their offset - 16 position. An offset of 16 or less skips that block.
                        reader.BaseStream.Seek(questionOffset - 16, SeekOrigin.Begin);
                        ReadWPData(reader);
                    }
                    if (answerOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(answerOffset - 16, SeekOrigin.Begin);
                        ReadWPData(reader);
                    }
                }

                // process the narratives
                for (int i = 0; i < numNarratives; i++)
                {
                    // seek to the beginning of the current element
                    reader.BaseStream.Seek(filePos, SeekOrigin.Begin);

                    // A narrative record is two ints, a 26-char name, 2 pad bytes and seven ints.
                    // Reading starts where the last question record ended.
                    narrativeID = reader.ReadInt32();
                    bankID = reader.ReadInt32();
                    string narrativeName = new string(reader.ReadChars(26));
                    reader.ReadBytes(2);   // pad
                    wpNarrativeOffset = reader.ReadInt32();
                    groupID = (ulong)reader.ReadInt32();
                    createTime = (ulong)reader.ReadInt32();
                    numVariables = reader.ReadInt32();
                    totalSize = reader.ReadInt32();
                    flags = reader.ReadInt32();
                    varOffset = reader.ReadInt32();

                    // Adds 8 for the two ids, 26 for the name counted as one byte per char, 2 for
                    // pad, and 28 for the seven ints: 64 bytes per narrative.
                    filePos += (2 * 4) + 26 + 2 + (7 * 4);

                    if (varOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(varOffset - 16, SeekOrigin.Begin);
                        // Here the length is the block's own first int, and len - 4 chars are read
                        // after it.
                        long len = reader.ReadInt32();
                        string tmp = ReadCharString(reader, (int)(len - 4));
                    }


                    // Unlike the question and answer blocks, this seek has no size check, so the
                    // narrative content is always read at wpNarrativeOffset - 16.
                    reader.BaseStream.Seek(wpNarrativeOffset - 16, SeekOrigin.Begin);
                    ReadWPData(reader);
                }

                // process the matching choices
                for (int i = 0; i < numMatchingGroups; i++)
                {
                    // seek to the beginning of the current element
                    reader.BaseStream.Seek(filePos, SeekOrigin.Begin);

                    // A matching-group record is eleven ints (44 bytes), and these records follow
                    // the narrative records.
                    matchingGroupID = reader.ReadInt32();
                    bankID = reader.ReadInt32();
                    numChoices = reader.ReadInt32();
                    numColumns = reader.ReadInt32();
                    choicesOffset = reader.ReadInt32();
                    groupID = (ulong)reader.ReadInt32();
                    createTime = (ulong)reader.ReadInt32();
                    numVariables = reader.ReadInt32();
                    totalSize = reader.ReadInt32();
                    flags = reader.ReadInt32();
                    varOffset = reader.ReadInt32();

                    filePos += (11 * 4);

                    if (varOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(varOffset - 16, SeekOrigin.Begin);
                        long len = reader.ReadInt32();
                        string tmp = ReadCharString(reader, (int)(len - 4));
                    }

                    // The choices content is read at choicesOffset - 16 with no size check, the
                    // same as the narrative content.
                    reader.BaseStream.Seek(choicesOffset - 16, SeekOrigin.Begin);
                    ReadWPData(reader);
                }
            }
            catch (Exception e)
            {
                // Exception.ToString includes the message and stack trace. The bare throw that
                // follows keeps the original stack for the caller.
                Console.Out.WriteLine("Error parsing bank " + e.ToString());
                throw;
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Get the bank uid
        /// </summary>
        public uint BankId
        {
            // Set from the first 4 bytes that Load reads; before Load runs it holds the field's
            // default.
            get { return bankId; }
        }
        /// <summary>
        /// Get the bank subtitle
        /// </summary>
        public string Subtitle
        {
            // Returned exactly as read from its fixed 180-char field, with any trailing padding
            // characters untrimmed.
            get { return subtitle; }
        }
        #endregion
    };
}
