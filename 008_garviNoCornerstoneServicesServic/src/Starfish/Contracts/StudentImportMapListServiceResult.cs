/*
 * Service result that carries a list of student import mappings alongside whatever ServiceResult
 * carries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish.Contracts
{
    [DataContract(Namespace = CornerstoneServices.ServiceModelNamespace)]
    public class StudentImportMapListServiceResult : ServiceResult
    {
        public StudentImportMapListServiceResult() : base()
		{
			// Empty list for results built in code. A deserialized result skips the constructor,
			// so it needs the required element.
			StudentImportMaps = new List<StudentImportMapDTO>();
		}

		[DataMember(IsRequired = true)]
		public List<StudentImportMapDTO> StudentImportMaps { get; set; }
    }
}
