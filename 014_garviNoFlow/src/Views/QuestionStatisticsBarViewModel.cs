/*
 * View model for the bar statistics chart, declared in the Views namespace.
 * SetLocalizationsInChart reads a tooltip and two axis titles from the static resource manager on
 * FlowViewModel and passes them to the chart's SetBarsLocalizations script function. The
 * language-change handler and ChangeStringsLocalization have empty bodies, so the chart labels are
 * set only when SetLocalizationsInChart is called.
 */
using System.Text;
using System.Windows;
using System.Windows.Threading;
using garviNo.Flow.ViewModels;
using garviNo.Flow;
using System.ServiceModel;
using garviNo.FlowUtils;
using FlowDomain;
using System.Timers;
using garviNo.Flow.Services;
using garviNo.Messaging;
using garviNo.Flow.Messages;
using garviNo.FlowUtils.messages;

namespace garviNo.Flow.Views
{
    public class QuestionStatisticsBarViewModel : FlowViewModel
    {
        public QuestionStatisticsBarViewModel() : base() { }
        #region process messages
        public override void HandleChangeLanguageMessage(garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {

        }
        public override void ChangeStringsLocalization(bool silentChange = false)
        {

        }
        public void SetLocalizationsInChart()
        {
            string tooltip = FlowViewModel.rm.GetString("tooltip_stats_bars");
            // The x-axis key is chart_title_x, while the response-over-time chart uses
            // chart_title_x_response; the y-axis key is shared.
            string scoreName = FlowViewModel.rm.GetString("chart_title_x");
            string quantity = FlowViewModel.rm.GetString("chart_title_y");

            // Only the first three value slots are used; the remaining four are passed as null.
            ExecuteScriptFunction("SetBarsLocalizations", tooltip, scoreName, quantity, null, null, null, null);
        }
        public override void HandleChangeToTouchMode(Messages.TouchModeMessage msg)
        {
            ChangeStringsLocalization(); //Change the texts localizations just when the change is toTOuch 
        }
        #endregion
        public override void Close()
        {            
        }
    }
}
