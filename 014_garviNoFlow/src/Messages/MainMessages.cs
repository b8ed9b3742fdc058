using FlowDomain;
using garviNo.FlowUtils;
using garviNo.Cornerstone.Messaging;
using System;
namespace garviNo.Flow.Messages
{

    /// <summary>
    /// Carries one error code so a generic error can be shown; the code is fixed when the message
    /// is built and is never null because the enum is a value type.
    /// </summary>
    public class MainShowGenericErrorMessage : Message
    {
        public FlowErrorCodes ErrorCode;
        public MainShowGenericErrorMessage(FlowErrorCodes error)
        {
            ErrorCode = error;
        }
    }

    /// <summary>
    /// Show is false unless the sender sets it, so a bare instance reads as no modal window
    /// showing.
    /// </summary>
    public class ModalWindowsIsShowingMessage : Message
    {
        public bool Show;
    }

    /// <summary>
    /// Open defaults to false, so a sender must set it to true to open the spinner; a bare instance
    /// asks for it to close.
    /// </summary>
    public class OpenClosePopPupSpinnerLoadingTestMessage : Message
    {
        public bool Open;
    }

    public class EventWindowOpenTouchModeMessage : Message
    {
        public EventWindows Event;
        /// <summary>
        /// Starts at zero, so senders that don't count raised hands report none.
        /// </summary>
        public int NumOfRiseHandAvises = 0;
    }

    /// <summary>
    /// Has no payload; receivers react to the type alone.
    /// </summary>
    public class IsOperationInProcessMessage : Message
    { }

    /// <summary>
    /// intercepts when a partial screenshot is requested
    /// </summary>
    public class PartialScreenshotRequestedMessage : Message
    {
        /// <summary>
        /// file to capture
        /// </summary>
        public string captureFilename;

        /// <summary>
        /// success handler
        /// </summary>
        public Action<string> successCallback;

        /// <summary>
        /// cancel message
        /// </summary>
        public Action cancelCallback;

        /// <summary>
        /// ctor
        /// </summary>
        public PartialScreenshotRequestedMessage(string captureFilename, Action<string> successCallback, Action cancelCallback)
        {
            // The callbacks are stored as given; a null callback stays null and receivers must
            // check before invoking.
            this.captureFilename = captureFilename;
            this.successCallback = successCallback;
            this.cancelCallback = cancelCallback;
        }
    }
    /// <summary>
    /// Send message when a participant leaves is thread
    /// </summary>
    public class ParticipantLeavesThreadMessage : Message
    {
        public string DeviceId;
    }
    /// <summary>
    /// Used to update the text of responses send progress
    /// </summary>
    public class ProgressSendingResponsesToVpadMessage : Message
    {
        /// <summary>
        /// The progress is held as text, so the sender formats the number and receivers show it as
        /// is.
        /// </summary>
        public string Num;
    }

    /// <summary>
    /// Used to update the text of session send progress
    /// </summary>
    public class ProgressSendingSessionResultsToVpadMessage : Message
    {
        /// <summary>
        /// Text as well, like the responses progress, so both progress messages can feed the same
        /// kind of label.
        /// </summary>
        public string Num;
    }
    public class QuestionEndProcessMessage : Message
    { }
    /// <summary>
    /// Used to update actual question
    /// </summary>
    public class QuestionStatisticsUpdateEditQuestionMessage : Message
    {
        public FlowQuestion updatedQuestion;
        /// <summary>
        /// The question reference is stored, not copied, so receivers see later changes made to the
        /// same object.
        /// </summary>
        public QuestionStatisticsUpdateEditQuestionMessage(FlowQuestion question)
        {
            updatedQuestion = question;
        }
    }
    public class ResponseDevicesAvailabilityMessage : Message
    {
        public bool Available;
    }

    /// <summary>
    /// Used to update the PPT add-in with the questions of the open sessions
    /// </summary>
    public class ReviceWorkSpaceQuestionMessage : Message
    {
        /// <summary>
        /// Both fields are plain strings with no parsing here; their format is set by sender and
        /// receiver.
        /// </summary>
        public string client;
        public string datain;
    }
    public class RiseHandMessage : Message
    {
        /// <summary>
        /// True and false both travel through this one message, so receivers must read the flag
        /// rather than treat arrival as a raised hand.
        /// </summary>
        public bool riseHandMessage;
        public string DeviceId;
    }

    /// <summary>
    /// Used to set if a screenshot is selected in the constrcuted reponse
    /// </summary>
    public class SelectedScreenShotInConstructedMessage : Message
    {
        public bool IsSelected;
    }

    public class SendQuestionOpenFileSavedMessage : Message
    { 
        public String file;
    }
    public class SessionResultsSaveFlowTestOpenPopupMessage : Message
    {
        public bool IsError;
        public FlowErrorCodes ErrorCode;

        /// <summary>
        /// IsError and ErrorCode are set independently, so a receiver should check IsError before
        /// trusting the code.
        /// </summary>
        public SessionResultsSaveFlowTestOpenPopupMessage(bool isError, FlowErrorCodes errorCode)
        {
            IsError = isError;
            ErrorCode = errorCode;
        }
    }

    public class SetCapabilitiesRestrictionsByDeviceMessage : Message
    {
        public FlowDevicesCapabilities capabilities;
    }
    /// <summary>
    /// Used to prefill the question tag editor info according to the question chosen in the table of questions
    /// </summary>
    public class SetQuestionInfoToEditMessage : Message
    {
        public String QuestionId;
    }
    /// <summary>
    /// Carries the limit and the current total so the advice can show both, for example a total of
    /// 12 against a limit of 10.
    /// </summary>
    public class ShowHomeworkLimitAdviceMessage : Message
    {
        public int HwLimit;
        public int HwTotal;

        public ShowHomeworkLimitAdviceMessage(int limit, int total)
        {
            HwLimit = limit;
            HwTotal = total;
        }
    }

    /// <summary>
    /// Controls the message error shown when a roster format is not correct
    /// </summary>
    public class ShowInstructionsPopupToImportRosterMessage : Message
    {
        /// <summary>
        /// Gives the expected file type and the failing line text so the popup can point at the bad
        /// row.
        /// </summary>
        public FlowFileFilterType.FlowFileFilterTypes ErrorFileType;
        public string LineFail;
    }

    public class ShowUsersManagementPopupMessage : Message
    {
        public FlowErrorCodes ErrorCode;

        public ShowUsersManagementPopupMessage(FlowErrorCodes errorCode)
        {
            ErrorCode = errorCode;
        }
    }

    /// <summary>
    /// Send when the add new student method and it saves a student from "Manage roster" on the main window
    /// </summary>
    public class StudentAddMessage : Message
    { }
    /// <summary>
    /// Triggers fron the tests results to open the response grid
    /// </summary>
    public class EventWindowsTestResultsMessage : Message
    {
        public EventWindows Event;
        public bool Maximize;
        public bool Pin;
    }
    /// <summary>
    /// Sends the mode state to the VM
    /// </summary>
    public class TouchModeMessage : Message
    {
        public bool TouchMode;
    }

    /// <summary>
    /// (re)try to close the application by forwarding shutdown request
    /// </summary>
    public class TryCloseApplicationMessage : Message
    { }

    /// <summary>
    /// Used when the setting of grading are changes in order to update the propietes have been configured
    /// </summary>
    public class UpdateGradinOptionsMessage:Message
    { }
    public class GradingOptionsSaveMessage: Message
    {
        /// <summary>
        /// Plain ints with no range check, so min may exceed max or decimal places be negative
        /// unless the sender validates.
        /// </summary>
        public int maxGradingValue { get; set; }
        public int minGradingValue { get; set; }
        public int decimalPlacesValue { get; set; }
    }
    /// <summary>
    /// Message used when the procecussing or removing TC is made in the response Grid
    /// </summary>
    public class QuestionUpdateTeacherCorrectAndStudentCommentMessage : Message
    {
        public String DeviceId { get; set; }

        /// <summary>
        /// DeviceId is a property and StudentId a field; binding code that reflects only properties
        /// will see just DeviceId.
        /// </summary>
        public String StudentId;
    }

    public class UndoShapeMessageReceivedMessage:Message
    {
        public string DeviceId { get; set; }
    }
    public class UpdateStatisticsOfStudents :Message
    {
        public FlowQuestion quest; 
    }

    /// <summary>
    /// Message to hide or show the main window
    /// </summary>
    public class HideAndShowMainFormMessage : Message
    {
        /// <summary>
        /// Both flags default to false, so an unset message asks to hide the window.
        /// </summary>
        public Boolean show;
        public Boolean comesFromPartialScreenshot;
    }
    /// <summary>
    /// Send to the view constructed response to hide the progres bar
    /// </summary>
    public class HideSendingToDevicesMessage : Message
    { }
    public class LoadandShowUsersFromLmsMessage:Message
    { }
    public class LoadsessionAndRefreshParticipantsListMessage : Message
    { }
    /// <summary>
    /// If the Main window is closed it notifies
    /// </summary>
    public class MainWindowCloseMessage : Message
    {
        /// <summary>
        /// default constructor
        /// </summary> 
        public MainWindowCloseMessage()
        {
        }
    }

    public class MaximizeMainWindowToAdvancedModeMessage : Message
    { }
    public class MinimiceMainWindowToAdvancedModeMessage : Message
    { }

    public class EventWindowsContentViewerMessage : Message
    {
        /// <summary>
        /// Together with Event, Maximize and Pin, this follows the window request shape used by the
        /// other EventWindows messages.
        /// </summary>
        public FlowQuestionDefinition quest;
        public EventWindows Event;
        public bool Maximize;
        public bool Pin;
    }
    /// <summary>
    /// Triggers fron the question toolbar to open the tag editor
    /// </summary>
    public class EventWindowsTagEditorMessage : Message
    {      
        public EventWindows Event;
        public bool Maximize;
        public bool Pin;
    }
    public class EventWindowsLmsConnectMessage : Message
    {
        /// <summary>
        /// These flags choose which part of the connection window opens; both false means neither
        /// is opened.
        /// </summary>
        public bool OpenGroups;
        public bool OpenStudentGrades;

        public EventWindows Event;
    }
    public class EventWindowsLmsUploadStudentGradesMessage : Message
    {
        public EventWindows Event;
        public bool Maximize;
        public bool Pin;
    }

    public class EventWindowsHomeworkMessage : Message
    {
        public EventWindows Event;
        public bool Maximize;
        public bool Pin;
    }

    public class EventWindowsTagContentEditorMessage : Message
    {
        public FlowQuestionDefinition QuestionDefinition;
        public EventWindows Event;
        public bool Maximize;
        public bool Pin;
    }

    /// <summary>
    /// sent when the response audit has ended
    /// </summary>
    public class ParticipantAuditEndMessage : Message
    { 
        public String DeviceId { get; set; }
    }

    public class ParticipantAuditStartMessage : Message
    { 
        /// <summary>
        /// Question number is sent as text, so no numeric format is enforced here.
        /// </summary>
        public String DeviceId { get; set; }
        public String QuestionNumber { get; set; }
    }


    /// <summary>
    /// sent to show the alert before all participants are deleted
    /// </summary>
    public class ParticipantsDeleteAllAlertShowMessage : Message
    {
    }
}
