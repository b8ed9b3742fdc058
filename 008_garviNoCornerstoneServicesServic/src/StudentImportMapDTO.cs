/*
 * Serializable saved layout for reading student import data: a mapping name, the position of each
 * student field, and a count of header lines.
 */
using System.Runtime.Serialization;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Services.ServiceModel
{
	[DataContract(Namespace = CornerstoneServices.StarfishServiceModelNamespace)]
    public class StudentImportMapDTO : CornerstoneDTO, IDTO
    {
        /// <summary>
        /// No defaults are set, so a map built in code starts with a null name and all numbers at
        /// zero.
        /// </summary>
        public StudentImportMapDTO()
            : base()
        {
        }

		[DataMember(IsRequired = true)]
		public string MappingName { get; set; }

		/// <summary>
		/// Positions are plain ints. Nothing here checks their range, checks that they differ, or
		/// fixes whether counting starts at zero or one.
		/// </summary>
		[DataMember(IsRequired = true)]
		public int StudentIdPosition { get; set; }

		[DataMember(IsRequired = true)]
		public int FirstNamePosition { get; set; }

		[DataMember(IsRequired = true)]
		public int MiddleNamePosition { get; set; }

		[DataMember(IsRequired = true)]
		public int LastNamePosition { get; set; }

		[DataMember(IsRequired = true)]
		public int SecondLastNamePosition { get; set; }

		[DataMember(IsRequired = true)]
		public int GradePosition { get; set; }

		[DataMember(IsRequired = true)]
		public int NumHeaderLines { get; set; }
    }
}
