/*
 * Backs a pop-up for constructed responses. A Show flag calls the script function
 * closeViewer_constructed whenever it is assigned false, a close handler hides the pop-up, and a
 * drag entry turns an "x,y,width,height" string into a Rectangle for the platform host's
 * BeginDrag. The language, touch-mode and close hooks carry no behaviour.
 */
using System;
using Spinnaker.Core;
using garviNo.Flow.Messages;
using System.Drawing;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils;
using garviNo.Cornerstone.Configuration;
using System.Drawing.Imaging;

namespace garviNo.Flow.ViewModels
{
    public class PopUpConstructedViewModel : FlowViewModel
    {
        private bool _show;

        public PopUpConstructedViewModel()
        {
            // Goes through the setter, and the script call checks only the resulting value, so
            // construction already invokes closeViewer_constructed once.
            Show = false;
        }

        public bool Show
        {
            get { return _show; }
            set { SetProperty(ref _show, value);
            if (_show == false) ExecuteScriptFunction("closeViewer_constructed");
            }
        }

        #region ClickCommand
        public void ClickCloseButton()
        {
            // Writes the field and raises the change by name, so bindings see Show go false but
            // the close script function is not called.
            _show = false;
            RaisePropertyChanged("Show");
        }
        #endregion

        public void StartConstructedDragOperation(String boundaries)
        {
            if(boundaries == null) return;

            // Example: "10,20,300,200" yields four parts, while "10,20,300" yields three, so it is
            // logged and no drag starts.
            String[] bound = boundaries.Split(',');
            if(bound.Length != 4)
            {
                log.Debug("StartGraphDragOperation: "+boundaries + $"-> wrong values");
                return;
            }

            int x=0, y=0, width=0, height=0;
            // Any non-integer part, such as "10.5" or an empty one, makes int.Parse throw and ends
            // the call without a drag.
            try
            {
                x = int.Parse(bound[0]);
                y = int.Parse(bound[1]);
                width = int.Parse(bound[2]);
                height = int.Parse(bound[3]);
            }
            catch (Exception)
            {
                log.Debug("StartGraphDragOperation: " + boundaries + $"-> wrong values");
                return;
            }

            log.Debug("StartGraphDragOperation: "+boundaries + $"-> {x}, {y}, {width}, {height}");
            Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().BeginDrag(new Rectangle(x, y, width, height));
        }


        #region FVM_VIRTUAL
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization(false);
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }

        public override void Close()
        {
        }
        #endregion

    }
}
