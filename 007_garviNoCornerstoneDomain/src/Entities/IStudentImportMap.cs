/*
 * Names a column layout for student import: integer positions for the id, name parts and grade, a
 * header line count, and methods to test required fields and reset.
 */
using System.ComponentModel;
using garviNo.Cornerstone.DomainLibrary;


namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IStudentImportMap : IEntity, INotifyPropertyChanged
    {
        string MappingName { get; set; }
        int StudentIdPosition { get; set; }
        int FirstNamePosition { get; set; }
        int MiddleNamePosition { get; set; }
        int LastNamePosition { get; set; }
        int SecondLastNamePosition { get; set; }
        int GradePosition { get; set; }
        int NumHeaderLines { get; set; }


        bool HasRequiredFields();
        void Reset();
    }
}
