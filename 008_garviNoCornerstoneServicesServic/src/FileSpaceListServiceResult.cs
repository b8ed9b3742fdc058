/*
 * Service reply reporting space used as two 64-bit counts, one for the user and one for the whole
 * system. Both are required and default to zero.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class FileSpaceListServiceResult : ServiceResult
    {
        #region Public Constructors
        public FileSpaceListServiceResult()
	    {
	    }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public long UserSpaceUsed { get; set; }

        [DataMember(IsRequired = true)]
        public long SystemwideSpaceUsed { get; set; }
        #endregion
     }
}
