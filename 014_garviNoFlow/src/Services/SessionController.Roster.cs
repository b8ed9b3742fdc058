/*
 * Runs the test start and end steps across the device managers, edits and removes roster students,
 * and imports and exports rosters and participants as spreadsheets. Imports and exports follow one
 * flow: block the windows, open a file dialog with a callback, unblock in that callback, and
 * report progress through the IFileExporter held in _fileExporterExporter. A file import runs on a
 * background thread. That thread replaces the roster, puts OldRoster back on bad input, pads
 * student IDs with FixStudentsIds and rematches participants. Roster edits clear
 * FlowBaseConfig.SessionSaved, and several changes tell other parts through the message router.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Messages;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using FlowDomain;
using OfficeOpenXml;
using System.Text;
using System.Timers;
using FlowDomainDTO;

namespace garviNo.Flow.Services
{
    public partial class SessionController
    {
        #region Messaging

        /// <summary>
        /// Starts a test on every device channel. The Turning warning is shown first, then the
        /// capability check runs. After that the vPad and flow device managers get the current
        /// test, and only then does the question countdown start.
        /// </summary>
        private void DoStartTestWork()
        {
            if (TurningDevicesConnected)
            {
                // The last-but-two argument is the current time as whole seconds since midnight,
                // the same timestamp form every notification in this file uses.
                notificationCenter.ShowMessage("sc_notify_start_test_turning", 10, notificationCenter.WARN_ICON, NotificationType.Others, (int)DateTime.Now.TimeOfDay.TotalSeconds, null, string.Empty);
            }
            CheckConstructedCapableDevices();

            vPadManager.StartTest(currentTest);
            // The flow device manager also receives _internalIdsForDM along with the test.
            flowDeviceManager.StartTest(currentTest, _internalIdsForDM);
            _countDownQuestion.Start();

            // Hide "Starting to send questions.." label
            _messageRouter.HandleMessage(new HideSendingToDevicesMessage());
            Log.Debug(_rm.GetString(@"sc_notification_start_test"));
        }

        /// <summary>
        /// Returns the session to TestLoaded on either branch. Devices are told to end only when
        /// the session was in TestVoting and the matching manager reports itself connected.
        /// participativeMode only suppresses the Turning warning.
        /// </summary>
        private void EndTest(bool participativeMode = false)
        {
            if (currentSession.Status == FlowSessionStatus.TestVoting)
            {
                if (TurningDevicesConnected && !participativeMode)
                {
                    notificationCenter.ShowMessage("sc_notify_end_test_turning", 10, notificationCenter.WARN_ICON, NotificationType.Others, (int)DateTime.Now.TimeOfDay.TotalSeconds, null, string.Empty);
                }
                currentSession.ChangeStatusToTestLoaded();

                if (vPadManager.isConnected)
                    vPadManager.EndTest();

                if (flowDeviceManager.isConnected)
                    flowDeviceManager.EndTest();

                Log.Debug("Ending test..");
            }
            else
            {
                // No test was being voted on, so there are no devices to stop; the status is reset
                // and a three-second info notice is shown instead.
                currentSession.ChangeStatusToTestLoaded();

                var iconPath = notificationCenter.INFO_ICON;
                notificationCenter.ShowMessage("sc_notification_end_test", 3, iconPath, NotificationType.Others, (int)DateTime.Now.TimeOfDay.TotalSeconds, null, string.Empty);
            }
            if (FlowBaseConfig.Auto_Save_Enabled)
                AutoSaveSession();

            // This runs after the auto-save call, so the session is marked unsaved even when
            // auto-save ran.
            FlowBaseConfig.SessionSaved = false;

            _messageRouter.HandleMessage(new EndTestProcessMessage());      
        }

        #endregion
        #region Roster

        /// <summary>
        /// Removes each listed internal ID from the session and sends one
        /// ParticipantsUpdatedMessage, and only when at least one removal succeeded. For example,
        /// with [3, 9] where only student 3 exists, one removal happens and the message is sent. An
        /// empty list changes nothing.
        /// </summary>
        public void RemoveStudents(List<int> studentsToRemove)
        {
            var removed = false;

            // RemoveStudent is called from inside the Where predicate, so every ID is tried as the
            // loop enumerates. The loop body only records that some call returned true.
            foreach (int internalId in studentsToRemove.Where(internalId => currentSession.RemoveStudent(internalId)))
                removed = true;

            if (removed)
            {
                FlowBaseConfig.SessionSaved = false;

                _messageRouter.HandleMessage(new ParticipantsUpdatedMessage());
            }
        }

        /// <summary>
        /// Unlike ClearStudents, this announces the change and leaves the internal-ID counter
        /// alone.
        /// </summary>
        public void RemoveAllStudents()
        {
            currentSession.ClearRosterStudents();

            FlowBaseConfig.SessionSaved = false;

            _messageRouter.HandleMessage(new ParticipantsUpdatedMessage());
        }

        /// <summary>
        /// Empties the roster without sending any message and restarts FlowStudent internal IDs, so
        /// students added later get numbers from the start again.
        /// </summary>
        public void ClearStudents()
        {
            currentSession.ClearRosterStudents();

            FlowBaseConfig.SessionSaved = false;

            FlowStudent.resetInternalId();
        }

        #endregion

        /// <summary>
        /// The removed question object, not just its ID, travels in the asynchronous
        /// DeletedQuestionMessage.
        /// </summary>
        public void RemoveQuestion(string questionId)
        {
            var questionToRemove = currentSession.GetQuestionById(questionId);

            currentSession.RemoveQuestion(questionToRemove);

            _messageRouter.HandleAsyncMessage(new DeletedQuestionMessage(questionToRemove));
        }

        /// <summary>
        /// Returns false and changes nothing when the session refuses the edit. If the edited ID's
        /// length differs from the stored StudentIdLength, the whole roster is padded again. For
        /// example, with a stored length of 3 and an edited ID "1234", FixStudentsIds raises the
        /// length to 4 and turns "007" into "0007".
        /// </summary>
        public bool EditStudent(FlowStudent student)
        {
            if (!currentSession.EditRosterStudent(student))
                return false;

            FlowBaseConfig.SessionSaved = false;

            if (student.StudentId.Length != FlowBaseConfig.StudentIdLength)
                FixStudentsIds();

            return true;
        }

        /// <summary>
        /// The exporter must be stored before the dialog opens, because
        /// LoadStudentsFromFileCallback reports cancel and progress through _fileExporterExporter.
        /// The windows stay blocked until that callback runs.
        /// </summary>
        public void LoadFromFile(IFileExporter exporter)
        {
            _fileExporterExporter = exporter;

            var inputSet = new FlowFileFilterType()
            {
                filterTypes = new List<FlowFileFilterType.FlowFileFilterTypes>
                                                 {
                                                     FlowFileFilterType.FlowFileFilterTypes.allRoster,
                                                     FlowFileFilterType.FlowFileFilterTypes.csv,
                                                     FlowFileFilterType.FlowFileFilterTypes.xlsx
                                                 }
            };

            var title = _rm.GetString("main_loadfile_bcsv_window_title");
            var myConfigObj = new BrowseForFileConfig(title, string.Empty, inputSet, false, string.Empty);

            BlockWindows();
            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(myConfigObj, LoadStudentsFromFileCallback);
        }

        public void LoadStudentsFromFileCallback(string responseFile)
        {
            // Unblocking comes first, so the windows are released on cancel as well as on a chosen
            // file.
            UnblockWindows();

            // An empty or null path means the dialog was closed without a choice; the progress is
            // ended as unsuccessful and the roster is untouched.
            if (string.IsNullOrEmpty(responseFile))
            {
                _fileExporterExporter.EndProgress(false, FlowErrorCodes.None);
                return;
            }
            
            _fileExporterExporter.ShowProgress(_rm.GetString("loading_from_file"));
            // The worker thread gets the caller's CurrentCulture for both culture properties.
            // Resource strings looked up on it through _rm therefore follow that culture.
            var myThread = new System.Threading.Thread(() => doLoadFromFileThread(responseFile)) { CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture, CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture };
            myThread.Start();
        }

        /// <summary>
        /// Keeps a reference to the current roster in OldRoster, then empties the roster and
        /// restarts internal IDs before parsing. The loaders put OldRoster back when the file is
        /// rejected. _sessionNeedsRestart is reset here and set by a loader when any row carries a
        /// DeviceId.
        /// </summary>
        private void doLoadFromFileThread(string filepath)
        {
            try
            {
                OldRoster = new List<IStudent>();
                OldRoster = currentSession.RosterStudents;
                _sessionNeedsRestart = false;
                currentSession.RosterStudents = new List<IStudent>();
                FlowStudent.resetInternalId();

                // The extension is compared in lower case, so ".XLSX" or ".CSV" load too. Any other
                // extension loads nothing and the previous roster is put back.
                switch (Path.GetExtension(filepath).ToLowerInvariant())
                {
                    case ".xlsx":
                        LoadStudentsFromExcel(filepath);
                        break;
                    case ".csv":
                        LoadStudentsFromCSV(filepath);
                        break;
                    default:
                        currentSession.RosterStudents = OldRoster;
                        break;
                }

                // Device IDs in the file plus a connected flow device manager make the existing
                // participants get cleared and the IDs padded, in place of the usual
                // unmatch-and-rematch step.
                if (flowDeviceManager.isConnected && _sessionNeedsRestart)
                {
                    ClearParticipants();
                    FixStudentsIds();
                }
                else
                {
                    EndLoadStudentsFromFile();
                }
            }
            catch (Exception ex)
            {
                // Loader failures are handled inside the loaders, so this catch sees failures from
                // the other steps. Whatever roster is current is kept as OldRoster, padded, and
                // the exception message is shown in the import instructions popup.
                OldRoster = currentSession.RosterStudents;
                FixStudentsIds();

                _messageRouter.HandleMessage(new ShowInstructionsPopupToImportRosterMessage()
                                                 {
                                                     LineFail = ex.Message,
                                                     ErrorFileType = FlowFileFilterType.FlowFileFilterTypes.allRoster
                                                 });
            }
        }

        /// <summary>
        /// Unmatches every participant and then pads the IDs before the two matching passes run, so
        /// the passes see the padded IDs and the new roster. Matching by device ID runs before
        /// matching by student ID. The progress is then closed and the participant count is
        /// announced.
        /// </summary>
        private void EndLoadStudentsFromFile()
        {
            foreach (FlowParticipant participant in currentSession.Participants)
            {
                UnmatchParticipant(participant);
            }

            FixStudentsIds();

            CheckMatchingByDeviceId();

            CheckMatchingByStudentId();

            _fileExporterExporter.EndProgress(false, FlowErrorCodes.None);

            _messageRouter.HandleMessage(new ParticipantsUpdatedMessage { NumberOfParticipants = currentSession.Participants.Count() });
        }

        /// <summary>
        /// Reads the first worksheet from row 1 down to the sheet's last used row, with no header
        /// row. Columns 1 to 4 hold student ID, first name, last name and device ID, the same
        /// layout ExportStudentsToExcel writes. An empty sheet has no Dimension, so the resulting
        /// exception lands in the catch, which shows the popup and restores OldRoster.
        /// </summary>
        private void LoadStudentsFromExcel(string filepath)
        {
            try
            {
                var packageFile = new FileInfo(filepath);
                using (var package = new ExcelPackage(packageFile))
                {
                    var worksheet = package.Workbook.Worksheets[1];

                    var row = 1;
                    var numberOfRows = worksheet.Dimension.End.Row;
                    // Internal IDs are numbered 1, 2, 3… by row here rather than taken from the
                    // sheet.
                    int internalId = 1;
                    for (row = 1; row <= numberOfRows; row += 1)
                    {
                        var newFlowStudent = new FlowStudent(true)
                        {
                            InternalId = internalId,
                            StudentId = worksheet.Cells[row, 1].GetValue<string>(),
                            FirstName = worksheet.Cells[row, 2].GetValue<string>(),
                            LastName = worksheet.Cells[row, 3].GetValue<string>(),
                            DeviceId = worksheet.Cells[row, 4].GetValue<string>()
                        };

                        // Only an empty first-name cell is filled in: the default label is
                        // followed by the roster size plus one. For example, the third student
                        // added gets the label plus " 3".
                        if (newFlowStudent.FirstName == null)
                            newFlowStudent.FirstName = _rm.GetString(@"sc_first_name") + @" " + (currentSession.RosterStudents.Count + 1);

                        if (!string.IsNullOrEmpty(newFlowStudent.DeviceId))
                            _sessionNeedsRestart = true;

                        if (newFlowStudent.InternalId > 0)
                            currentSession.AddRosterStudent(newFlowStudent);
                        else
                        {
                            _messageRouter.HandleMessage(new ShowInstructionsPopupToImportRosterMessage()
                            {
                                LineFail = string.Empty,
                                ErrorFileType = FlowFileFilterType.FlowFileFilterTypes.xlsx
                            });
                            currentSession.RosterStudents = OldRoster;
                            return;
                        }
                        internalId += 1;

                    }
                }
                StatsManager.trackEvent("Import", "Roster", "XLSX");
            }
            catch (Exception)
            {
                _messageRouter.HandleMessage(new ShowInstructionsPopupToImportRosterMessage()
                {
                    LineFail = string.Empty,
                    ErrorFileType = FlowFileFilterType.FlowFileFilterTypes.xlsx
                });
                currentSession.RosterStudents = OldRoster;
            }
        }

        private void LoadStudentsFromCSV(string filepath)
        {
            try
            {
                // Reads with the system's default ANSI code page, the same encoding the CSV
                // writers below use.
                var allTextLines = File.ReadAllLines(filepath, Encoding.Default);
                if (!allTextLines.Any()) //file is empty
                {
                    _messageRouter.HandleMessage(new ShowInstructionsPopupToImportRosterMessage()
                    {
                        LineFail = string.Empty,
                        ErrorFileType = FlowFileFilterType.FlowFileFilterTypes.csv
                    });
                    currentSession.RosterStudents = OldRoster;
                    return;
                }

                // Lines are processed in order and added as they go. The first rejected line stops
                // the import and puts the whole previous roster back, so students added from
                // earlier lines are dropped.
                foreach (var line in allTextLines)
                {
                    var newFlowStudent = new FlowStudent(true);

                    // Only this exact header text is skipped; any other first line is parsed as a
                    // student.
                    if (line == "STUDENT_ID;FIRST_NAME;LAST_NAME;DEVICE_ID") //CSV Header
                        continue;

                    // Each line is split on its own. A line with none of the three separators
                    // stays one field and is refused below as the failing line.
                    var words = new[] { line };
                    // Only the first separator found, in the order semicolon, comma, period, is
                    // used for the line. For example, "12;Lee, Ann;Smith" gives three fields and
                    // keeps the comma inside the name, while "12,Ann" gives two.
                    if (line.Contains(';'))
                        words = line.Split(';');
                    else if (line.Contains(','))
                        words = line.Split(',');
                    else if (line.Contains('.'))
                        words = line.Split('.');

                    if (words.Length > 1)
                        newFlowStudent = SetStudentInfoFromCSV(newFlowStudent, words);
                    if (!string.IsNullOrEmpty(newFlowStudent.DeviceId))
                        _sessionNeedsRestart = true;

                    // A line is added only when it split into at least two fields and the
                    // student's InternalId is positive; otherwise its fields, joined by spaces,
                    // are shown as the failing line.
                    if (words.Length > 1 && newFlowStudent.InternalId > 0)
                        currentSession.AddRosterStudent(newFlowStudent);
                    else
                    {
                        _messageRouter.HandleMessage(new ShowInstructionsPopupToImportRosterMessage()
                        {
                            LineFail = string.Join(" ", words),
                            ErrorFileType = FlowFileFilterType.FlowFileFilterTypes.csv
                        });
                        currentSession.RosterStudents = OldRoster;
                        return;
                    }
                }
                StatsManager.trackEvent("Import", "Roster", "CSV");
            }
            catch (Exception)
            {
                _messageRouter.HandleMessage(new ShowInstructionsPopupToImportRosterMessage()
                {
                    LineFail = string.Empty,
                    ErrorFileType = FlowFileFilterType.FlowFileFilterTypes.csv
                });
                currentSession.RosterStudents = OldRoster;
            }
        }

        /// <summary>
        /// The caller has already made sure there are at least two fields. Two fields give an ID
        /// and a first name, three add a last name, and four or more also set the device ID.
        /// Anything after the fourth field is ignored.
        /// </summary>
        private FlowStudent SetStudentInfoFromCSV(FlowStudent newFlowStudent, string[] words)
        {
            switch (words.Count())
            {
                case 2:
                    newFlowStudent.StudentId = words[0];
                    newFlowStudent.FirstName = words[1];
                    newFlowStudent.LastName = string.Empty;
                    newFlowStudent.DeviceId = string.Empty;
                    break;
                case 3:
                    newFlowStudent.StudentId = words[0];
                    newFlowStudent.FirstName = words[1];
                    newFlowStudent.LastName = words[2];
                    newFlowStudent.DeviceId = string.Empty;
                    break;
                default:
                    newFlowStudent.StudentId = words[0];
                    newFlowStudent.FirstName = words[1];
                    newFlowStudent.LastName = words[2];
                    newFlowStudent.DeviceId = words[3];
                    break;
            }

            // An empty first name is replaced by the default label and the student's InternalId.
            // For example, "7;;Lee" gets a first name of the label plus " " plus that InternalId.
            if (newFlowStudent.FirstName == string.Empty)
                newFlowStudent.FirstName = _rm.GetString(@"sc_first_name") + @" " + newFlowStudent.InternalId;

            return newFlowStudent;
        }

        /// <summary>
        /// Does nothing when the roster is empty or self-registration is off. Otherwise it stores
        /// the longest student ID found among roster students and participants as
        /// FlowBaseConfig.StudentIdLength and left-pads shorter roster IDs with zeros. For example,
        /// roster IDs "7" and "123" give a length of 3, and "7" becomes "007". Participant IDs only
        /// count toward the length and are not padded here.
        /// </summary>
        public void FixStudentsIds()
        {
            if (currentSession.RosterStudents.Count <= 0 || !FlowBaseConfig.EnableSelfRegister) return;

            var rosterMinStudentIdLength = 0;
            var participantsMinStudentIdLength = 0;

            if (currentSession.RosterStudents.Count > 0)
                rosterMinStudentIdLength = currentSession.RosterStudents.Max(obj => obj.StudentId.Length);

            if (currentSession.Participants.Count > 0)
                participantsMinStudentIdLength = currentSession.Participants.Max(obj => obj.Student.StudentId.Length);

            var maxLength = rosterMinStudentIdLength;

            if (participantsMinStudentIdLength > maxLength)
                maxLength = participantsMinStudentIdLength;

            FlowBaseConfig.StudentIdLength = maxLength;

            foreach (var s in currentSession.RosterStudents.Cast<FlowStudent>().Where(s => s.StudentId.Length < FlowBaseConfig.StudentIdLength))
            {
                s.StudentId = s.StudentId.PadLeft(FlowBaseConfig.StudentIdLength, '0');
            }
        }

        /// <summary>
        /// Works like LoadFromFile, with the exporter stored for the callback and the windows
        /// blocked until it returns. The dialog offers only the xlsx type and gets true as its
        /// fourth setting, which both export methods pass and the load passes as false.
        /// </summary>
        public void ExportStudentsToFile(IFileExporter exporter)
        {
            _fileExporterExporter = exporter;

            var typeIn = new FlowFileFilterType() { filterTypes = new List<FlowFileFilterType.FlowFileFilterTypes>() };
    
            typeIn.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.xlsx);

            var title = _rm.GetString("main_exportfile_bcsv_Stu_window_title");
            var myConfigObj = new BrowseForFileConfig(title, string.Empty, typeIn , true, string.Empty);
 
            BlockWindows();
            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(myConfigObj, ExportStudentsToFileCallback);
        }

        private void ExportStudentsToFileCallback(string responseFile)
        {
            UnblockWindows();

            ExportStudentsToExcel(responseFile);
        }

        private void ExportStudentsToCsv(BrowseForFileResponseObj response)
        {
            if (response.ClosedOrCancelled)
            {
                _fileExporterExporter.EndProgress(false, FlowErrorCodes.None);
                return;
            }

            _fileExporterExporter.ShowProgress(_rm.GetString("exporting_to_file"));
            var stringBuilder = new StringBuilder();

            foreach (FlowStudent flowStudent in currentSession.RosterStudents)
            {
                stringBuilder.Append(MakeValueCsvFriendly(flowStudent.StudentId)).Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                stringBuilder.Append(MakeValueCsvFriendly(flowStudent.FirstName));

                if (!string.IsNullOrEmpty(flowStudent.LastName))
                {
                    stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator).Append(MakeValueCsvFriendly(flowStudent.LastName));
                }

                if (!string.IsNullOrEmpty(flowStudent.DeviceId))
                {
                    stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator).Append(MakeValueCsvFriendly(flowStudent.DeviceId));
                }

                stringBuilder.AppendLine();
            }

            using (var writer = new StreamWriter(response.FilePath, false, Encoding.Default))
            {
                writer.Write(stringBuilder.ToString());
            }
            _fileExporterExporter.EndProgress(true, FlowErrorCodes.None);
        }

        /// <summary>
        /// An empty path ends the progress as unsuccessful. An existing file is deleted first, so
        /// the package starts from a new empty workbook rather than opening the old file. If that
        /// delete raises an IOException, the export stops and reports failure.
        /// </summary>
        private void ExportStudentsToExcel(string responseFile)
        {
            if (string.IsNullOrEmpty(responseFile))
            {
                _fileExporterExporter.EndProgress(false, FlowErrorCodes.None);
                return;
            }

            _fileExporterExporter.ShowProgress(_rm.GetString("exporting_to_file"));

            if (File.Exists(responseFile))
            {
                try
                {
                    File.Delete(responseFile);
                }
                catch (IOException ioExp)
                {
                    Console.WriteLine(ioExp.Message);
                    _fileExporterExporter.EndProgress(false, FlowErrorCodes.None);
                    return;
                }
            }

            var packageFile = new FileInfo(responseFile);
            using (var package = new ExcelPackage(packageFile))
            {
                var worksheets = package.Workbook.Worksheets;
                // The sheet name is the localized label, a dash and today's short date in the
                // current culture.
                var worksheet = worksheets.Add(_rm.GetString("um_students") + "-" + DateTime.Now.ToShortDateString());

                // Rows start at 1 with no header, one student per row, in the four-column layout
                // LoadStudentsFromExcel reads, so an exported file can be loaded back as a roster.
                var row = 1;
                foreach (FlowStudent student in currentSession.RosterStudents)
                {
                    worksheet.Cells[row, 1].Value = student.StudentId;
                    worksheet.Cells[row, 2].Value = student.FirstName;
                    worksheet.Cells[row, 3].Value = student.LastName;
                    worksheet.Cells[row, 4].Value = student.DeviceId;

                    row += 1;
                }

                package.Workbook.Properties.Title = string.Empty;
                package.Workbook.Properties.Author = string.Empty;
                package.Workbook.Properties.Company = string.Empty;

                package.Save();
            }
            // Success is reported only after Save has written the file.
            _fileExporterExporter.EndProgress(true, FlowErrorCodes.None);

        }

        #region NEW EXPORT PARTICIPANTS

        /// <summary>
        /// Same flow as ExportStudentsToFile, but it exports the session's participants rather than
        /// the roster students.
        /// </summary>
        public void ExportParticipantsToFile(IFileExporter exporter)
        {
            _fileExporterExporter = exporter;

            var typeIn = new FlowFileFilterType() { filterTypes = new List<FlowFileFilterType.FlowFileFilterTypes>() };
            typeIn.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.xlsx);

            var title = _rm.GetString("main_exportfile_bcsv_Part_window_title");
            var myConfigObj = new BrowseForFileConfig(title, string.Empty, typeIn, true, string.Empty);
 
            BlockWindows();
            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(myConfigObj, ExportParticipantsToFileCallback);
        }

        private void ExportParticipantsToFileCallback(string responseFile)
        {
            UnblockWindows();

            ExportParticipantsToExcel(responseFile);
        }

        private void ExportParticipantsToCsv(BrowseForFileResponseObj response)
        {
            if (response.ClosedOrCancelled)
            {
                _fileExporterExporter.EndProgress(false, FlowErrorCodes.None);
                return;
            }
            _fileExporterExporter.ShowProgress(_rm.GetString("exporting_to_file"));
            var stringBuilder = new StringBuilder();

            foreach (FlowParticipant participant in currentSession.Participants)
            {
                stringBuilder.Append(MakeValueCsvFriendly(participant.Student.StudentId)).Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                stringBuilder.Append(MakeValueCsvFriendly(participant.Student.FirstName));

                if (!string.IsNullOrEmpty(participant.Student.LastName))
                {
                    stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator).Append(MakeValueCsvFriendly(participant.Student.LastName));
                }

                if (!string.IsNullOrEmpty(participant.FlowDevice.DeviceId))
                {
                    stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator).Append(MakeValueCsvFriendly(participant.FlowDevice.DeviceId));
                }

                stringBuilder.AppendLine();
            }

            using (var writer = new StreamWriter(response.FilePath, false, Encoding.Default))
            {
                writer.Write(stringBuilder.ToString());
            }
            _fileExporterExporter.EndProgress(true, FlowErrorCodes.None);
        }

        /// <summary>
        /// Mirrors ExportStudentsToExcel. Each row is taken from a participant, with the device ID
        /// coming from the participant's FlowDevice rather than from the student record.
        /// </summary>
        private void ExportParticipantsToExcel(string responseFile)
        {
            if (string.IsNullOrEmpty(responseFile))
            {
                _fileExporterExporter.EndProgress(false, FlowErrorCodes.None);
                return;
            }

            _fileExporterExporter.ShowProgress(_rm.GetString("exporting_to_file"));

            var packageFile = new FileInfo(responseFile);
            if (File.Exists(responseFile))
            {
                try
                {
                    File.Delete(responseFile);
                }
                catch (IOException ioExp)
                {
                    Console.WriteLine(ioExp.Message);
                    _fileExporterExporter.EndProgress(false, FlowErrorCodes.None);
                    return;
                }
                
            }
            // The FileInfo was built before the delete. It refers only to the path, so the package
            // still starts with an empty workbook.
            using (var package = new ExcelPackage(packageFile))
            {
                var worksheets = package.Workbook.Worksheets;
                var worksheet = worksheets.Add(_rm.GetString("um_participants") + "-" + DateTime.Now.ToShortDateString());
                var row = 1;
                foreach (FlowParticipant participant in currentSession.Participants)
                {
                    worksheet.Cells[row, 1].Value = participant.Student.StudentId;
                    worksheet.Cells[row, 2].Value = participant.Student.FirstName;
                    worksheet.Cells[row, 3].Value = participant.Student.LastName;
                    worksheet.Cells[row, 4].Value = participant.FlowDevice.DeviceId;

                    row += 1;
                }

                package.Workbook.Properties.Title = string.Empty;
                package.Workbook.Properties.Author = string.Empty;
                package.Workbook.Properties.Company = string.Empty;

                package.Save();
            }
            _fileExporterExporter.EndProgress(true, FlowErrorCodes.None);
        }

        #endregion

        /// <summary>
        /// Turns a value into CSV text. Null becomes empty, and a DateTime becomes "yyyy-MM-dd",
        /// with " HH:mm:ss" added when it has a time of day. Any other value uses ToString and is
        /// wrapped in quotes, with inner quotes doubled, when it holds a comma or a quote. For
        /// example, Lee, "Jr" becomes "Lee, ""Jr""".
        /// </summary>
        private string MakeValueCsvFriendly(object value)
        {
            if (value == null)
                return string.Empty;

            if (value is DateTime)
            {
                return ((DateTime)value).ToString(((DateTime)value).TimeOfDay.TotalSeconds == 0 ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss");
            }

            var output = value.ToString();

            if (output.Contains(",") || output.Contains("\""))
                output = '"' + output.Replace("\"", "\"\"") + '"';

            return output;
        }

        #region Handle LMS Methods

        private void HandleStudentsDeleteAllMessage(StudentsDeleteAllMessage msg)
        {
        }

        /// <summary>
        /// The loading event is raised first. The LMS users are then merged into the session, and
        /// if any of them carries a RemoteId the current participants are cleared. A background
        /// thread running DoUnmatchAllParticipantWork is started last, with
        /// EndUnmatchAllParticipantsCallback passed to it as the callback.
        /// </summary>
        public void HandleLoadandShowUsersFromLmsMessage(LoadandShowUsersFromLmsMessage msg)
        {
            _messageRouter.HandleMessage(new EventWindowsLMSConnectionGroupMessage { Event = EventWindows.RosterLoading });
            currentSession.MergeLMSUsers(LmsClient.Users);

            if (LmsClient.Users.Any(user => !string.IsNullOrEmpty(user.RemoteId)))
                ClearParticipants();

            // As with the file import, the thread takes the caller's CurrentCulture for both of
            // its culture properties.
            var myThread = new System.Threading.Thread(() => DoUnmatchAllParticipantWork(EndUnmatchAllParticipantsCallback)) { CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture, CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture };
            myThread.Start();
        }

        /// <summary>
        /// Repeats the tail of a file import: IDs are padded, then participants are matched by
        /// device ID and then by student ID. The announced update also carries LoadedFromLms so
        /// receivers can tell this source apart.
        /// </summary>
        public void EndUnmatchAllParticipantsCallback()
        {
            FixStudentsIds();

            CheckMatchingByDeviceId();

            CheckMatchingByStudentId();

            _messageRouter.HandleMessage(new ParticipantsUpdatedMessage
                                             {
                                                 NumberOfParticipants = currentSession.Participants.Count(),
                                             LoadedFromLms = true
                                             });
        }
        #endregion
    }
}
