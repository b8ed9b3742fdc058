/*
 * One accepted answer of a session question, with a display form and a correctness flag, linked
 * back through SessionQuestion.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface ITeachingSessionQuestionAnswer : garviNo.Cornerstone.DomainLibrary.IEntity, INotifyPropertyChanged
    {
        string Answer { get; set; }
        string DisplayValue { get; set; }
        bool IsCorrect { get; set; }
        ITeachingSessionQuestion SessionQuestion { get; set; }
    }
}
