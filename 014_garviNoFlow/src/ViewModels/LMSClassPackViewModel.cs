/*
 * Plain view model holding an Id and a Name; both are auto-properties, so assigning them raises no
 * change notification.
 */
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class LMSClassPackViewModel : ViewModel
    {
        #region Properties

        public string Id { get; set; }

        public string Name { get; set; }

        #endregion


        #region Constructor

        public LMSClassPackViewModel()
        {
        }

        #endregion

    }
}
