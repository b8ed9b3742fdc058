using System.Runtime.Serialization;


namespace garviNo.Cornerstone.Services.ServiceModel {

    #region ResponseStatusDTO
    /// <summary>
    /// Enumeration to denote the different status a student's response can have.  DTO layer construct.
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public enum ResponseStatusDTO {
        /// <summary>
        /// Each member is marked EnumMember, so the member names are what go on the wire. Renaming
        /// a member breaks existing clients, and so does removing one.
        /// </summary>
        [EnumMember]
        Correct,
        [EnumMember]
        PartiallyCorrect,
        [EnumMember]
        Incorrect,
        [EnumMember]
        NotAttempted,
        [EnumMember]
        AttemptedNotAnswered
    }
    #endregion

}
