/*
 * View model with only an empty constructor; it holds no state.
 */
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class QuestionStatisticsWordCloudViewModel : ViewModel
    {
        public QuestionStatisticsWordCloudViewModel()
        {
        }
        
    }
}
