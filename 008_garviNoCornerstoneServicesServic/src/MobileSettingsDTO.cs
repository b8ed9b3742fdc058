/*
 * Data contract for mobile settings, copied member by member to and from the entity by
 * MobileSettingsTranslator. It holds a password and its confirmation as separate string members.
 * Every member is optional on the wire.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class MobileSettingsDTO : CornerstoneDTO, IDTO
    {
        /// <summary>
        /// ComputerName, Password and ConfirmPassword start empty, while SessionCode is left null
        /// and the flags start false.
        /// </summary>
        public MobileSettingsDTO()
        {
            this.ComputerName = string.Empty;
            this.Password = string.Empty;
            this.ConfirmPassword = string.Empty;
        }

        #region DataMember Properties
        [DataMember(IsRequired = false)]
        public bool Enabled { get; set; }

        [DataMember(IsRequired = false)]
        public string ComputerName { get; set; }

        [DataMember(IsRequired = false)]
        public string Password { get; set; }

        [DataMember(IsRequired = false)]
        public string ConfirmPassword { get; set; }

        [DataMember(IsRequired = false)]
        public bool UseConstructedResponse { get; set; }

        [DataMember(IsRequired = false)]
        public bool RequireSessionCode { get; set; }

        /// <summary>
        /// Carried alongside RequireSessionCode; this class places no link between the two.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string SessionCode { get; set; }

        [DataMember(IsRequired = false)]
        public bool AllowWebStudents { get; set; }
        #endregion
    }
}
