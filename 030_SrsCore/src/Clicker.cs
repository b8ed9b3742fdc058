#region Using directives


#endregion

namespace Srs.Core
{
    public class Clicker : IClicker
    {
        public Clicker()
        {
        }

        public Clicker(int padId, string firstName, string lastName)
        {
            PadId = padId;
            FirstName = firstName;
            LastName = lastName;
        }

        /// <summary>
        /// Gets or Sets the Pad Id
        /// </summary>
        public int PadId { get; set; }

        /// <summary>
        /// Gets or Sets the First Name of the student
        /// </summary>
        public string FirstName { get; set; }
        
        private string lastName;
        /// <summary>
        /// Gets or Sets the Last Name of the Student
        /// </summary>
        public string LastName
        {
           get
           {
              // The getter turns a null or empty backing field into "", so LastName never returns
              // null.
              if(string.IsNullOrEmpty(lastName))
              {
                 lastName = "";
              }
              return lastName;
           }
           set
           {
              // Null and empty input are both stored as "".
              if(string.IsNullOrEmpty(value))
              {
                 lastName = "";
              }
              else
              {
                 lastName = value;
              }
           }
        }

        /// <summary>
        /// Gets or Sets the Full Name
        /// </summary>
        public string FullName
        {
            get
            {
                string returnFullName = null;
                // FullName is null only when both names are empty. Because LastName is never null,
                // an example is FirstName "Ann" with no last name, which gives "Ann " with a
                // trailing space.
                if (!string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(LastName))
                {
                    returnFullName = string.Format("{0} {1}", FirstName, LastName);
                }
                return returnFullName;
            }
        }

        /// <summary>
        /// Gets or Sets The student id from the join file
        /// </summary>
        public string StudentId { get; set; }

	    /// <summary>
		/// Gets or Sets the serial number for the device
		/// </summary>
		public string SerialNumber			{
			get;
			set;
		}

        /// <summary>
        /// Overriding the base class implementation of ToString to provide
        /// the Details
        /// </summary>
        /// <returns>Detailed string</returns>
        public override string ToString()
        {
            return "PadId = [" + PadId + "] FirstName = [" + FirstName + "] LastName = [" + LastName + "] StudentId = [" + StudentId + "] SerialNumber = [" + SerialNumber + "]";
        }

        /// <summary>
        /// Both arguments must be non-null. Every property except FullName is copied, and FullName
        /// follows from the copied names.
        /// </summary>
        public static void Copy(Clicker source, Clicker destination)
        {
           destination.PadId = source.PadId;
           destination.FirstName = source.FirstName;
           destination.LastName = source.LastName;
           destination.StudentId = source.StudentId;
 	     destination.SerialNumber = source.SerialNumber;
        }
   
    }
}
