/*
 * One student's response to one session question: the raw Response string, plus methods that test,
 * add or remove ResponseFixedChoice values.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface ITeachingSessionResponse : DomainLibrary.IEntity, INotifyPropertyChanged
    {
        ITeachingSessionQuestion TeachingSessionQuestion { get; set; }
        ITeachingSessionStudent TeachingSessionStudent { get; set; }
        /// <summary>
        /// IsCorrect and DisplayValue have no setter, unlike Response.
        /// </summary>
        bool IsCorrect { get;}
        string Response { get; set; }
        string DisplayValue { get;}
        bool IncludedInResponse(ResponseFixedChoice fixedChoice);
        void IncludeInResponse(ResponseFixedChoice fixedChoice);
        void ExcludeFromResponse(ResponseFixedChoice fixedChoice);
        void RefreshIsCorrect();
    }
}
