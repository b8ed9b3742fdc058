namespace garviNo.Desktop.DeviceManagement
{
    using garviNo.Cornerstone.Configuration;
    using garviNo.Device;
    using garviNo.Device.DeviceMessages;
    using Lightwave.Core.Presenters;
    using Lightwave.Core.Views;

    /// <summary>
    /// The connected teacher device as a presenter: it keeps whether it is the presenter and is sent
    /// the language of its PresenterDevicePresenter.
    /// </summary>
    public class DevicePresenterView : IPresenterView
    {
        private readonly IDeviceTransceiver device;

        public DevicePresenterView(IDeviceTransceiver device)
        {
            this.device = device;
        }

        public bool IsPresenter { get; set; }

        public void ShowPresenterDisconnectionMessage()
        {
        }

        public void OfferPresenter()
        {
        }

        public void HandlePresenterChanged()
        {
        }

        public void HandleLanguageChanged()
        {
            PresenterDevicePresenter presenter = ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>().GetPresenterDevicePresenter(device);
            device.SendMessage(new LanguageDeviceMessage { LanguagueCode = presenter.LanguageCode });
        }
    }
}
