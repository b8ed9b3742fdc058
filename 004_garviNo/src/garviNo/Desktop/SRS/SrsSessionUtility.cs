using System;
using System.IO;
using System.Text;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using static garviNo.Cornerstone.DomainLibrary.SessionWork;
using garviNo.Cornerstone.Utility;
using garviNo.Device.DeviceMessages;
using garviNo.ExamViewContent;
using QuestionType = garviNo.Cornerstone.Domain.Entities.QuestionType;
using garviNo.PluginFramework;
using garviNo.Starfish.UsageReporting;
using SteamPunkMessaging;

namespace garviNo.Desktop.SRS
{
    /// <summary>
    /// This class has to do with the Session Controller but does not belong specifically to one class or
    /// the other.
    /// </summary>
    public class SrsSessionUtility
    {
        /// <summary>
        /// Resolved once, when the type is first used, so the logger registration must exist before
        /// any member of this class is touched.
        /// </summary>
        static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SrsSessionUtility));

        /// <summary>
        /// Get the user preferences.
        /// </summary>
        /// <returns>IPreferences</returns>
        public static IPreferences GetUserPreference()
        {
            IPreferences preferences = null;
            // A stateless NHibernate session is enough here because the preferences are only read.
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, delegate(IPersistenceSession session)
            {
                IPreferencesRepository preferencesRepository = ApplicationContainer.Instance.ResolveConcrete<IPreferencesRepository>();
                // Only the first preferences row is used; null comes back when the table is empty.
                foreach (IPreferences pref in preferencesRepository.GetAll())
                {
                    preferences = pref;
                    break;
                }
            }
            );
            return preferences;
        }


        /// <summary>
        /// Converts the instance translate a lightwave question type to a domain question type. 
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static QuestionType LightwaveCoreQuestionTypeToDomainQuestionType(Lightwave.Core.QuestionTypes type)
        {
            // Any Lightwave type not listed below maps to Unknown.
            QuestionType qt = QuestionType.Unknown;
            if (type == Lightwave.Core.QuestionTypes.FourAnswers || type == Lightwave.Core.QuestionTypes.ThreeAnswers || type == Lightwave.Core.QuestionTypes.TwoAnswers
            || type == Lightwave.Core.QuestionTypes.FiveAnswers || type == Lightwave.Core.QuestionTypes.SixAnswers)
            {
                qt = QuestionType.MultipleChoice;
            }
            else if (type == Lightwave.Core.QuestionTypes.FreeText)
            {
                qt = QuestionType.ShortAnswer;
            }
            else if (type == Lightwave.Core.QuestionTypes.Numeric)
            {
                qt = QuestionType.Numeric;
            }
            else if (type == Lightwave.Core.QuestionTypes.TrueFalse)
            {
                qt = QuestionType.TrueFalse;
            }
            else if (type == Lightwave.Core.QuestionTypes.YesNo)
            {
                qt = QuestionType.YesNo;
            }
            return qt;
        }


        /// <summary>
        /// Text to numeric correct.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="correctValue">The correct value.</param>
        /// <param name="moe">The moe.</param>
        /// <param name="gradeFormat">if set to <c>true</c> [grade format].</param>
        /// <returns></returns>
        public static bool TextToNumericCorrect(string text, ref string correctValue, ref string moe, ref bool gradeFormat)
        {
            bool ret = false;
            // Expects text such as "12 +/- 0.5", split on single spaces. Split always returns at
            // least one element, so the length check never fails, and an empty text is taken as
            // the correct value.
            string[] splits = text.Split(' ');
            if (splits.Length > 0)
            {
                try
                {
                    if (text.Contains("+/-"))
                    {
                        // With "+/-" present, the first token is the value. The margin is used
                        // only when "+/-" is the second token; "12+/-0.5" leaves the margin unset
                        // with gradeFormat true.
                        correctValue = splits[0];
                        gradeFormat = true;

                        if (splits.Length >= 2)
                        {
                            // For "12 +/-" with nothing after it, splits[2] throws and the catch
                            // logs it, so the method returns false with correctValue and
                            // gradeFormat already changed.
                            if (splits[1].Equals("+/-"))
                            {
                                gradeFormat = false;
                                moe = splits[2];
                            }
                        }
                        ret = true;
                    }
                    else
                    {
                        // Without "+/-", the whole text is the correct value and the margin is
                        // left as the caller passed it.
                        gradeFormat = true;
                        correctValue = text;
                        ret = true;
                    }
                }

                catch (Exception ex)
                {
                    log.Debug("Unable to parse the numeric question stem " + ex);
                }
            }
            return ret;
        }

        /// <summary>
        /// Checks the self paced test failure.
        /// </summary>
        /// <param name="startTestMsg">The start test MSG.</param>
        /// <returns></returns>
        public static StartSelfPacedTestResultMessage CheckSelfPacedTestFailure(StartSelfPacedTestMessage startTestMsg, ITeachingSession teachingSession, out ExamViewContentContainer examViewContent)
        {
            // Every check below runs, and a later failure overwrites an earlier FailureReason, so
            // the reported reason is the last one that failed.
            StartSelfPacedTestResultMessage testResultMsg = new StartSelfPacedTestResultMessage();
            testResultMsg.TestType = startTestMsg.TestType;

            examViewContent = null;

            testResultMsg.Success = true;
            try
            {
                // can answer key test file be opened
                if (!CanAnswerKeyTestFileBeOpened(startTestMsg))
                {
                    testResultMsg.FailureReason = StartSelfPacedFailure.AnswerKeyTestFileIsUnreadable;
                    testResultMsg.Success = false;
                }

                // Unlike the other checks this applies to every test type, not just one.
                if (TMARunningWithDifferentClass(startTestMsg, teachingSession))
                {
                    testResultMsg.FailureReason = StartSelfPacedFailure.TMARunningForDifferentClass;
                    testResultMsg.Success = false;
                }

                // can older version of exam view be used
                if (UnsupportedExamViewVersion(startTestMsg, out examViewContent))
                {
                    log.Debug("ExamView file does not meet minimum version requirements.");
                    testResultMsg.FailureReason = StartSelfPacedFailure.ExamViewVersionTooOld;
                    testResultMsg.Success = false;
                }

                // can plugin test be imported
                string busyText;
                if (!CanImportPluginTest(startTestMsg, out busyText))
                {
                    testResultMsg.BusyText = busyText;
                    testResultMsg.FailureReason = StartSelfPacedFailure.PluginTestCannotBeImported;
                    testResultMsg.Success = false;
                }
            }
            catch (Exception)
            {
                // either was not able to open exam view file or it did not contain SI testbank.
                testResultMsg.FailureReason = StartSelfPacedFailure.ExamViewFileIsUnreadable;
                testResultMsg.Success = false;
            }

            return testResultMsg;
        }

        /// <summary>
        /// Can plugin test be imported.
        /// </summary>
        /// <param name="startTestMsg">has selected test id.</param>
        /// <param name="errorText">Error message if issue.</param>
        /// <returns>True if successfully imported or the testing type is already imported; else false.</returns>
        private static bool CanImportPluginTest(StartSelfPacedTestMessage startTestMsg, out string errorText)
        {
            // if app paced or si test type just skip validation and return true
            bool retVal = true;
            errorText = string.Empty;

            // Only plugin tests are validated; every other type returns true with empty error
            // text.
            if (startTestMsg.TestType == SelfPacedTestType.AppPacedPlugin)
            {
                IPlugin pluginInstance = ApplicationContainer.Instance.ResolveConcrete<IPluginManager>().GetPlugin(startTestMsg.PluginId);
                if (pluginInstance == null)
                {
                    log.Error("Attempt to start self paced test for unknown plugin");
                    errorText = "Unknown Plugin";
                    retVal = false;
                }
                else
                {
                    try
                    {
                        // Runs in a stateful NHibernate session because it creates and saves the
                        // answer key.
                        ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, delegate(IPersistenceSession session)
                        {
                            bool existing = false;
                            IAnswerKey answerKey = null;
                            string testIdentifier = pluginInstance.GetSelectedTestIdentifier();
                            if (!string.IsNullOrEmpty(testIdentifier))
                            {
                                // The plugin's test identifier is looked up by ExternalId so a
                                // repeat import reuses the same answer key.
                                answerKey = ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().GetByUniqueProperty("ExternalId", testIdentifier); // see if test has already imported
                            }

                            if (answerKey == null)
                            {
                                // create and save empty answer key so ID will populate
                                answerKey = ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().Create();
                                // Despite its name, existing is true only when the key has just
                                // been created, so only new keys get named and saved.
                                existing = true;
                            }

                            if (existing)
                            {
                                // The timestamp makes each new key's name unique.
                                answerKey.Name = pluginInstance.Manifest.ShortName + " Test " + DateTime.Now; // important to set new name every time to keep track of later usage
                                ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().Save(answerKey);
                            }

                            pluginInstance.ImportSelectedTest(answerKey);
                            // Writes the answer key id back into the caller's message, which later
                            // steps rely on to find the imported test.
                            startTestMsg.SelectedAnswerKeyId = answerKey.Id;
                            // Logs the import with the plugin id and the question count of the
                            // imported key.
                            ApplicationContainer.Instance.ResolveConcrete<IUsageLog>().Add(ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>().Create("PLUGIN", pluginInstance.Id.ToString(), "PLUGIN_TEST_IMPORTED", answerKey.QuestionCount.ToString()));
                        }
                        );
                    }
                    catch (PresentableError ex)
                    {
                        log.Error("Failed to create plugin SMA test", ex);
                        errorText = ex.Message;
                        retVal = false;
                    }
                    catch (Exception ex)
                    {
                        log.Error("Failed to create plugin SMA test", ex);
                        errorText = ex.Message;
                        retVal = false;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Does the file open.
        /// </summary>
        /// <param name="startTestMsg">The start test MSG.</param>
        /// <returns></returns>
        private static bool UnsupportedExamViewVersion(StartSelfPacedTestMessage startTestMsg, out ExamViewContentContainer examViewContent)
        {
            bool retVal = false;
            examViewContent = null;

            if (startTestMsg.TestType == SelfPacedTestType.ExamView)
            {
                // Files with a major version below 6 are rejected as too old.
                int releaseTrapMajor = 6;
                // Load throws for unreadable files; the caller's catch handles that.
                examViewContent = ExamViewFile.Load(startTestMsg.ExamViewFilePath);
                retVal = examViewContent.MajorVersion < releaseTrapMajor;
            }

            return retVal;
        }

        /// <summary>
        /// For example a SMA being run for folder Honors Biology checked if TMA is running
        /// for another Biology class.
        /// </summary>
        /// <param name="teachingSession"></param>
        /// <param name="startTestMsg">The start test MSG.</param>
        private static bool TMARunningWithDifferentClass(StartSelfPacedTestMessage startTestMsg, ITeachingSession teachingSession)
        {
            // True when a session is already running and is anonymous or belongs to a different
            // course. With no session it is always false.
            return teachingSession != null && (teachingSession.IsAnonymousSession || (teachingSession.Course != null && !teachingSession.Course.CourseId.Equals(startTestMsg.CourseId)));
        }

        /// <summary>
        /// Determines whether this instance [can answer key test file be opened] the specified start test MSG.
        /// </summary>
        /// <param name="startTestMsg">The start test MSG.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can answer key test file be opened] the specified start test MSG; otherwise, <c>false</c>.
        /// </returns>
        private static bool CanAnswerKeyTestFileBeOpened(StartSelfPacedTestMessage startTestMsg)
        {
            bool retVal = true;
            // Only plain app-paced tests are checked, and the message can ask to skip the check.
            if (!startTestMsg.IgnoreAnswerKeyTestFileError && startTestMsg.TestType == SelfPacedTestType.AppPaced)
            {
                IAnswerKey answerKey = null;
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, delegate(IPersistenceSession session)
                {
                    answerKey = ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().GetById(startTestMsg.SelectedAnswerKeyId);
                }
                );
                // A missing key, a blank filename or a directory path counts as openable.
                if (answerKey != null && !string.IsNullOrWhiteSpace(answerKey.TestFilename) &&
                    !BulkDataDeviceMessage.IsPathDirectory(answerKey.TestFilename))
                {
                    retVal = BulkDataDeviceMessage.CanOpenFile(answerKey.TestFilename);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Answers the text to bit mask value key.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="answer">The answer.</param>
        /// <returns>32 16 8 4 2 1 combined, or 0</returns>
        public static int AnswerTextToBitMaskValueKey(QuestionType type, string answer)
        {
            int result = 0;
            switch (type)
            {
                case QuestionType.TrueFalse:
                case QuestionType.YesNo:
                    // Check true/false and yes/no first.
                    if (answer.IndexOf('A') == 0 || answer.IndexOf("Yes") == 0 || answer.IndexOf("True") == 0 || answer.IndexOf("Y") == 0 || answer.IndexOf("T") == 0)
                    {
                        result = 1; // T
                    }
                    else if (answer.IndexOf('B') == 0 || answer.IndexOf("No") == 0 || answer.IndexOf("False") == 0 || answer.IndexOf("N") == 0 || answer.IndexOf("F") == 0)
                    {
                        result = 2; // F
                    }
                    break;
                case QuestionType.MultipleSelect:
                case QuestionType.MultipleChoice:
                    // Check multiple choice a through f and 1 through 6.
                    if (answer.IndexOf('A') >= 0 || answer.IndexOf('1') >= 0)
                    {
                        result |= 1;
                    }
                    if (answer.IndexOf('B') >= 0 || answer.IndexOf('2') >= 0)
                    {
                        result |= 2;
                    }
                    if (answer.IndexOf('C') >= 0 || answer.IndexOf('3') >= 0)
                    {
                        result |= 4;
                    }
                    if (answer.IndexOf('D') >= 0 || answer.IndexOf('4') >= 0)
                    {
                        result |= 8;
                    }
                    if (answer.IndexOf('E') >= 0 || answer.IndexOf('5') >= 0)
                    {
                        result |= 16;
                    }
                    if (answer.IndexOf('F') >= 0 || answer.IndexOf('6') >= 0)
                    {
                        result |= 32;
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Answers the text to answer choice int value key.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="answer">The answer.</param>
        /// <returns>the bit mask value as text, or the answer itself</returns>
        public static string AnswerTextToStringKey(QuestionType type, string answer)
        {
            // true/false is a 1 or 2
            // yes/no is a 1 or 2
            // multiple choice is a 1 - 32 (bit masked 1 2 4 8 16 32 other numbers too)
            // this method searches all instances of character and if it finds it
            // applies a bit mask and then returns it as an string.
            string retVal = answer;
            int bitMask = AnswerTextToBitMaskValueKey(type, answer);
            // Zero means nothing matched, so the original text is kept, as for free text or
            // numeric answers.
            if (bitMask != 0)
            {
                retVal = bitMask.ToString();
            }
            return retVal;
        }

        /// <summary>
        /// Answers the key question_type_value_key_to_display_text_.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="format">The format.</param>
        /// <param name="key">The key.</param>
        /// <returns>readable text</returns>
        public static string QuestionTypeValueKeyToDisplayText(QuestionType type, AnswerFormat format, string key)
        {
            // similar to previous method this one takes a string value key 11
            // and turns it in to ABD or 124 depending on what the format is.
            string strLog = "";
            if (!string.IsNullOrEmpty(key))
            {
                strLog = key;
                int intVal;
                // Free text, numeric and non-numeric keys are shown as they are.
                if (type != QuestionType.ShortAnswer && type != QuestionType.Numeric && int.TryParse(key, out intVal))
                {
                    if (type == QuestionType.TrueFalse)
                    {
                        // Any value other than 1 shows as False, No for the yes/no branch below.
                        if (intVal == 1)
                            strLog = DomainStrings.DesktopTrue; // "True";
                        else
                            strLog = DomainStrings.DesktopFalse; // "False";
                    }
                    else if (type == QuestionType.YesNo)
                    {
                        if (intVal == 1)
                            strLog = DomainStrings.DesktopYes; // "Yes";
                        else
                            strLog = DomainStrings.DesktopNo; // "No";
                    }
                    else
                    {
                        strLog = "";
                        // Bits map in order to 1 through 6 or A through F. Key "11" (1+2+8) gives
                        // "1,2,4" in numeric format or "A,B,D" otherwise.
                        if (format == AnswerFormat.NUMERIC)
                        {
                            if ((intVal & 1) > 0)
                                strLog += '1';
                            if ((intVal & 2) > 0)
                                strLog += '2';
                            if ((intVal & 4) > 0)
                                strLog += '3';
                            if ((intVal & 8) > 0)
                                strLog += '4';
                            if ((intVal & 16) > 0)
                                strLog += '5';
                            if ((intVal & 32) > 0)
                                strLog += '6';
                        }
                        else
                        {
                            if ((intVal & 1) > 0)
                                strLog += 'A';
                            if ((intVal & 2) > 0)
                                strLog += 'B';
                            if ((intVal & 4) > 0)
                                strLog += 'C';
                            if ((intVal & 8) > 0)
                                strLog += 'D';
                            if ((intVal & 16) > 0)
                                strLog += 'E';
                            if ((intVal & 32) > 0)
                                strLog += 'F';
                        }
                        // A key with no bits set, such as "0", gives an empty string.
                        strLog = SeparateBy(strLog, ',');
                    }
                }
            }
            return strLog;
        }

        /// <summary>
        /// Generic method to separate a string builder into chunks based on a character position.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="separator">The separator.</param>
        /// <returns></returns>
        private static string SeparateBy(string text, char separator)
        {
            var t = new StringBuilder(text);
            // Inserts the separator before every character but the first, so "ABD" becomes
            // "A,B,D". Text of length 0 or 1 comes back unchanged.
            for (int i = t.Length; i > 1; )
                t.Insert(i -= 1, separator);
            return t.ToString();
        }

        /// <summary>
        /// Converts the instance translate a domain question type to a lightwave question type. 
        /// </summary>
        /// <param name="q">The q.</param>
        /// <returns></returns>
        public static Lightwave.Core.QuestionTypes DomainQuestionTypeToLightwaveQuestionType(IQuestion q)
        {
            // Multiple choice with a choice count outside 2 to 6, and any unmapped type, fall back
            // to TwoAnswers.
            Lightwave.Core.QuestionTypes type = Lightwave.Core.QuestionTypes.TwoAnswers;
            if (q.QuestionType == QuestionType.MultipleChoice || q.QuestionType == QuestionType.MultipleSelect)
            {
                int responseChoiceCount = q.ResponseChoices.Count;
                switch (responseChoiceCount)
                {
                    case 2:
                        type = Lightwave.Core.QuestionTypes.TwoAnswers;
                        break;
                    case 3:
                        type = Lightwave.Core.QuestionTypes.ThreeAnswers;
                        break;
                    case 4:
                        type = Lightwave.Core.QuestionTypes.FourAnswers;
                        break;
                    case 5:
                        type = Lightwave.Core.QuestionTypes.FiveAnswers;
                        break;
                    case 6:
                        type = Lightwave.Core.QuestionTypes.SixAnswers;
                        break;
                }
            }
            else if (q.QuestionType == QuestionType.ShortAnswer)
            {
                type = Lightwave.Core.QuestionTypes.FreeText;
            }
            else if (q.QuestionType == QuestionType.Numeric)
            {
                type = Lightwave.Core.QuestionTypes.Numeric;
            }
            else if (q.QuestionType == QuestionType.TrueFalse)
            {
                type = Lightwave.Core.QuestionTypes.TrueFalse;
            }
            else if (q.QuestionType == QuestionType.YesNo)
            {
                type = Lightwave.Core.QuestionTypes.YesNo;
            }
            return type;
        }
    }
}
