/*
 * Holds one screenshot tied to a teaching session: its Order position, original pixel width and
 * height, the Guid ids of its background, full and thumbnail images, and its screenshot type. All
 * members are plain auto-properties with no change notification or validation.
 */
using System;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
	public class LessonScreenshot : Entity, ILessonScreenshot
	{
		#region Constructors

		/// <summary>
		/// Public constructor for NHibernate
		/// </summary>
		public LessonScreenshot()
			: base()
		{
		}

		#endregion

		#region Public Properties

		public virtual int Order { get; set; }

		public virtual int OriginalWidth { get; set; }

		public virtual int OriginalHeight { get; set; }

		public virtual Guid BackgroundImageId { get; set; }

		public virtual Guid FullImageId { get; set; }

		public virtual Guid ThumbImageId { get; set; }

		public virtual LessonScreenshotType ScreenshotType { get; set; }

		public virtual ITeachingSession TeachingSession { get; set; }

		#endregion
	}
}
