using garviNo.Cornerstone.Messaging;

namespace garviNo.TestBuilder.Messages
{
    /// <summary>
    /// Message sent from one view model to request save changes in content editor.
    /// </summary>
    public class ContentEditorSaveMessage : Message
    {
    }
}
