/*
 * View model for the response-over-time statistics chart. SetLocalizationsInChart reads three
 * localized strings from the static resource manager on FlowViewModel and passes them to a chart
 * script function. Language changes route to ChangeStringsLocalization, whose body is empty here,
 * as are the touch-mode handler and Close.
 */
using System.Text;
using System.Windows;
using System.Windows.Threading;
using garviNo.Flow.Messages;
using garviNo.FlowUtils.messages;
using System.ServiceModel;
using garviNo.FlowUtils;
using FlowDomain;
using System.Timers;
using garviNo.Flow.Services;
using garviNo.Messaging;


namespace garviNo.Flow.ViewModels
{
    public class QuestionStatisticsResponseOverTimeViewModel : FlowViewModel
    {
        public QuestionStatisticsResponseOverTimeViewModel() : base() { }
        #region process messages
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            
        }
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            
        }
        #endregion

        public override void Close()
        {
            
        }
        public void SetLocalizationsInChart()
        {
            // The tooltip key is specific to this chart, while the y-axis key chart_title_y is
            // also used by the bar chart.
            string tooltip = FlowViewModel.rm.GetString("tooltip_stats_response");
            string Time = FlowViewModel.rm.GetString("chart_title_x_response");
            string responsesRecord = FlowViewModel.rm.GetString("chart_title_y");

            // The script call takes seven values after the function name; only the tooltip and the
            // two axis titles are filled, and the other four are passed as null.
            ExecuteScriptFunction("SetOvertimeLocalizations", tooltip, Time, responsesRecord, null, null, null, null);
        }

    }
}
