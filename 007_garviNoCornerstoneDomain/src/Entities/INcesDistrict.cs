/*
 * Describes a district record: a string identifier, a name, a telephone number, and mailing
 * details split into street line, city, state and zip.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface INcesDistrict : DomainLibrary.IEntity, INotifyPropertyChanged
    {
        string DistrictId { get; set; }

        string Name { get; set; }

        string Telephone { get; set; }

        string MailingAddressOne { get; set; }

        string MailingCity { get; set; }

        string MailingState { get; set; }

        string MailingZip { get; set; }

    }
}
