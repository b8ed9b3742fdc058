/*
 * Service reply carrying lesson screenshots on top of the ServiceResult members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Services.ServiceModel.Starfish;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class LessonScreenshotListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// The list starts empty, so the required member is never null in the reply, even with no
        /// screenshots.
        /// </summary>
        public LessonScreenshotListServiceResult()
        {
            this.LessonScreenshots = new List<LessonScreenshotDTO>();
        }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<LessonScreenshotDTO> LessonScreenshots { get; set; }
        #endregion
     }
}
