/*
 * Links a student, or an anonymous entry, to one teaching session, together with the pad and
 * device used and the name and id typed in for that session. CalcAggregates walks every session
 * question and this student's response to it, recounting correct, incorrect and unresponded
 * answers and the fraction correct. The counts are written to fields and then announced, while
 * PercentCorrect goes through its setter. Changing Student also announces IsStudentAnonymous,
 * which depends on it.
 */
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
	public class TeachingSessionStudent : Entity, ITeachingSessionStudent
	{
		#region Constructors

		/// <summary>
		/// Constructs a new TeachingSessionStudent.
		/// </summary>
		public TeachingSessionStudent()
			: base()
		{
		}

		#endregion

		#region Private/Protected vars

		private IStudent student;

		private int padId;
		private string deviceId;
		private string studentIdInputForSession;

		private ITeachingSession teachingSession;

		private bool hasAnyResponses;
		private double percentCorrect;
		private int numberCorrect;
		private int numberIncorrect;
		private int numberUnresponded;
		private string studentNameForSession;

		#endregion

		#region Properties

		public virtual IStudent Student
		{
			get
			{
				return this.student;
			}
			set
			{
				SetProperty("Student", ref this.student, value);
				HandlePropertyChanged("IsStudentAnonymous");			
			}
		}

		public virtual bool HasAnyResponses
		{
			get
			{
				return hasAnyResponses;
			}
			set
			{
				SetProperty("HasAnyResponses", ref hasAnyResponses, value);
			}
		}

		public virtual int PadId
		{
			get
			{
				return this.padId;
			}
			set
			{
				SetProperty("PadId", ref this.padId, value);
			}
		}

		public virtual string DeviceId
		{
			get
			{
				return this.deviceId;
			}
			set
			{
				SetProperty("DeviceId", ref this.deviceId, value);
			}
		}

		public virtual string StudentIdInputForSession
		{
			get
			{
				return this.studentIdInputForSession;
			}
			set
			{
				SetProperty("StudentIdInputForSession", ref this.studentIdInputForSession, value);
			}
		}

		public virtual string SortableStudentIdInputForSession
		{
			get
			{
				// Derived on each read from StudentIdInputForSession by the shared string utility.
				return Utility.StringUtility.ConvertStringToSortableValue(StudentIdInputForSession);
			}
		}

		public virtual double PercentCorrect
		{
			get
			{
				return percentCorrect;
			}

			set
			{
				SetProperty("PercentCorrect", ref this.percentCorrect, value);
			}
		}

		public virtual int NumberCorrect
		{
			get
			{
				return numberCorrect;
			}

			set
			{
				SetProperty("NumberCorrect", ref this.numberCorrect, value);
			}
		}

		public virtual int NumberIncorrect
		{
			get
			{
				return numberIncorrect;
			}

			set
			{
				SetProperty("NumberIncorrect", ref this.numberIncorrect, value);
			}
		}

		public virtual int NumberUnresponded
		{
			get
			{
				return numberUnresponded;
			}

			set
			{
				SetProperty("NumberUnresponded", ref this.numberUnresponded, value);
			}
		}

		#endregion

		#region Public methods

		public virtual void CalcAggregates()
		{
			CalcPercentCorrect();
		}

		#endregion

		#region Private methods

		private void CalcPercentCorrect()
		{
			// Unresponded starts at the total question count, omitted ones included, and drops by
			// one for each non-null response found.
			this.numberIncorrect = this.numberCorrect = 0;
			this.numberUnresponded = this.TeachingSession.Questions.Count;

			int numUsed = 0;

			// Without any responses the counts stay at zero, unresponded equals the question count
			// and, since numUsed stays 0, PercentCorrect becomes 0.
			if (HasAnyResponses)
			{
				foreach (ITeachingSessionQuestion q in this.TeachingSession.Questions)
				{
					if (!q.IsOmitted)
					{
						// The denominator counts every non-omitted question, whether or not this
						// student has a response row for it.
						numUsed++;
					}

					foreach (ITeachingSessionResponse r in q.StudentResponses)
					{
						// A response belongs to this student when the Ids match; only the first
						// match per question is used.
						if (r.TeachingSessionStudent.Id == Id)
						{
							// AllCorrect and AllIncorrect questions are graded even when the
							// response is null.
							if (r.Response != null || q.AllCorrect || q.AllIncorrect)
							{
								if (!q.IsOmitted)
								{
									if (r.IsCorrect)
									{
										this.numberCorrect++;
									}
									else
									{
										this.numberIncorrect++;
									}
								}

								if (r.Response != null)
								{
									this.numberUnresponded--;
								}
							}

							break;
						}
					}
				}
			}

			HandlePropertyChanged("NumberCorrect");
			HandlePropertyChanged("NumberIncorrect");
			HandlePropertyChanged("NumberUnresponded");

			if (numUsed > 0)
			{
				// A fraction, not 0 to 100: with 5 questions, 1 omitted and 3 correct, numUsed is
				// 4 and the result is 0.75.
				PercentCorrect = (double)this.numberCorrect / numUsed;
			}
			else
			{
				PercentCorrect = 0.0;
			}
		}

		#region Teaching Session

		public virtual ITeachingSession TeachingSession
		{
			get
			{
				return this.teachingSession;
			}

			set
			{
				SetProperty("TeachingSession", ref this.teachingSession, value);
			}
		}

		#endregion

		public virtual bool IsStudentAnonymous
		{
			get
			{
				return this.Student == null;
			}
		}

		public virtual string StudentNameForSession
		{
			get
			{
				return studentNameForSession;
			}
			set
			{
				SetProperty("StudentNameForSession", ref this.studentNameForSession, value);
			}
		}

		public virtual string DisplayStudentNameForSession
		{
			get
			{
				string displayName = string.Empty;

				if (this.Student != null)
				{
					// A linked student's FullName wins; otherwise the name typed in for the
					// session is shown.
					displayName = this.Student.FullName;
				}
				else
				{
					displayName = this.StudentNameForSession;
				}

				return displayName;
			}
		}

		#endregion
	}
}
