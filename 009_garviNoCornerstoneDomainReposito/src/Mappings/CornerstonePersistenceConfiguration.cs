/*
 * Registers every entity map with the persistence setup. MapEntities passes each map class,
 * together with the entity it describes, to the inherited Map method. An entity not listed here
 * gets no mapping from this class.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    /// <summary>
    /// Adds the mapping of every Cornerstone entity to the Hibernate configuration.
    /// </summary>
    public class CornerstonePersistenceConfiguration : PersistenceConfiguration
    {
        /// <summary>
        /// Each map class and its type argument must name the same entity. The device subclass maps
        /// (DualBoardEntity, MobiHub, MobiViewEntity, PulseHandset, PulseReceiver) are listed here
        /// alongside plain class maps.
        /// </summary>
        public override void MapEntities()
        {
            Map<AnswerKeyMap, AnswerKey>();
            Map<AuthSessionMap, AuthSession>();
            Map<CourseMap, Course>();
            Map<CourseRecurrenceMap, CourseRecurrence>();
            Map<CourseStudentMap, CourseStudent>();
            // DeviceEntityMap is the root of the single shared device table. The SubclassMaps for
            // DualBoardEntity, MobiHub, MobiViewEntity, PulseHandset and PulseReceiver add columns
            // and discriminator values to that table, so they rely on this root being mapped.
            Map<DeviceEntityMap, DeviceEntity>();
            Map<DualBoardEntityMap, DualBoardEntity>();
            Map<ErrorLogMap, ErrorLog>();
            Map<FavoriteMap, Favorite>();
            Map<FavoritePageMap, FavoritePage>();
            Map<LessonScreenshotMap, LessonScreenshot>();
            Map<MessageCenterMessageMap, MessageCenterMessage>();
            Map<MobiFishEntityMap, MobiFishEntity>();
            Map<MobiHubMap, MobiHub>();
            Map<MobiKwiKLearnerEntityMap, MobiKwikLearnerEntity>();
            Map<MobiViewEntityMap, MobiViewEntity>();
            Map<MobileSettingsMap, MobileSettings>();
            Map<NcesDistrictMap, NcesDistrict>();
            Map<NcesSchoolMap, NcesSchool>();
            Map<PreferencesMap, Preferences>();
            Map<PrivilegeMap, Privilege>();
            Map<ProductRegistrationMap, ProductRegistration>();
            Map<PulseHandsetMap, PulseHandset>();
            Map<PulseReceiverMap, PulseReceiver>();
            Map<QuestionMap, Question>();
            Map<ResponseChoiceMap, ResponseChoice>();
            Map<RoleMap, Role>();
            Map<ServerSettingsMap, ServerSettings>();
            // Standard is written with its full namespace here and in StandardMap; both must name
            // the same entity type.
            Map<StandardMap, garviNo.Cornerstone.Domain.Entities.Standard>();
            Map<StudentImportMapMap, StudentImportMap>();
            Map<StudentMap, Student>();
            Map<TeacherMap, Teacher>();
            Map<TeachingSessionConstructedResponseMap, TeachingSessionConstructedResponse>();
            Map<TeachingSessionMap, TeachingSession>();
            Map<TeachingSessionMultipleChoiceResponseMap, TeachingSessionMultipleChoiceResponse>();
            Map<TeachingSessionNumericResponseMap, TeachingSessionNumericResponse>();
            Map<TeachingSessionQuestionAnswerMap, TeachingSessionQuestionAnswer>();
            Map<TeachingSessionQuestionMap, TeachingSessionQuestion>();
            Map<TeachingSessionResponseMap, TeachingSessionResponse>();
            Map<TeachingSessionShortAnswerResponseMap, TeachingSessionShortAnswerResponse>();
            Map<TeachingSessionStudentMap, TeachingSessionStudent>();
            Map<TeachingSessionTrueFalseResponseMap, TeachingSessionTrueFalseResponse>();
            Map<TeachingSessionYesNoResponseMap, TeachingSessionYesNoResponse>();
            Map<UsageMap, Usage>();
            Map<UserMap, User>();
        }
    }
}
