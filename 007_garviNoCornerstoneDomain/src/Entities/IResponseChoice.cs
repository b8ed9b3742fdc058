/*
 * One answer option of a question, with its text, a credit value, two ordering numbers, a
 * tolerance and a copy method.
 */
using garviNo.Cornerstone.DomainLibrary;
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IResponseChoice : IEntity, ICornerstoneEntity, INotifyPropertyChanged
    {
        IQuestion Question { get; set; }
        string Stem { get; set; }
        double CreditValue { get; set; }
        int Order { get; set; }
        int SequenceOrder { get; set; }
        /// <summary>
        /// Read-only, unlike Order and SequenceOrder, so callers can't assign it.
        /// </summary>
        string ResponseIdentifier { get; }
        decimal MarginOfError { get; set; }
        bool GradeFormat { get; set; }
        IResponseChoice CreateCopy();
    }
}
