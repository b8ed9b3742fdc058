using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework
{
	/// <summary>
	/// Message to inform the UI that a student is not in the current test.
	/// </summary>
	public class PluginStudentsNotInTestMessage : Message
	{
		//
		// Constructors
		//
		public PluginStudentsNotInTestMessage() : base() {
		}

		//
		// Properties
		//

		/* Text */
		public string Text {
			// Text is the message body shown to the user.
			get; set;
		}

        /* Name */
        public string Name
        {
            // Name identifies the student.
            get; set;
        }
    }
}
