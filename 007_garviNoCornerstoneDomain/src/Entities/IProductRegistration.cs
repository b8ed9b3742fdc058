/*
 * Collects a product registration: the registrant's name and contact fields, institution and
 * location, district and school ids, consent flags, a submitted flag, and a block of descriptive
 * system-information strings.
 */
using System;
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IProductRegistration : DomainLibrary.IEntity, INotifyPropertyChanged
    {
        string Title { get; set; }
        string FirstName { get; set; }
        string MiddleName { get; set; }
        string LastName { get; set; }
        string SecondLastName { get; set; }
        string Email { get; set; }
        string DvdSerialNumber { get; set; }
        string Phone { get; set; }
        string Country { get; set; }
        string Institution { get; set; }
        string Address1 { get; set; }
        string Address2 { get; set; }
        string City { get; set; }
        string State { get; set; }
        string PostalCode { get; set; }
        /// <summary>
        /// Kept as strings, like the DistrictId and SchoolId fields on INcesDistrict and
        /// INcesSchool.
        /// </summary>
        string NCESDistrictId { get; set; }
        string NCESSchoolId { get; set; }
        string NCESStateId { get; set; }
        bool AllowStatisticsCollection { get; set; }
        bool AllowSoftwareUpdatesConnection { get; set; }
        /// <summary>
        /// IsSubmitted has a setter, so the submitted state is stored on the entity rather than
        /// exposed as read-only.
        /// </summary>
        bool IsSubmitted { get; set; }

        #region System Information

        /// <summary>
        /// Each field in this region is a string, memory sizes included, so units and formats
        /// depend on whoever fills them in.
        /// </summary>
        string UniqueSystemId { get; set; }
        string OperatingSystem { get; set; }
        string SystemExperienceRating { get; set; }
        string CPU { get; set; }
        string SystemMemory { get; set; }
        string InstallDirectory { get; set; }
        string InstallDrive { get; set; }
        string NetworkAdapter1 { get; set; }
        string VideoMemory { get; set; }
        string VideoDisplay1 { get; set; }
        string VideoDisplay2 { get; set; }
        string CompositingManager { get; set; }
        string LibraryVersions { get; set; }
        #endregion
    }
}
