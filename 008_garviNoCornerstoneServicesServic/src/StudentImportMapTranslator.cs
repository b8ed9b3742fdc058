/*
 * Maps student import layouts both ways between the IStudentImportMap entity and
 * StudentImportMapDTO. Each override calls the EntityTranslator base first. It then copies the
 * mapping name, the six field positions and the header-line count, the same eight properties in
 * each direction.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Services.ServiceModel.Starfish;

namespace garviNo.Cornerstone.Services.ServiceModel
{
	public class StudentImportMapTranslator : EntityTranslator<IStudentImportMap, IStudentImportMapRepository, StudentImportMapDTO>, IStudentImportMapTranslator
	{
		public StudentImportMapTranslator() : base()
        {
		}

		/// <summary>
		/// Plain assignments pass positions through unchecked, so the DTO receives whatever the
		/// stored entity holds.
		/// </summary>
		protected override void AssignValuesFromEntity(IStudentImportMap entity, StudentImportMapDTO dto)
		{
			base.AssignValuesFromEntity(entity, dto);
			dto.MappingName = entity.MappingName;
			dto.FirstNamePosition = entity.FirstNamePosition;
			dto.MiddleNamePosition = entity.MiddleNamePosition;
			dto.GradePosition = entity.GradePosition;
			dto.LastNamePosition = entity.LastNamePosition;
			dto.SecondLastNamePosition = entity.SecondLastNamePosition;
			dto.StudentIdPosition = entity.StudentIdPosition;
			dto.NumHeaderLines = entity.NumHeaderLines;
		}

		/// <summary>
		/// Overwrites all eight entity properties from the DTO, so a DTO with a null MappingName or
		/// zero positions replaces the stored values with those.
		/// </summary>
		protected override void AssignValuesToEntity(StudentImportMapDTO dto, IStudentImportMap entity)
		{
			base.AssignValuesToEntity(dto, entity);
			entity.MappingName = dto.MappingName;
			entity.FirstNamePosition = dto.FirstNamePosition;
			entity.MiddleNamePosition = dto.MiddleNamePosition;
			entity.GradePosition = dto.GradePosition;
			entity.LastNamePosition = dto.LastNamePosition;
			entity.SecondLastNamePosition = dto.SecondLastNamePosition;
			entity.StudentIdPosition = dto.StudentIdPosition;
			entity.NumHeaderLines = dto.NumHeaderLines;
		}
	}
}
