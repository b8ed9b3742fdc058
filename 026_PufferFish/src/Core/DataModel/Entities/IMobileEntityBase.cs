using System.ServiceModel;
using System.Xml.Serialization;
using System.Linq;

namespace PufferFish.Core.DataModel.Entities
{
    /// <summary>
    /// Enumeration used to identify all types of known entities that we can process with
    /// respect to mobile device communications.
    /// </summary>
    public enum MobileEntityType {
        /// <summary>
        /// A value is added here for each entity that can be sent to a mobile device. TestEntity
        /// returns TestEntityType.
        /// </summary>
        ClassroomEntityType,
        StudentEntityType,
        TeacherEntityType,
        QuestionEntityType,
        AnswerEntityType,
        TestEntityType,
        ConstructedResponseSessionEntityType,
        DesktopEntityType
    }

    /// <summary>
    /// This interface defines the base interface all domain objects used
    /// in conjunction with the interactive application need to implement
    /// in order to be transfered from PC to iOS device and back.
    /// </summary>
    public interface IMobileEntityBase {
        /// <summary>
        /// This method will return a MobileEntityType message for a specific
        /// domain object. If an item is added to this enumeration, you MUST
        /// update the copy function for the MobileEntityBase.
        /// </summary>
        MobileEntityType GetEntityType();
        /// <summary>
        /// Method used to return a "delta" entity that can be sent over to the iOS device
        /// in the event that the sent message contains changes to an entity.
        /// </summary>
        /// <returns>A copy of a MobileEntityBase object with all bound properties changed.</returns>
        MobileEntityBase GetDeltaEntity();
    }
}
