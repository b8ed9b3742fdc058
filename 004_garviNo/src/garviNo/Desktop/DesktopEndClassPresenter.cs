/*
 * Ends a teaching session when a button click from the end-class device page arrives on the
 * message router. Activate subscribes HandleMessage and Deactivate unsubscribes it; Dispose calls
 * Deactivate. If handsets are still updating, a Yes/No dialog is routed first and only Yes goes on
 * to EndClass; otherwise EndClass runs at once. The shouldNavigateToTeachClassScreen flag, set
 * just before EndClass, decides whether the view moves to the teach-class screen before the
 * session is ended.
 */
using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using garviNo.Device;
using Lightwave.Core;
using garviNo.Device.DeviceMessages;
using static garviNo.Device.ControlMap;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Configuration;
using garviNo.Desktop.SRS;
using SteamPunkMessaging;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Utility;

namespace garviNo.Desktop
{
    /// <summary>
    /// The class that handles the logic for ending the class. 
    /// </summary>
    public class DesktopEndClassPresenter : EndClassPresenterBase
    {
        /// <summary>
        /// Resolved once, when the type is first used, so an ILogManager must already be registered
        /// in the container by then.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DesktopEndClassPresenter));
        
        /// <summary>
        /// Set just before EndClass is called, either from the click's ExtraData1 or by the
        /// dialog's Yes handler; EndClass reads it and clears it.
        /// </summary>
        private bool shouldNavigateToTeachClassScreen = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public DesktopEndClassPresenter(IEndClassView view, IDeviceTransceiver deviceMessenger) : base(view, deviceMessenger) { }

        /// <summary>
        /// Method to end the class
        /// </summary>
        public override void EndClass()
        {
            // Navigation happens before the session is ended. The flag is reset here so a later
            // EndClass does not navigate again unless it is set anew.
            if (shouldNavigateToTeachClassScreen)
            {
                NavigateToTeachClassScreen();
                shouldNavigateToTeachClassScreen = false;
            }

            log.Debug("EndClass called...");
            // Runs whether or not navigation happened.
            ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().EndTeachingSession();
        }

        /// <summary>
        /// Used instead of ending at once while the session controller reports handset updates.
        /// </summary>
        private void SendConfirmEndClassWithHandsetUpdatingMessage()
        {
            log.Debug("Sending a message to confirm end class while the handset firmware update is ongoing");

            var confirmMessage = new GeneralPurposeErrorMessage
            {
                Title = DomainStrings.DesktopWarning,
                ErrorMessage = DomainStrings.DesktopConfirmEndClassWithHandsetUpdating,
                FirstButtonText = DomainStrings.DesktopYes,
                FirstButtonHandler = () => {
                    // Yes always navigates to the teach-class screen, whatever the original
                    // click's ExtraData1 was, because the flag is forced to true before EndClass
                    // reads it.
                    shouldNavigateToTeachClassScreen = true;
                    EndClass(); 
                    return true;
                },
                SecondButtonText = DomainStrings.DesktopNo,
                SecondButtonHandler = () => { 
                    log.Debug("User selected NO, not ending the class now."); 
                    return true; 
                }
            };

            // The dialog is shown by whatever handles GeneralPurposeErrorMessage on the router;
            // the class ends later, only when the Yes handler runs.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(confirmMessage);
        }

        /// <summary>
        /// implementation of base class dispose
        /// </summary>
        public override void Dispose()
        {
            // Unsubscribing first keeps the router from calling HandleMessage on a disposed
            // presenter.
            this.Deactivate();
            base.Dispose();
        }

        /// <summary>
        /// Method to show the session control panel
        /// </summary>
        public override void ShowSessionControlPanel()
        {
            ApplicationContainer.Instance.ResolveConcrete<ISessionControlManager>().ShowSessionControl();
        }

        /// <summary>
        /// Method for message handling.
        /// </summary>
        /// <param name="buttonMsg">ButtonMessage argument</param>
        public void HandleMessage(ButtonClickDeviceMessage buttonMsg)
        {
            // Filters the shared ButtonClickDeviceMessage stream: only ButtonId 12 on
            // END_CLASS_VIEW acts; every other click is ignored.
            if (buttonMsg.PageId == PageId.END_CLASS_VIEW && buttonMsg.ButtonId == 12)
            {
                // The result is cast to the concrete SrsSessionController to read
                // IsUpdatingHandsets; any other registered implementation makes this cast throw
                // InvalidCastException.
                var srsSessionController = (SrsSessionController)ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();

                if (srsSessionController.IsUpdatingHandsets)
                {
                    SendConfirmEndClassWithHandsetUpdatingMessage();
                }
                else
                {
                    // ExtraData1 of 1 sets the flag to true; 0 or any other value leaves it false,
                    // so EndClass ends the session without navigating.
                    shouldNavigateToTeachClassScreen = (buttonMsg.ExtraData1 == 1);
                    
                    EndClass();
                }
            }
        }

        /// <summary>
        /// Navigate to the home screen
        /// </summary>
        private void NavigateToHomeScreen()
        {
            // View may be null, so navigation is skipped rather than throwing.
            if (View != null)
                View.NavigateToHomeScreen();
        }

        /// <summary>
        /// Navigate to the teach class screen
        /// </summary>
        private void NavigateToTeachClassScreen()
        {
            if (View != null)
                View.NavigateToTeachClassScreen();
        }

        /// <summary>
        /// Base class activate
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            // Each Activate adds HandleMessage as a handler, so Activate and Deactivate are
            // expected to be called in pairs.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<ButtonClickDeviceMessage>(HandleMessage);
        }

        /// <summary>
        /// Base class deactivate
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            // Removes the same method-group handler that Activate added.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<ButtonClickDeviceMessage>(HandleMessage);
        }
    }
}
