/*
 * Stores a course's weekly meeting pattern: a start and end time of day plus one flag per weekday.
 * The time setters store through SetProperty, which raises change notification, and then run
 * ValidateProperty, which uses the nested Rules singleton returned by GetEntityValidator. Both
 * times share one rule requiring that the start is not after the end. NextStartTime walks the week
 * from today with MeetsOnDayOfWeek to find the first meeting day.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Domain.Entities {
	/// <summary>
	/// This class holds information for recurring instances of courses.
	/// </summary>
	[Serializable]
	public class CourseRecurrence : CornerstoneEntity, ICourseRecurrence {

		private ICourse course;
		private TimeSpan startTime;
		private TimeSpan endTime;
		private bool sunday;
		private bool monday;
		private bool tuesday;
		private bool wednesday;
		private bool thursday;
		private bool friday;
		private bool saturday;


		public CourseRecurrence() {
		}

		/// <summary>
		/// Initializes the instance of this object is equal to an entity that has just had nhibernate initialize it using 'new Object()'
		/// </summary>
		public override void InitializeNewInstance() {
			base.InitializeNewInstance();
			// Both times start at zero; each setter validates at once, and 0 <= 0 passes the time
			// rule, so a new instance starts valid.
			this.StartTime = new TimeSpan( 0, 0, 0, 0 );
			this.EndTime = new TimeSpan( 0, 0, 0, 0 );
		}

		public virtual ICourse Course {
			get { return course; }
			set { SetProperty( "Course", ref course, value); }
		}

		public virtual TimeSpan StartTime {
			get { return startTime; }
			set {
				SetProperty<TimeSpan>( "StartTime", ref startTime, value );
				this.ValidateProperty( "StartTime" );
			}
		}

		public virtual TimeSpan EndTime {
			get { return endTime; }
			// Setting EndTime re-runs the shared rule, so with StartTime 9:00, setting EndTime to
			// 8:00 fails; in Headless mode that throws after the field has already changed.
			set {
				SetProperty<TimeSpan>( "EndTime", ref endTime, value );
				this.ValidateProperty( "EndTime" );

			}
		}

		public virtual bool MeetsSunday {
			get { return sunday; }
			set { SetProperty( "MeetsSunday", ref sunday, value); }
		}

		public virtual bool MeetsMonday {
			get { return monday; }
			set { SetProperty( "MeetsMonday", ref monday, value); }
		}

		public virtual bool MeetsTuesday {
			get { return tuesday; }
			set { SetProperty( "MeetsTuesday", ref tuesday, value); }
		}

		public virtual bool MeetsWednesday {
			get { return wednesday; }
			set { SetProperty( "MeetsWednesday", ref wednesday, value); }
		}

		public virtual bool MeetsThursday {
			get { return thursday; }
			set { SetProperty( "MeetsThursday", ref thursday, value); }
		}

		public virtual bool MeetsFriday {
			get { return friday; }
			set { SetProperty( "MeetsFriday", ref friday, value); }
		}

		public virtual bool MeetsSaturday {
			get { return saturday; }
			set { SetProperty( "MeetsSaturday", ref saturday, value); }
		}

		/// <summary>
		/// Returns true only when d is the matching weekday and that day's flag is set; with all
		/// flags false it returns false for every day.
		/// </summary>
		public virtual bool MeetsOnDayOfWeek(DayOfWeek d) {
			bool result = false;
			if(d == DayOfWeek.Sunday  && this.MeetsSunday) {
				result = true;
			} else if ( d == DayOfWeek.Monday && this.MeetsMonday ) {
				result = true;
			} else if ( d == DayOfWeek.Tuesday && this.MeetsTuesday ) {
				result = true;
			} else if ( d == DayOfWeek.Wednesday && this.MeetsWednesday ) {
				result = true;
			} else if ( d == DayOfWeek.Thursday && this.MeetsThursday ) {
				result = true;
			} else if ( d == DayOfWeek.Friday && this.MeetsFriday ) {
				result = true;
			} else if ( d == DayOfWeek.Saturday && this.MeetsSaturday ) {
				result = true;
			}
			return result;
		}

		public virtual DateTime NextStartTime {
			get {
				// Fallback when no weekday flag is set: one year from now, at the current time of
				// day.
				DateTime result = DateTime.Now;
				result = result.Add( new TimeSpan( 365, 0, 0, 0 ) );
				DayOfWeek today = DateTime.Now.DayOfWeek;
				int index = (int)(today);
				int days = 0;
				// Scans seven days starting today, wrapping with i % 7, while days counts the
				// offset. Example: today is Saturday (6) and only Monday is set; Saturday and
				// Sunday miss and Monday hits at days 2, so the result is today's date plus
				// StartTime plus two days.
				for ( int i = index; i < index + 7; i++ ) {
					DayOfWeek d = (DayOfWeek)(i % 7);
					if ( this.MeetsOnDayOfWeek( d ) ) {
						result = DateTime.Now.Date.Add( this.StartTime );
						result = result.AddDays( days );
						break;
					}
					days++;
				}
				return result;
			}
		}

		protected override IEntityValidator GetEntityValidator() {
			// Returns the shared singleton, so all instances use one rule table.
			return Rules.Instance;
		}

		public class Rules : EntityValidator {

			private Rules() {
			}

			private static readonly CourseRecurrence.Rules instance = new CourseRecurrence.Rules();

			public static CourseRecurrence.Rules Instance {
				get { return CourseRecurrence.Rules.instance; }
			}

			/// <summary>
			/// Both keys point at the same rule, so a change to either time rechecks the pair.
			/// </summary>
			public override Dictionary<String, IValidationRuleSet> GetPropertyRules() {
				return new Dictionary<String, IValidationRuleSet> {
					{ "StartTime", this.CreateValidationRuleSet( ValidateCourseTimes ) },
					{ "EndTime", this.CreateValidationRuleSet( ValidateCourseTimes ) },

				};
			}

			public static IValidationRule<ICourseRecurrence> ValidateCourseTimes {
				get {
					return new ValidationRule<ICourseRecurrence>(
					  "CourseTimesValid",
					  "End time cannot be before start time.",
					  courseRecurrence => {
						  bool returnValue = false;
						  // Equal times pass; on success an empty message is recorded for both
						  // properties, while on failure the message goes only to StartTime.
						  if ( courseRecurrence.StartTime <= courseRecurrence.EndTime ) {
							  returnValue = true;
							  courseRecurrence.AddError( "StartTime", string.Empty );
							  courseRecurrence.AddError( "EndTime", string.Empty );
						  }
						  else {
							  courseRecurrence.AddError( "StartTime", "End time cannot be before start time" );
							  courseRecurrence.AddError( "EndTime", string.Empty );
							  // Under Headless entry mode a bad pair throws at once. In other modes
							  // it is only recorded as an error.
							  if ( Entity.CurrentDataEntryMode == DataEntryMode.Headless ) {
								  throw new ValidationException( "End time cannot come before start time." );
							  }
						  }
						  return returnValue;
					  }
					 );
				}
			}
		}
	}
}
