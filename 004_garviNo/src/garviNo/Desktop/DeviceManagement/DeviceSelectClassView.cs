namespace garviNo.Desktop.DeviceManagement
{
    using garviNo.Cornerstone.Services.ServiceModel;
    using garviNo.Device;
    using garviNo.Device.DeviceMessages;
    using Lightwave.Core.Views;

    /// <summary>
    /// The select-class page of the connected teacher device: a page of courses is sent to the
    /// device, five a page (its slots Select0 to Select4).
    /// </summary>
    public class DeviceSelectClassView : ISelectClassView
    {
        private readonly IDeviceTransceiver device;

        public DeviceSelectClassView(IDeviceTransceiver device)
        {
            this.device = device;
        }

        public int SelectClassItemsPerPage()
        {
            return 5;
        }

        public void ShowSelectClassesPage(CourseListServiceResult course, int currentPage, int totalPages)
        {
            device.SendMessage(new ClassesDeviceMessage { Courses = course });
        }
    }
}
