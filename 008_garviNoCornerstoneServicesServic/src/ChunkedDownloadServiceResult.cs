using System;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    /// <summary>
    /// Starts a chunked download by giving the content id and chunk count.
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class ChunkedDownloadServiceResult : ServiceResult 
    {
        /// <summary>
        /// This is the id for the content being downloaded, this should be passed along with the
        /// chunk number to get a single chunk during the chunked download
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid Id { get; set; }

        /// <summary>
        /// Total chunks the client should request for this content id.
        /// </summary>
        [DataMember(IsRequired = true)]
        public int NumChunks { get; set; }
    }
}
