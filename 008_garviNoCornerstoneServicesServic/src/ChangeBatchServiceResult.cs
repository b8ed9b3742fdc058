/*
 * Adds no members of its own, so it carries only the base ServiceResult data.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class ChangeBatchServiceResult : garviNo.Cornerstone.Services.ServiceModel.ServiceResult
    {
    }
}
