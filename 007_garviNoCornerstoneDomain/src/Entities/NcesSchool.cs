/*
 * School record with the same string fields as NcesDistrict plus a SchoolId. DistrictId has the
 * same name and string type as NcesDistrict.DistrictId. Nothing validates or defaults these
 * fields, so all of them are null on a new instance.
 */
using System.Diagnostics.CodeAnalysis;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities {
    public class NcesSchool : Entity, INcesSchool {
        private string schoolId;
        /// <summary>
        /// The attribute applies to the districtId field below it, not to SchoolId.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:AvoidTypeNamesInParameters", MessageId = "district", Justification = "PosgreSQL reserved word.")]
        private string districtId;
        private string name;
        private string telephone;
        private string mailingAddressOne;
        private string mailingCity;
        private string mailingState;
        private string mailingZip;
        
        #region Properties

        /// <summary>
        /// Compared as plain strings, so "0100" and "100" are different district identifiers.
        /// </summary>
        public virtual string DistrictId {
            get { return districtId; }
            set { SetProperty("DistrictId", ref districtId, value); }
        }

        /// <summary>
        /// The school identifier is text as well, so leading zeros and any letters in it are kept
        /// as given.
        /// </summary>
        public virtual string SchoolId {
            get { return schoolId; }
            set { SetProperty("SchoolId", ref schoolId, value); }
        }

        public virtual string Name {
            get { return name; }
            set { SetProperty("Name", ref name, value); }
        }

        public virtual string Telephone {
            get { return telephone; }
            set { SetProperty("Telephone", ref telephone, value); }
        }

        /// <summary>
        /// Only a single mailing address line is stored.
        /// </summary>
        public virtual string MailingAddressOne {
            get { return mailingAddressOne; }
            set { SetProperty("MailingAddressOne", ref mailingAddressOne, value); }
        }

        public virtual string MailingCity {
            get { return mailingCity; }
            set { SetProperty("MailingCity", ref mailingCity, value); }
        }

        public virtual string MailingState {
            get { return mailingState; }
            set { SetProperty("MailingState", ref mailingState, value); }
        }

        /// <summary>
        /// Stored as a string, so a leading zero or a hyphenated extended zip stays intact.
        /// </summary>
        public virtual string MailingZip {
            get { return mailingZip; }
            set { SetProperty("MailingZip", ref mailingZip, value); }
        }
        
        #endregion
    }
}
