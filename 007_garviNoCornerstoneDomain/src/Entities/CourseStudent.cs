/*
 * Links a student to a course together with a sticker number and a device identifier. The
 * StickerId and DeviceId setters store through SetProperty and then call ValidateProperty, which
 * uses the protected nested Rules singleton. Its rule table holds one entry, the sticker range
 * rule.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Domain.Entities {
	[Serializable]
	public class CourseStudent : Entity, ICourseStudent {

		public const int MIN_STICKER_ID = 1;

		/// <summary>
		/// Upper bound of the sticker range, read by StickerIdRangeRule.
		/// </summary>
		public const int MAX_STICKER_ID = 100;

		private int stickerId;
		private String deviceId;
		private ICourse course;
		private IStudent student;

		public CourseStudent() {
		}

		public virtual int StickerId {
			get { return stickerId; }
			set {
				// The value is stored before validation, so an out-of-range sticker stays set even
				// when the Headless check throws.
				SetProperty( "StickerId", ref stickerId, value );
				this.ValidateProperty( "StickerId" );
			}
		}

		public virtual string DeviceId {
			get { return deviceId; }
			set {
				SetProperty( "DeviceId", ref deviceId, value );
				this.ValidateProperty( "DeviceId" );
			}
		}

		public virtual ICourse Course {
			get { return course; }
			set { SetProperty( "Course", ref course, value); }
		}

		public virtual IStudent Student {
			get { return student; }
			set { SetProperty( "Student", ref student, value); }
		}

		protected override IEntityValidator GetEntityValidator() {
			return Rules.Instance;
		}

		protected class Rules : EntityValidator {

			private Rules() {
			}

			/// <summary>
			/// Created once when the type initializes; the private constructor keeps it the only
			/// instance.
			/// </summary>
			private static readonly CourseStudent.Rules instance = new CourseStudent.Rules();

			public static CourseStudent.Rules Instance {
				get { return CourseStudent.Rules.instance; }
			}

			/// <summary>
			/// Only StickerId is keyed, so the range rule runs when StickerId is validated.
			/// </summary>
			public override Dictionary<String, IValidationRuleSet> GetPropertyRules() {
				return new Dictionary<String, IValidationRuleSet> {
					{ "StickerId", this.CreateValidationRuleSet( StickerIdRangeRule ) }
				};
			}

			public static IValidationRule<ICourseStudent> StickerIdRangeRule {
				get {
					return new ValidationRule<ICourseStudent>(
					  "StickerIdRangeRule",
					  DomainStrings.CourseStudentEntityValidationRuleStickerIdRange,
					  courseStudent => {
						  bool returnValue = true;
						  // The valid range is 1 to MAX_STICKER_ID inclusive: 1 and 100 pass, 0
						  // and 101 fail.
						  if((courseStudent.StickerId < 1) || (courseStudent.StickerId > MAX_STICKER_ID)) {
							  returnValue = false;
						  }
						  // In Headless entry mode an out-of-range sticker throws. In other modes
						  // the rule just returns false.
						  if ( !returnValue && Entity.CurrentDataEntryMode == DataEntryMode.Headless ) {
							  throw new ValidationException( DomainStrings.CourseStudentEntityValidationRuleStickerIdRange );
						  }
						  return returnValue;
					  }
					 );
				}
			}
		}
	}
}
