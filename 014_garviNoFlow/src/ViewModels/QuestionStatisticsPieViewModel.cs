/*
 * Drives the pie chart's script. SetLocalizationsInChart sends the localized tooltip and two axis
 * titles to SetPieLocalizations, with null for its remaining four arguments. The language,
 * touch-mode and close overrides are empty, so after a language change the chart keeps its old
 * texts until SetLocalizationsInChart is called again.
 */
using garviNo.FlowUtils.messages;
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class QuestionStatisticsPieViewModel : FlowViewModel
    {
        public QuestionStatisticsPieViewModel()
        {
        }

        public void SetLocalizationsInChart()
        {
            ExecuteScriptFunction("SetPieLocalizations",
                                  rm.GetString("tooltip_stats_pie"),
                                  rm.GetString("chart_title_x"),
                                  rm.GetString("chart_title_y"),
                                  null,
                                  null,
                                  null,
                                  null);
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
        }
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
        }

        public override void HandleChangeToTouchMode(garviNo.Flow.Messages.TouchModeMessage msg)
        {
        }

        public override void Close()
        {
        }
    }
}
