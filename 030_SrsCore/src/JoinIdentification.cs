#region Using directives


#endregion

namespace Srs.Core
{
    /// <summary>
    /// Used to uniquely identify a student by Pad Id, Last Name, and First Name
    /// </summary>
    public class JoinIdentification : IJoinIdentification
    {
        /// <summary>
        /// These public members are separate from the private base members that share their names.
        /// </summary>
        public int PadID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
