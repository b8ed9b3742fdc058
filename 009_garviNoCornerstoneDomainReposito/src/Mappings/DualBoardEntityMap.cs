/*
 * Maps DualBoardEntity as a subtype in the shared device table, adding nine calibration points,
 * each stored as a separate X column and Y column.
 */
namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
	using garviNo.Cornerstone.Domain.Entities;

	using FluentNHibernate.Mapping;

	public class DualBoardEntityMap : SubclassMap<DualBoardEntity>
	{
		public DualBoardEntityMap()
		{
			// Rows whose Discriminator holds this value load as DualBoardEntity; other device rows
			// leave the calibration columns unset.
			this.DiscriminatorValue("DualBoardEntity");
			this.Map(x => x.CalibrationPoint0X);
			this.Map(x => x.CalibrationPoint0Y);
			this.Map(x => x.CalibrationPoint1X);
			this.Map(x => x.CalibrationPoint1Y);
			this.Map(x => x.CalibrationPoint2X);
			this.Map(x => x.CalibrationPoint2Y);
			this.Map(x => x.CalibrationPoint3X);
			this.Map(x => x.CalibrationPoint3Y);
			this.Map(x => x.CalibrationPoint4X);
			this.Map(x => x.CalibrationPoint4Y);
			this.Map(x => x.CalibrationPoint5X);
			this.Map(x => x.CalibrationPoint5Y);
			this.Map(x => x.CalibrationPoint6X);
			this.Map(x => x.CalibrationPoint6Y);
			this.Map(x => x.CalibrationPoint7X);
			this.Map(x => x.CalibrationPoint7Y);
			this.Map(x => x.CalibrationPoint8X);
			this.Map(x => x.CalibrationPoint8Y);
		}
	}
}
