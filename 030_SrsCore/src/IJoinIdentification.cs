#region Using directives


#endregion

namespace Srs.Core
{
    /// <summary>
    /// Used to uniquely identify a student by Pad Id, Last Name, and First Name
    /// </summary>
    public class IJoinIdentification
    {
        /// <summary>
        /// These are private, so code outside this class, including derived classes, cannot reach
        /// them.
        /// </summary>
        private int PadID { get; set; }
        private string FirstName { get; set; }
        private string LastName { get; set; }
    }
}
