/*
 * Carries an EventWindows value, an optional test definition and a flag marking the import as
 * coming from PPT. The flag defaults to false, and the definition stays null when it is not
 * passed.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils;
using FlowDomain;

namespace garviNo.TestBuilder.Messages
{
    public class EventWindowsImportMessage : Message 
    {
        public EventWindows EventW;
        public FlowTestDefinition TestDefinition;
        public bool ImportFromPPT;

        public EventWindowsImportMessage(EventWindows eventW, FlowTestDefinition testDefinition = null, bool importFromPPT = false)
        {
            this.EventW = eventW;
            this.TestDefinition = testDefinition;
            this.ImportFromPPT = importFromPPT;
        }
    }
}
