/*
 * District record made of plain string fields: an identifier, name, telephone, and a one-line
 * mailing address with city, state and zip. Each is set through SetProperty with no validation
 * rules or defaults, so every field is null on a new instance.
 */
using System.Diagnostics.CodeAnalysis;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities {
    public class NcesDistrict : Entity, INcesDistrict {
        /// <summary>
        /// The attribute applies to the districId field; the property that exposes it is
        /// DistrictId, and SetProperty receives that property name.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:AvoidTypeNamesInParameters", MessageId = "district", Justification = "PosgreSQL reserved word.")]
        private string districId;
        private string name;
        private string telephone;
        private string mailingAddressOne;
        private string mailingCity;
        private string mailingState;
        private string mailingZip;

        #region Properties

        /// <summary>
        /// The identifier is kept as text, so leading zeros are preserved and "0100" and "100" are
        /// different values.
        /// </summary>
        public virtual string DistrictId {
            get { return districId; }
            set { SetProperty("DistrictId", ref districId, value); }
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
        /// There is only one address line; any further line has no field on this record.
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
        /// Zip is a string too, so values like "02134" or "02134-1234" keep their leading zero and
        /// hyphen.
        /// </summary>
        public virtual string MailingZip {
            get { return mailingZip; }
            set { SetProperty("MailingZip", ref mailingZip, value); }
        }

        #endregion
    }
}
