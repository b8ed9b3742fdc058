/*
 * Holds one entry of the notification-history filter menu: a source string, a numeric type code
 * kept as text, a selected flag and a localized tooltip. The constructor stores the code and then
 * derives the tooltip from it, and each property raises a change notification through SetProperty
 * so the bound view updates.
 */
using System.Text;
using System.Resources;
using garviNo.Flow.Services;
using garviNo.FlowUtils.messages;

namespace garviNo.Flow.ViewModels
{
    public class NotificationHistoryViewModel : FlowViewModel
    {
        public NotificationHistoryViewModel(string src,int value)
        {            
            Src = src;
            // The code is kept as a string, so the tooltip switch compares it against "0" to "3"
            // rather than against numbers.
            Value = value.ToString();
            // This has to run after Value is assigned, because the tooltip is chosen from Value.
            SetTootlip();            
        }
       
        private string _tooltipTextString;
        public string TooltipTextString
        {
            get { return _tooltipTextString; }
            set { SetProperty(ref _tooltipTextString, value, "TooltipTextString"); }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value, "Selected"); }
        }

        private string _src;
        public string Src
        {
            get { return _src; }
            set { SetProperty(ref _src, value, "Src"); }
        }

        private string _value;
        public string Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value, "Value"); }
        }

        public void SetTootlip()
        {
            // A code outside 0 to 3 matches no case and leaves the tooltip as it was, which is
            // null straight after construction.
            switch (this.Value)
            {
                case "0":
                    TooltipTextString = rm.GetString("nh_notification_importants");
                    break;
                case "1":
                    TooltipTextString = rm.GetString("nh_notification_vpad");
                    break;
                case "3":
                    TooltipTextString = rm.GetString("nh_notification_others");
                    break;
                case "2":
                    TooltipTextString = rm.GetString("nh_notification_rise_hand");
                    break;
            }            
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
        }

        public override void HandleChangeToTouchMode(Messages.TouchModeMessage msg)
        {
        }

        public override void Close()
        {
        }
    }
}
