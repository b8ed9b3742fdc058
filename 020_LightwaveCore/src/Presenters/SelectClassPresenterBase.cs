/*
 * Base presenter for choosing a class. It holds the ISelectClassView given at construction and
 * leaves initialising and paging to subclasses.
 */
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    public abstract class SelectClassPresenterBase : PresenterBase
    {
        #region --- Constructor ---

        protected SelectClassPresenterBase(ISelectClassView view, IDeviceTransceiver deviceMessenger) : base(deviceMessenger)
        {
            View = view;
        }
        #endregion

        #region --- Properties ---

        public ISelectClassView View { get; set; }

        #endregion

        #region --- Methods ---

        /// <summary>
        /// Does nothing here. Subclasses override it to act on the chosen course.
        /// </summary>
        public virtual void SelectClass(CourseDTO course)
        {
            
        }

        public abstract void Init();

        public abstract void PageUp();

        public abstract void PageDown();

        public override void Dispose()
        {
            // The view reference is dropped before the base class disposes.
            View = null;
            base.Dispose();
        }

        #endregion
    }
}
