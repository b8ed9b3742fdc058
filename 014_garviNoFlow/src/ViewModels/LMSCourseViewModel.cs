/*
 * Plain view model that carries an LMS course's Id and Name strings and has no behaviour of its
 * own.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow.Messages;
using garviNo.FlowUtils;
using Spin = Spinnaker.Core;
using garviNo.Flow.Services;

namespace garviNo.Flow.ViewModels
{
    public class LMSCourseViewModel: Spinnaker.Core.ViewModel
    {
        public LMSCourseViewModel()
        {

        }

        public string Id { get; set; }
        public string Name { get; set; }
    }

}
