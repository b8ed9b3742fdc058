/*
 * Holds one student registered in a submission session as a property-change-notifying object that
 * protobuf-net can serialize. Each setter stores its value through the base class's SetProperty.
 * The name setters also raise a change for FullName, which is computed from the names rather than
 * stored. LastName turns null into an empty string, so FullName and ToString never see a null last
 * name. Copy moves every stored field from one instance to another.
 */
#region Using directives

using garviNo.Cornerstone.DomainLibrary;
using ProtoBuf;
#endregion

namespace Srs.Core
{
    [ProtoContract]
    public class SessionStudent : Observable, ISessionStudent
    {
        #region ISessionStudent Members

        private int padId;

        public SessionStudent()
        {
        }

        public SessionStudent(int padId, string deviceId, string firstName, string lastName)
        {
            DeviceId = deviceId;
            PadId = padId;
            FirstName = firstName;
            LastName = lastName;
        }

        /// <summary>
        /// The ProtoMember numbers 1 to 5 identify fields in the serialized data, so changing or
        /// reusing one breaks reading data written earlier.
        /// </summary>
        [ProtoMember(1)]
        public int PadId
        {
            get
            {
                return padId;
            }
            set
            {
                SetProperty("PadId", ref padId, value);
            }
        }

        private string firstName;
        [ProtoMember(2)]
        public string FirstName
        {
            get
            {
                return firstName;
            }
            set
            {
                // FullName is built from FirstName, so listeners bound to it are told to refresh
                // only when SetProperty reports true.
                if (SetProperty("FirstName", ref firstName, value))
                {
                    RaisePropertyChanged("FullName");
                }
            }
        }

        /// <summary>
        /// Starts empty rather than null, matching the setter's coercion, so a new instance already
        /// reads an empty last name.
        /// </summary>
        private string lastName = string.Empty;

        [ProtoMember(3)]
        public string LastName
        {
            get
            {
                return lastName;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }

                if (SetProperty("LastName", ref lastName, value))
                {
                    RaisePropertyChanged("FullName");
                }
            }
        }

        public string FullName
        {
            get
            {
                string result = null;
                // Null unless at least one name is non-empty; with FirstName "Ann" and an empty
                // LastName the result is "Ann " with a trailing space.
                if (!string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(LastName))
                {
                    result = string.Format("{0} {1}", FirstName, LastName);
                }
                return result;
            }
        }

        private string studentId;

        [ProtoMember(4)]
        public string StudentId
        {
            get
            {
                return studentId;
            }
            set
            {
                SetProperty("StudentId", ref studentId, value);
            }
        }

        private string deviceId;
        [ProtoMember(5)]
        public string DeviceId
        {
            get
            {
                return deviceId;
            }
            set
            {
                SetProperty("DeviceId", ref deviceId, value);
            }
        }
        #endregion

        /// <summary>
        /// Overriding the base class implementation of ToString to provide
        /// the Details
        /// </summary>
        /// <returns>Detailed string</returns>
        public override string ToString()
        {
            return "PadId = [" + PadId + "] FirstName = [" + FirstName + "] LastName = [" + LastName + "] StudentId = [" + StudentId + "]";
        }

        /// <summary>
        /// Both arguments must be non-null; assigning through the setters keeps the destination's
        /// null coercion and change notifications.
        /// </summary>
        public static void Copy(SessionStudent source, SessionStudent destination)
        {
            destination.PadId = source.PadId;
            destination.FirstName = source.FirstName;
            destination.LastName = source.LastName;
            destination.StudentId = source.StudentId;
            destination.DeviceId = source.DeviceId;
        }
    }
}
