/*
 * Holds a dual-board device's calibration on top of the common device data inherited from
 * DeviceEntity: nine points, numbered 0 through 8, each kept as an integer X and Y pair. Every
 * property reads its private field directly. Every setter writes through the inherited
 * SetProperty, passing the property's own name as a string and the field by reference, so each
 * change goes through the base class. Beyond storing these eighteen values and implementing
 * IDualBoardEntity, the class has no logic.
 */
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    public class DualBoardEntity : DeviceEntity, IDualBoardEntity
    {
        #region Member Fields

        /// <summary>
        /// Backing fields for the eighteen calibration properties. Each holds the int default of
        /// zero until its setter assigns it.
        /// </summary>
        int calibrationPoint0X;
        int calibrationPoint0Y;
        int calibrationPoint1X;
        int calibrationPoint1Y;
        int calibrationPoint2X;
        int calibrationPoint2Y;
        int calibrationPoint3X;
        int calibrationPoint3Y;
        int calibrationPoint4X;
        int calibrationPoint4Y;
        int calibrationPoint5X;
        int calibrationPoint5Y;
        int calibrationPoint6X;
        int calibrationPoint6Y;
        int calibrationPoint7X;
        int calibrationPoint7Y;
        int calibrationPoint8X;
        int calibrationPoint8Y;

        #endregion

        #region Constructors

        /// <summary>
        /// Adds no setup of its own, so after the base constructor runs every calibration
        /// coordinate is still zero.
        /// </summary>
        public DualBoardEntity():base()
        {
            
        }
        #endregion

        #region Properties

        /// <summary>
        /// All eighteen lines follow one pattern: a name string, a field and a property that must
        /// match. When adding or renaming a point, keep the string passed to SetProperty, the ref
        /// field and the property name in step, or the change is reported under a different name.
        /// </summary>
        public virtual int CalibrationPoint0X { get { return calibrationPoint0X; } set { SetProperty<int>("CalibrationPoint0X", ref calibrationPoint0X, value); } }
        public virtual int CalibrationPoint0Y { get { return calibrationPoint0Y; } set { SetProperty<int>("CalibrationPoint0Y", ref calibrationPoint0Y, value); } }
        public virtual int CalibrationPoint1X { get { return calibrationPoint1X; } set { SetProperty<int>("CalibrationPoint1X", ref calibrationPoint1X, value); } }
        public virtual int CalibrationPoint1Y { get { return calibrationPoint1Y; } set { SetProperty<int>("CalibrationPoint1Y", ref calibrationPoint1Y, value); } }
        public virtual int CalibrationPoint2X { get { return calibrationPoint2X; } set { SetProperty<int>("CalibrationPoint2X", ref calibrationPoint2X, value); } }
        public virtual int CalibrationPoint2Y { get { return calibrationPoint2Y; } set { SetProperty<int>("CalibrationPoint2Y", ref calibrationPoint2Y, value); } }
        public virtual int CalibrationPoint3X { get { return calibrationPoint3X; } set { SetProperty<int>("CalibrationPoint3X", ref calibrationPoint3X, value); } }
        public virtual int CalibrationPoint3Y { get { return calibrationPoint3Y; } set { SetProperty<int>("CalibrationPoint3Y", ref calibrationPoint3Y, value); } }
        public virtual int CalibrationPoint4X { get { return calibrationPoint4X; } set { SetProperty<int>("CalibrationPoint4X", ref calibrationPoint4X, value); } }
        public virtual int CalibrationPoint4Y { get { return calibrationPoint4Y; } set { SetProperty<int>("CalibrationPoint4Y", ref calibrationPoint4Y, value); } }
        public virtual int CalibrationPoint5X { get { return calibrationPoint5X; } set { SetProperty<int>("CalibrationPoint5X", ref calibrationPoint5X, value); } }
        public virtual int CalibrationPoint5Y { get { return calibrationPoint5Y; } set { SetProperty<int>("CalibrationPoint5Y", ref calibrationPoint5Y, value); } }
        public virtual int CalibrationPoint6X { get { return calibrationPoint6X; } set { SetProperty<int>("CalibrationPoint6X", ref calibrationPoint6X, value); } }
        public virtual int CalibrationPoint6Y { get { return calibrationPoint6Y; } set { SetProperty<int>("CalibrationPoint6Y", ref calibrationPoint6Y, value); } }
        public virtual int CalibrationPoint7X { get { return calibrationPoint7X; } set { SetProperty<int>("CalibrationPoint7X", ref calibrationPoint7X, value); } }
        public virtual int CalibrationPoint7Y { get { return calibrationPoint7Y; } set { SetProperty<int>("CalibrationPoint7Y", ref calibrationPoint7Y, value); } }
        public virtual int CalibrationPoint8X { get { return calibrationPoint8X; } set { SetProperty<int>("CalibrationPoint8X", ref calibrationPoint8X, value); } }
        public virtual int CalibrationPoint8Y { get { return calibrationPoint8Y; } set { SetProperty<int>("CalibrationPoint8Y", ref calibrationPoint8Y, value); } }
        #endregion
   }
}
