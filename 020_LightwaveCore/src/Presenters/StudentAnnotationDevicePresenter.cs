/*
 * Per-student-device presenter holding device details for multi-user handling: its id, subtype,
 * multi-user priority and the local time it was created; IsPresenter and Region are not stored
 * here but read from and written to the view.
 */
using System;
using garviNo.Device;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    public class StudentAnnotationDevicePresenter : PresenterBase
    {
        public StudentAnnotationDevicePresenter(IStudentAnnotationDeviceView view, IDeviceTransceiver deviceMessenger)
            : base(deviceMessenger)
        {
            View = view;
            ConnectionTime = DateTime.Now;
        }

        public IStudentAnnotationDeviceView View { get; set; }

        /// <summary>
        /// No backing field, so any access with a null View throws NullReferenceException.
        /// </summary>
        public bool IsPresenter
        {
            get { return View.IsPresenter; }
            set { View.IsPresenter = value; }
        }

        public int MultiUserPriority { get; set; }

        public DateTime ConnectionTime { get; set; }

        public MultiUserRegion Region
        {
            get { return View.Region; }
            set { View.Region = value; }
        }

        public DeviceSubType DeviceSubType { get; set; }

        public uint DeviceId { get; set; }

        public virtual void HandleSessionEnded()
        {
        }
    }
}
