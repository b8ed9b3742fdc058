/*
 * Wraps one FlowStudent as a row in a users-management list. The ID, name and device properties
 * read from and write to the wrapped student and also raise change notifications. Selection,
 * read-only and match state live only in this view model. Editing StudentId makes the parent view
 * model refresh its students.
 */
using FlowDomain;
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class UsersManagementStudentViewModel : ViewModel
    {
        /// <summary>
        /// Static, so every instance shares it, and each constructor call replaces it for all
        /// existing rows.
        /// </summary>
        private static UsersManagementViewModel _parent;
        public FlowStudent Student;

        #region ** Fields **
        private int _internalId;
        private string _studentId = string.Empty;
        private string _firstName;
        private string _lastName;
        private string _deviceId;
        private bool _wrongId;
        private bool _isSelected;
        private bool _readOnly;
        #endregion

        #region ** Constructors **
        public UsersManagementStudentViewModel(UsersManagementViewModel parent, FlowStudent student)
        {
            _parent = parent;

            Student = student;
            IsSelected = false;
        }
        #endregion

        #region ** Properties **

        /// <summary>
        /// The backing fields such as _internalId only feed SetProperty; the getters always read
        /// Student.
        /// </summary>
        public int InternalId
        {
            get { return Student.InternalId; }
            set
            {
                Student.InternalId = value;
                SetProperty(ref _internalId, value);
            }
        }

        public string StudentId
        {
            get { return Student.StudentId; }
            set
            {
                Student.StudentId = value;
                SetProperty(ref _studentId, value);

                // Runs on every assignment, whatever SetProperty decides, through the shared
                // static parent.
                _parent.RefreshStudents();
            }
        }

        public string FirstName
        {
            get { return Student.FirstName; }
            set
            {
                Student.FirstName = value;
                SetProperty(ref _firstName, value);
            }
        }

        public string LastName
        {
            get { return Student.LastName; }
            set
            {
                Student.LastName = value;
                SetProperty(ref _lastName, value);
            }
        }
        public string DeviceId
        {
            get { return Student.DeviceId; }
            set
            {
                Student.DeviceId = value;
                SetProperty(ref _deviceId, value);
            }
        }
        public bool WrongId
        {
            get { return _wrongId; }
            set
            {
                SetProperty(ref _wrongId, value);
            }
        }

        public bool Editable { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        private int? _isMatched { get; set; }

        public int? IsMatched
        {
            get { return _isMatched; }
            set
            {
                // The property is assigned directly, and SetProperty receives a copy of the
                // previous value, so it compares old with new without writing the property.
                int? tempIsMatched = _isMatched;
                _isMatched = value;
                SetProperty(ref tempIsMatched, value);
            }
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                SetProperty(ref _readOnly, value);
            }
        }
        #endregion

        #region ** Methods **

        /// <summary>
        /// Raises change notifications for ReadOnly and IsSelected without changing their values,
        /// so bindings re-read them.
        /// </summary>
        public void UpdateStudentView()
        {
            RaisePropertyChanged("ReadOnly");
            RaisePropertyChanged("IsSelected");
        }

        public void Select()
        {
            this.IsSelected = !this.IsSelected;
        }

        public void UnmatchStudent()
        {
            // Writes the backing property directly and raises IsMatched by hand; null means the
            // row is unmatched.
            this._isMatched = null;
            RaisePropertyChanged("IsMatched");
        }

        public void MatchStudent(int? id)
        {
            this._isMatched = id;
            RaisePropertyChanged("IsMatched");
        }

        #endregion
    }
}
