using FlowDomain;
using System;
using garviNo.Cornerstone.Messaging;
using AlraNia;

namespace garviNo.Flow.Messages
{
    /// <summary>
    /// Used to update the response grid
    /// </summary>
    public class QuestionStatisticsUpdatedMessage : Message
    {
        /// <summary>
        /// Stores the reference passed in, which may be null.
        /// </summary>
        public QuestionStatisticsUpdatedMessage(FlowQuestion question)
        {
            this.question = question;
        }

        public FlowQuestion question { get; set; }
    }

    /// <summary>
    /// Send when the PPT add-in sends a new question
    /// </summary>
    public class ReciveNewQuestionFromPPT : Message
    {
        /// <summary>
        /// Prepare tells the receiver whether to prepare the question or take it in some other way;
        /// it is false by default.
        /// </summary>
        public bool Prepare;
        public FlowQuestion Question;

    }

    public class RefreshReceivedMessage : Message
    {
        public String DeviceId { get; set; }

        public String Content { get; set; }
    }
    public class ResponseReceivedAllowChangeAnswerMessage : Message
    {
        public ResponseReceivedAllowChangeAnswerMessage()
        {
        }
    }

    public class ResponseReceivedMessage : Message
    {
        public string DeviceId { get; set; }

        public String Response { get; set; }
        public String InternalId { get; set; }
    }

    /// <summary>
    /// Informs when a response has arrived from a student device
    /// </summary>
    public class ReceiveResponseMessage : Message
    {
        /// <summary>
        /// The raw XML node is passed along unparsed, so each receiver reads the response itself.
        /// </summary>
        public A2AMessageInfo message;
        public System.Xml.XmlNode responseNode;
        public FlowDeviceType deviceType;
    }

    public class RestartContentViewer : Message
    { }

    public class SaveQuestionTagContentMessage : Message
    {
        public String typeContent;

        public String subContentType;
      
        public String url;
    }
    public class SelfRegistryMessage : Message
    {
        public String DeviceId { get; set; }
        public string Msg { get; set; }
    }
    /// <summary>
    /// Informs if the user wants to send the averages or the detailed questions to the VPads
    /// </summary>
    public class SendingResponsesToVpadMessage : Message
    {
        /// <summary>
        /// The two flags are independent, so a sender may ask for both, one or neither.
        /// </summary>
        public bool cSendAverage;
        public bool cDetailedQuestions;
    }

    /// <summary>
    /// Informs if the user wants to send the averages or the detailed questions to the VPads
    /// </summary>
    public class SendingSessionResultsToVpadMessage : Message
    {
        public bool cSendAverage;
        public bool cDetailedQuestions;
    }



    public class SessionExportTestFlowMessage : Message
    {
        public String Author;
        public String Title;
        public String TestId;
        public String Description;
        public TimeSpan Time;
    }

    public class SessionLoadHomeWorkMessage : Message
    {
        /// <summary>
        /// The stream is handed over as is; its position and disposal are left to sender and
        /// receiver.
        /// </summary>
        public System.IO.MemoryStream HomeWorkSession;

        public Boolean loadSession;
    }

    public class SessionLoadMessage : Message
    { }
    public class SessionSaveMessage : Message
    { }

    /// <summary>
    /// Sends a message to set the correct content in the content viewer
    /// </summary>
    public class SetCorrectViewerContentMessage : Message
    {
        public FlowQuestionDefinition quest;
    }
    /// <summary>
    /// Sends the message to complete the Review info with the create/edit/delete homework
    /// </summary>
    public class SetHomeWorkDefinitionInfoMessage : Message
    {
        public string ValueArea;
        /// <summary>
        /// Correct starts as false, so only an explicit set marks the info as correct.
        /// </summary>
        public bool Correct = false;
    }
    /// <summary>
    /// Sends the question info to the question tag editor
    /// </summary>
    public class SetInfoInQuestionTagEditor : Message
    {
        public FlowQuestion question;
    }
    public class SetMinimizedPrepareQuestionMessage : Message
    {
        public FlowQuestion question;
    }
    public class StartTagQuestionMessage : Message
    {
    }

    /// <summary>
    /// Send a message when a participant has send a shape (constructed response)
    /// </summary>
    public class ShapeMessageReceivedMessage:Message
    {
        public string DeviceId { get; set; }

        public string Shape { get; set; }
    }
    public class ShowCorrectEditQuestionMessage : Message
    {
        public garviNo.Cornerstone.Domain.Entities.QuestionType Type;
        public String QuestionId;
    }
}
