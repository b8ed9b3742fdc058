namespace garviNo.Desktop.DeviceManagement
{
    using garviNo.Device;
    using garviNo.Device.DeviceMessages;
    using Lightwave.Core.Views;

    /// <summary>
    /// The teacher device's question zone: its states, correct answers and prompts are sent to the device as device
    /// messages. What has no device message (the browse button, the receiver, a reset) sends nothing.
    /// </summary>
    public class DeviceQuestionZoneView : IQuestionZoneView
    {
        private readonly IDeviceTransceiver device;

        public DeviceQuestionZoneView(IDeviceTransceiver device)
        {
            this.device = device;
        }

        public int ShortAnswerMaxCharacters
        {
            get { return 70; }
        }

        public void SetQuestionZoneState(QuestionZoneViewState state)
        {
            device.SendMessage(QuestionZoneViewState.CreateDeviceMessage(state));
        }

        public void SetNumericCorrectAnswer(string answer, string moe, bool gradeFormat)
        {
            device.SendMessage(new NumericCorrectAnswerMessage { NumericCorrectAnswerValue = answer, MarginOfErrorValue = moe, GradeFormat = gradeFormat });
        }

        public void SetShortAnswerCorrectAnswer(string answer)
        {
            device.SendMessage(new ShortAnswerCorrectAnswerMessage { ShortAnswerCorrectAnswerValue = answer });
        }

        public void ShowMixedResponsesPadsDetectedMessage()
        {
            device.SendMessage(new MixedResponsePadsDetectedDeviceMessage());
        }

        public void ShowUpdateResponsePadsPrompt()
        {
            device.SendMessage(new UpdateResponsePadsPromptDeviceMessage());
        }

        public void SetBrowseButtonEnabled(bool enabled)
        {
        }

        public void SetSrsReceiverFound(bool found)
        {
        }

        public void Reset()
        {
        }
    }
}
