/*
 * Adds no members of its own, so only the base ServiceResult data is sent.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class SyncSessionStatisticsServiceResult : garviNo.Cornerstone.Services.ServiceModel.ServiceResult
    {
    }
}
