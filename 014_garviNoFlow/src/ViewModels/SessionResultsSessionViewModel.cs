/*
 * Builds the session results table from the current session and pushes it to a script-driven view
 * as JSON. UpdateParticipants reads the visible participants through the session controller, turns
 * each into a read-only row with its grade and percent grade as text, and sends the list. Each
 * sort method reorders the same list in place and sends it again; six flags remember which column
 * was sorted last, so a repeated sort on it reverses the order. Localized header labels are also
 * used by GetDragText, which produces a plain-text copy of the table in its current order.
 */
using System.Collections.Generic;
using System;
using garviNo.Flow.Messages;
using FlowDomain;
using garviNo.Flow.Services;
using Newtonsoft.Json;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.FlowUtils.messages;

namespace garviNo.Flow.ViewModels
{
	public class SessionResultsSessionViewModel : FlowViewModel
	{
		public SessionResultsSessionViewModel()
		{
			// Starts empty, so the sorts, GetDragText and the Participants getter all work before
			// the first UpdateParticipants call.
			_participants = new List<SessionResultsSessionParticipantViewModel>();
		}

		/// <summary>
		/// Yields from a ToList snapshot taken when enumeration starts, so a later rebuild or sort
		/// does not change the rows already being enumerated.
		/// </summary>
		public IEnumerable<SessionResultsSessionParticipantViewModel> Participants
		{
			get
			{
                
				lock (Participants)
				{
					foreach (var p in _participants.ToList())
						yield return p;
				}
			}
		}

		public string StudentIdHeader
		{
			get { return _studentIdHeader; }
			set
			{
				SetProperty("StudentIdHeader", ref _studentIdHeader, value);
			}
		}
		public string LastNameHeader
		{
			get { return _lastNameHeader; }
			set
			{
				SetProperty("LastNameHeader", ref _lastNameHeader, value);
			}
		}
		public string FirstNameHeader
		{
			get { return _firstNameHeader; }
			set
			{
				SetProperty("FirstNameHeader", ref _firstNameHeader, value);
			}
		}
		public string DeviceIdHeader
		{
			get { return _deviceIdHeader; }
			set
			{
				SetProperty("DeviceIdHeader", ref _deviceIdHeader, value);
			}
		}
		public string GradeHeader
		{
			get { return _gradeHeader; }
			set
			{
				SetProperty("GradeHeader", ref _gradeHeader, value);
			}
		}
		public string TotalGradeHeader
		{
			get { return _totalGradeHeader; }
			set
			{
				SetProperty("TotalGradeHeader", ref _totalGradeHeader, value);
			}
		}

		/// <summary>
		/// Rebuilds the rows from scratch on each call, so earlier sorting is lost and the sort
		/// flags are cleared.
		/// </summary>
		public void UpdateParticipants()
		{
			_participants = new List<SessionResultsSessionParticipantViewModel>();
			IsParticipantsIdSorted = IsParticipantsFirstNameSorted = IsParticipantsLastNameSorted = false;
			IsParticipantsDeviceIdSorted = IsParticipantsGradeSorted = IsParticipantsTotalGradeSorted = false;
            // The controller is resolved from the application container on each call, and the
            // current session's participant collection stays locked while it is read and copied.
            var participants = ApplicationContainer.Instance.ResolveConcrete<SessionController> ().currentSession.Participants;
            lock (participants)
            {
                // Only participants with IsVisible set get a row; the ToList copy is taken before
                // any row is built.
                foreach (FlowParticipant participant in participants.Cast<FlowParticipant>().Where(participant => participant.IsVisible).ToList())
                {                        
                    var p = new SessionResultsSessionParticipantViewModel()
                    {
                        StudentId = participant.Student.StudentId,
                        FirstName = participant.Student.FirstName,
                        LastName = participant.Student.LastName,
                        DeviceId = participant.FlowDevice.DeviceId,
                        Grade = getParticipantTotalGrade (participant).ToString (),
                        TotalGrade = getParticipantTotalGradePercent (participant).ToString (),
                        ReadOnly = true
                    };

                    _participants.Add(p);
                }
            }
			
			// Sends the freshly built, unsorted list to the view.
			updateUIParticpantList();
		}

        /// <summary>
        /// Both grade helpers resolve the controller again and delegate to the current session, so
        /// they reflect its state at the moment each row is built.
        /// </summary>
        private double getParticipantTotalGrade (FlowParticipant p)
        {
            return ApplicationContainer.Instance.ResolveConcrete<SessionController> ().
                currentSession.GetUserTotalGrade (p);
        }
        private double getParticipantTotalGradePercent(FlowParticipant p)
        {
            return ApplicationContainer.Instance.ResolveConcrete<SessionController>().
                currentSession.GetUserTotalGradePercent(p);
        }

		public bool IsParticipantsIdSorted
		{ get; set; }

		public bool IsParticipantsFirstNameSorted
		{ get; set; }

		public bool IsParticipantsLastNameSorted
		{ get; set; }

		public bool IsParticipantsDeviceIdSorted
		{ get; set; }

		public bool IsParticipantsGradeSorted
		{ get; set; }

		public bool IsParticipantsTotalGradeSorted
		{ get; set; }

		/// <summary>
		/// All six sorts share one toggle pattern: clear the other five flags, then reverse if this
		/// column is already sorted, otherwise sort ascending and set its flag. E.g. three calls in
		/// a row give ascending, descending, ascending; sorting another column in between makes the
		/// next call ascending again.
		/// </summary>
		public void SortParticipantsByStudentId()
		{
			IsParticipantsFirstNameSorted = false;
			IsParticipantsLastNameSorted = false;
			IsParticipantsDeviceIdSorted = false;
			IsParticipantsGradeSorted = false;
			IsParticipantsTotalGradeSorted = false;

			if (IsParticipantsIdSorted)
			{
				_participants.Reverse();
			}
			else
			{
				IsParticipantsIdSorted = true;
				// string.Compare is culture-sensitive and orders null before any string, so rows
				// without a student id come first in ascending order. List.Sort is not stable, so
				// rows with equal ids may swap places.
				_participants.Sort(delegate (SessionResultsSessionParticipantViewModel p1, SessionResultsSessionParticipantViewModel p2) { return string.Compare(p1.StudentId, p2.StudentId); });
			}

			updateUIParticpantList();
		}

		public void SortParticipantsByLastName()
		{
			IsParticipantsIdSorted = false;
			IsParticipantsFirstNameSorted = false;
			IsParticipantsDeviceIdSorted = false;
			IsParticipantsGradeSorted = false;
			IsParticipantsTotalGradeSorted = false;
			if (IsParticipantsLastNameSorted)
			{
				_participants.Reverse();
			}
			else
			{
				IsParticipantsLastNameSorted = true;
				_participants.Sort(delegate (SessionResultsSessionParticipantViewModel p1, SessionResultsSessionParticipantViewModel p2) { return string.Compare(p1.LastName, p2.LastName); });
			}

			updateUIParticpantList();
		}

		public void SortParticipantsByFirstName()
		{
			IsParticipantsIdSorted = false;
			IsParticipantsLastNameSorted = false;
			IsParticipantsDeviceIdSorted = false;
			IsParticipantsGradeSorted = false;
			IsParticipantsTotalGradeSorted = false;

			if (IsParticipantsFirstNameSorted)
			{
				_participants.Reverse();
			}
			else
			{
				IsParticipantsFirstNameSorted = true;
				_participants.Sort(delegate (SessionResultsSessionParticipantViewModel p1, SessionResultsSessionParticipantViewModel p2) { return string.Compare(p1.FirstName, p2.FirstName); });
			}
			updateUIParticpantList();
		}

		public void SortParticipantsByDeviceId()
		{
			IsParticipantsIdSorted = false;
			IsParticipantsFirstNameSorted = false;
			IsParticipantsLastNameSorted = false;
			IsParticipantsGradeSorted = false;
			IsParticipantsTotalGradeSorted = false;

			if (IsParticipantsDeviceIdSorted)
			{
				_participants.Reverse();
			}
			else
			{
				IsParticipantsDeviceIdSorted = true;
				// Device ids compare as text, e.g. "10" sorts before "9".
				_participants.Sort(delegate (SessionResultsSessionParticipantViewModel p1, SessionResultsSessionParticipantViewModel p2) { return string.Compare(p1.DeviceId, p2.DeviceId); });
			}

			updateUIParticpantList();
		}

		public void SortParticipantsByGrade()
		{
			IsParticipantsIdSorted = false;
			IsParticipantsFirstNameSorted = false;
			IsParticipantsLastNameSorted = false;
			IsParticipantsDeviceIdSorted = false;
			IsParticipantsTotalGradeSorted = false;
			if (IsParticipantsGradeSorted)
			{
				_participants.Reverse();
			}
			else
			{
				// E.g. grades "9.5" and "10" come out as 9.5 then 10 here, while a text comparison
				// would put "10" first.
				IsParticipantsGradeSorted = true;
				// Grades compare as numbers; the same applies to the
				// total grade.
				_participants.Sort(delegate (SessionResultsSessionParticipantViewModel p1, SessionResultsSessionParticipantViewModel p2) { return double.Parse(p1.Grade).CompareTo(double.Parse(p2.Grade)); });
			}
			updateUIParticpantList();
		}

		public void SortParticipantsByTotalGrade()
		{
			IsParticipantsIdSorted = false;
			IsParticipantsFirstNameSorted = false;
			IsParticipantsLastNameSorted = false;
			IsParticipantsDeviceIdSorted = false;
			IsParticipantsGradeSorted = false;
			if (IsParticipantsTotalGradeSorted)
			{
				_participants.Reverse();
			}
			else
			{
				IsParticipantsTotalGradeSorted = true;
				_participants.Sort(delegate (SessionResultsSessionParticipantViewModel p1, SessionResultsSessionParticipantViewModel p2) { return double.Parse(p1.TotalGrade).CompareTo(double.Parse(p2.TotalGrade)); });
			}
			updateUIParticpantList();
		}

		/// <summary>
		/// Writes a header line, then one line per row, with fields separated by single spaces and
		/// each line ended by "\n". Rows appear in the current sort order. A null header or field
		/// adds no text, but its separator is still written.
		/// </summary>
		public string GetDragText()
		{
			string participantDump = string.Empty;

			//Adding the headers
			participantDump = participantDump + StudentIdHeader + " ";
			participantDump = participantDump + LastNameHeader + " ";
			participantDump = participantDump + FirstNameHeader + " ";
			participantDump = participantDump + DeviceIdHeader + " ";
			participantDump = participantDump + GradeHeader + " ";
			participantDump = participantDump + TotalGradeHeader + "\n";


			//Adding the list of students
			foreach ( SessionResultsSessionParticipantViewModel p in _participants)
			{
				participantDump = participantDump + p.StudentId + " ";
				participantDump = participantDump + p.LastName + " ";
				participantDump = participantDump + p.FirstName + " ";
				participantDump = participantDump + p.DeviceId + " ";
				participantDump = participantDump + p.Grade + " ";
				participantDump = participantDump + p.TotalGrade + "\n";
			}

			return participantDump;
		}

		public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
		{
			ChangeStringsLocalization();
		}

		public override void ChangeStringsLocalization(bool silentChange = false)
		{
			// The constructor doesn't call this, so the headers stay null until it runs.
			StudentIdHeader = rm.GetString("sr_main_t_student_id");
			LastNameHeader = rm.GetString("sr_main_t_last_name");
			FirstNameHeader = rm.GetString("sr_main_t_frist_name");
			DeviceIdHeader = rm.GetString("sr_main_t_device_id");
			GradeHeader = rm.GetString("sr_main_t_score");
			TotalGradeHeader = rm.GetString("sr_main_t_total_grade");
		}

		public override void HandleChangeToTouchMode(TouchModeMessage msg)
		{
			// Sets a header class string on the base view model and adds "touchMode" to it when
			// touch mode is on.
			IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
		}

		public override void Close()
		{
		}

		/// <summary>
		/// Serializes the whole list without indentation and escapes each single quote with a
		/// backslash before handing the text to the script function, e.g. it's becomes it\'s.
		/// </summary>
		public void updateUIParticpantList()
		{
			string participants_list = JsonConvert.SerializeObject(_participants, Newtonsoft.Json.Formatting.None);
            ExecuteScriptFunction("srsv_updateParticipants", participants_list.Replace("'", @"\'"));
		}

		/// <summary>
		/// UpdateParticipants replaces this list wholesale; the sort methods reorder it in place.
		/// </summary>
		private List<SessionResultsSessionParticipantViewModel> _participants;
		private string _studentIdHeader;
		private string _lastNameHeader;
		private string _firstNameHeader;
		private string _deviceIdHeader;
		private string _gradeHeader;
		private string _totalGradeHeader;
	}
}
