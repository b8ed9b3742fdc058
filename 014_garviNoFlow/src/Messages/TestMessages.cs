/*
 * Message types that derive from Message and only carry data, with no methods of their own. A
 * sender creates an instance, fills its public fields or properties, and passes it to the
 * messaging layer. Types with no members signal by their type alone. Members left unset keep their
 * defaults: null references, false, zero and TimeSpan.Zero.
 */
using FlowDomain;
using garviNo.FlowUtils;
using Iesi.Collections.Generic;
using System;
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    /// <summary>
    /// No members, so receivers can only react to the type itself.
    /// </summary>
    public class ParticipantsDeleteAllMessage : Message  
    {
    }

    public class ParticipantsUpdatedMessage : Message 
    {
        /// <summary>
        /// These stay 0 and false unless the sender assigns them.
        /// </summary>
        public int NumberOfParticipants;
        public bool LoadedFromLms;
    }
        
    public class QuestionSendAllDevicesMessage : Message
    {
        public FlowQuestionSource source { get; set; }
        /// <summary>
        /// segs is a field, not a property like source, and stays TimeSpan.Zero if never set.
        /// </summary>
        public TimeSpan segs;
    }

    public class RestartCountDownQuestionMessage : Message
    {            
    }
        
    public class SaveCSVDialogOpenMessage : Message
    {
        /// <summary>
        /// Null unless the sender supplies a builder; the message holds a reference to it, so
        /// appends made by either side are shared.
        /// </summary>
        public System.Text.StringBuilder sb { get; set; }
    }
        
    public class SetTimeExtendMinimiceMessage : Message
    {
        public TimeSpan time;
        public FlowQuestion question;
    }

    public class ShowPadMessage : Message
    {
        public bool show;
        public FlowSessionStatus SessionStatus;
    }

    public class ShowSendingToDevicesMessage : Message
    {
    }
        
    public class StopQuestionCountDownMessage : Message
    {
        /// <summary>
        /// Carries a view-model instance, so the receiver works on the same object the sender
        /// holds.
        /// </summary>
        public garviNo.Flow.ViewModels.PopUpViewModel popUpViewModel;
    }
        
    /// <summary>
    /// Internal, like the next three types, so only code in this assembly can create or handle it.
    /// </summary>
    internal class StudentsDeleteAllCompleteMessage : Message 
    {
    }
        
    internal class StudentsDeleteAllMessage : Message  
    {
    }

    internal class TeacherAttentionMessage : Message
    {
        public Boolean blockVpads { get; set; }
    }

    /// <summary>
    /// Informs if the MainWindowsViewModel must loadSession
    /// </summary>
    public class TestLoadMessage : Message
    {
    }

    internal class TestMinimizeMessage : Message 
    {
    }
    /// <summary>
    /// Triggers fron the test toolbar to open or close the Manage test
    /// </summary>
    public class EventWindowsTestMessage : Message
    {
        public EventWindows Event;
        public bool Maximize;
        public bool Pin;
    }
    /// <summary>
    /// Send a message when a test is ready to export in moodle
    /// </summary>
    public class TestReadyMessage : Message
    {
        public FlowTestDefinition test { get; set; }

         /// <summary>
         /// Explicit parameterless constructor; test stays null until it is assigned after
         /// construction.
         /// </summary>
         public TestReadyMessage()
        { }
    }
    /// <summary>
    /// Used whe the webAP is sending an AP to update the actual question in the response grid
    /// </summary>
    public class UpdateInfoAndCorrectQuestions:Message
    {
        public FlowQuestion updatedQuestion;

        public UpdateInfoAndCorrectQuestions(FlowQuestion question)
        {
            // Stores the given reference as it is, with no null check.
            updatedQuestion = question;
        }
    }
    public class QuestionStatsUpdateMessage : Message
    {
        public FlowQuestion question;
        public TimeSpan launchTime;
        public TimeSpan elapsedTime;
    }
    public class UpdateUILMSLogginMessage : Message
    {
        public bool Conectado;
        /// <summary>
        /// Typed as the interface, so any client implementation can be passed.
        /// </summary>
        public garviNo.Flow.Services.ILMSClient LmsClient;
        public bool UrlError;
    }
    public class UpdateViewLocalizationFlowMessage : Message
    {
        public String View;
        public String Drop;
    }
    public class UrlClearRequestQuestionMessage : Message
    {
        public string source;
    }
    public class UrlQuestionLaunchRequestMessage : Message
    {
        public string source;
        public FlowQuestion question;
    }
    public class UrlQuestionPrepareRequestMessage : Message
    {
        public FlowQuestion question;
        public string source;
    }

}
