/*
 * Sends localized tooltip and axis-title strings to a histogram chart through a script function.
 * Language, touch-mode and close notifications are accepted here but do nothing.
 */
using garviNo.Cornerstone.Messaging;

using garviNo.FlowUtils.messages;
using garviNo.Flow.Messages;


using FlowDomain;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Flow.Services;

namespace garviNo.Flow.ViewModels
{
    public class QuestionStatisticsHistogramViewModel : FlowViewModel
    {
        public QuestionStatisticsHistogramViewModel()
        { }

        #region SessionResources
        /// <summary>
        /// Passes the tooltip text and the x and y axis titles, in that order, then four nulls to
        /// the chart script; language changes are ignored here, so calling this again is how the
        /// strings are refreshed.
        /// </summary>
        public void SetLocalizationsInChart()
        {
            ExecuteScriptFunction("SetHistogramLocalizations",
                rm.GetString("tooltip_stats_histogram"),
                rm.GetString("chart_title_x"),
                rm.GetString("chart_title_y"),
                null, null, null, null
             );
        }
        #endregion

        #region ChangeLanguage
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        { }

        public override void ChangeStringsLocalization(bool silentChange = false)
        { }
        #endregion

        #region ModeTouch
        public override void HandleChangeToTouchMode(TouchModeMessage msg) { }
        #endregion

        #region CloseMethod
        public override void Close()
        { }
        #endregion

    }
}
