using FlowDomain;
using garviNo.FlowUtils;
using System;
using garviNo.Cornerstone.Messaging;


namespace garviNo.Flow.Messages
{
    public class DesMinimiceMainMessage : Message
    {
        /// <summary>
        /// Screen coordinates for restoring the window; both are zero unless set.
        /// </summary>
        public int x;
        public int y;
        /// <summary>
        /// Both flags start false, so a bare message restores without the prepare-question or
        /// minimized state.
        /// </summary>
        public bool prepareQuesiton = false;
        public bool minimiceStatus = false;
    }
    public class EventWindowsLMSConnectionGroupMessage : Message
    {
        public EventWindows Event;
        public String NameOfClassSelected;
    }
    public class LoadFromCSVDialogCloseMessage : Message
    {
        /// <summary>
        /// Holds the lines read from the file; null means the dialog gave no lines.
        /// </summary>
        public string[] lines { get; set; }
    }
    /// <summary>
    /// Message used to send a message when it open the messageBox to Load from CSV
    /// </summary>
    public class LoadFromCSVDialogOpenMessage : Message
    {
    }
    /// <summary>
    /// Minimices the applcaitionAll states for the application are contemplated and available depending in what all is doing
    /// </summary>
    public class MinimiceMainMessage : Message
    {
        /// <summary>
        /// The state is passed as free text, so sender and receiver must agree on its values.
        /// </summary>
        public String aplicationStatus;

    }
    public class EventWindowsResponseGridMessage : Message
    {
        public EventWindows Event;
        public bool Maximize;
        public bool Pin;
    }
}
