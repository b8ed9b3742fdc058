/*
 * Wraps one imported student row as a mutable list of strings.
 */
using garviNo.Cornerstone.DomainLibrary;
using System.ComponentModel;
using System.Collections.Generic;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IStudentImportRowData : IEntity, INotifyPropertyChanged
    {
        List<string> StudentImportRow { get; set; }
    }
}
