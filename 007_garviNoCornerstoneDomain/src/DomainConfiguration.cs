/*
 * Registers the domain's entity classes and its authorization manager with the shared application
 * container, so code that resolves an entity interface gets the class listed beside it. Each
 * entity is a normal instance: every resolve yields its own new object, with no state shared
 * between callers. Only the authorization manager is registered as a singleton. No repository
 * interface is registered here, yet AuthorizationManager resolves the user, role, session and
 * server settings repositories, so those registrations must also be in place before it is used.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain
{
    /// <summary>
    /// Maps each entity interface to its entity class, so repositories can create entities
    /// through the container. Entities are normal instances: every resolve builds a new one. The
    /// authorization manager is one shared instance.
    /// </summary>
    public static class DomainConfiguration
    {
        /// <summary>
        /// Must run before anything resolves these interfaces, since none of these mappings exist
        /// until it does.
        /// </summary>
        public static void AddTypeRegistrationsToApplicationContainer()
        {
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IAnswerKey), typeof(AnswerKey));
            // Each resolve gives a fresh AuthSession. A session newly created in
            // AuthorizationManager has its user and LastUsed set there before it is saved.
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IAuthSession), typeof(AuthSession));
            // ICornerstoneEntity maps to its own class, so resolving that interface gives a
            // CornerstoneEntity rather than any of the entity classes that follow.
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ICornerstoneEntity), typeof(CornerstoneEntity));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ICourse), typeof(Course));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ICourseRecurrence), typeof(CourseRecurrence));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ICourseStudent), typeof(CourseStudent));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IDeviceEntity), typeof(DeviceEntity));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IDualBoardEntity), typeof(DualBoardEntity));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IErrorLog), typeof(ErrorLog));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IFavorite), typeof(Favorite));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IFavoritePage), typeof(FavoritePage));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ILessonScreenshot), typeof(LessonScreenshot));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IMessageCenterMessage), typeof(MessageCenterMessage));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IMobiFishEntity), typeof(MobiFishEntity));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IMobiHub), typeof(MobiHub));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IMobiKwikLearnerEntity), typeof(MobiKwikLearnerEntity));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IMobiViewEntity), typeof(MobiViewEntity));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IMobileSettings), typeof(MobileSettings));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(INcesDistrict), typeof(NcesDistrict));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(INcesSchool), typeof(NcesSchool));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IPreferences), typeof(Preferences));
            // Privilege also supplies GetStandardPrivilegeName, which AuthorizationManager uses to
            // turn StandardPrivilege values into the names it checks.
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IPrivilege), typeof(Privilege));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IProductRegistration), typeof(ProductRegistration));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IPulseHandset), typeof(PulseHandset));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IPulseReceiver), typeof(PulseReceiver));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IQuestion), typeof(Question));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IResponseChoice), typeof(ResponseChoice));
            // AuthorizationManager compares role ids, not role objects, so separate Role instances
            // for the same stored role still match as admin.
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IRole), typeof(Role));
            // AuthorizationManager does not use this mapping for its fallback: with no stored
            // settings, it builds a ServerSettings directly to read the default session timeout.
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IServerSettings), typeof(ServerSettings));
            // The Entities prefix makes the name resolve to the class in the Entities namespace
            // rather than to any other Standard in scope.
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IStandard), typeof(Entities.Standard));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IStudent), typeof(Student));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IStudentImportMap), typeof(StudentImportMap));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IStudentImportRowData), typeof(StudentImportRowData));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeacher), typeof(Teacher));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSession), typeof(TeachingSession));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionConstructedResponse), typeof(TeachingSessionConstructedResponse));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionMultipleChoiceResponse), typeof(TeachingSessionMultipleChoiceResponse));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionNumericResponse), typeof(TeachingSessionNumericResponse));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionQuestion), typeof(TeachingSessionQuestion));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionQuestionAnswer), typeof(TeachingSessionQuestionAnswer));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionShortAnswerResponse), typeof(TeachingSessionShortAnswerResponse));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionStudent), typeof(TeachingSessionStudent));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionTrueFalseResponse), typeof(TeachingSessionTrueFalseResponse));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionYesNoResponse), typeof(TeachingSessionYesNoResponse));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IUsage), typeof(Usage));
            // Users resolved here carry the Role that AuthorizationManager's privilege and admin
            // checks read.
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IUser), typeof(User));
            // As a singleton, the manager's cached server settings are shared by every caller for
            // the container's lifetime. Later edits to the stored settings are not seen unless the
            // ServerSettings setter replaces the cached object.
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IAuthorizationManager), typeof(AuthorizationManager));
        }
    }
}
