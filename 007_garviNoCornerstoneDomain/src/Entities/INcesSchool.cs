/*
 * Describes a school record with its own SchoolId, plus a DistrictId string that has the same name
 * as the field on INcesDistrict, and phone and mailing fields.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface INcesSchool : DomainLibrary.IEntity, INotifyPropertyChanged
    {

        string SchoolId { get; set; }
        string DistrictId { get; set; }
        string Name { get; set; }
        string Telephone { get; set; }
        string MailingAddressOne { get; set; }
        string MailingCity { get; set; }
        string MailingState { get; set; }
        string MailingZip { get; set; }

    }
}
