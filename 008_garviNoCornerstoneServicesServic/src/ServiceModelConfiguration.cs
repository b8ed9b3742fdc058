/*
 * Registers one concrete translator class for each translator interface with the shared
 * ApplicationContainer.Instance, and writes nothing else. The assembly attribute below lets the
 * container find the static registration method and call it. After that call, code that asks the
 * container for a translator interface gets the class paired with it here. The method must run
 * before any translator is resolved, or the container holds no mapping for that interface.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Services.ServiceModel.Starfish;

// ApplicationContainer.Reconfigure runs the registration methods of assemblies marked so.
[assembly: DependencyInjectionConfigurationAssembly]

namespace garviNo.Cornerstone.Services.ServiceModel
{
    /// <summary>
    /// Maps each translator interface to its translator. Translators carry per-use flags
    /// (ReferenceOnly, IncludeStudentResponses...), so every resolve builds a new one.
    /// </summary>
    public static class ServiceModelConfiguration
    {
        /// <summary>
        /// Takes no arguments and returns nothing; every effect lands on the singleton container.
        /// It pairs each interface with exactly one class, so each interface appears on only one
        /// line. A new translator needs its own line here, or the container cannot resolve its
        /// interface.
        /// </summary>
        public static void AddTypeRegistrationsToApplicationContainer()
        {
            // Both arguments are plain System.Type values, so the compiler cannot check that the
            // second type implements the first; a mismatched pair compiles and only goes wrong
            // once the container uses it.
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IApplicationPropertiesTranslator), typeof(ApplicationPropertiesTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IAnswerKeyTranslator), typeof(AnswerKeyTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IAuthSessionTranslator), typeof(AuthSessionTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ICourseRecurrenceTranslator), typeof(CourseRecurrenceTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ICourseStudentTranslator), typeof(CourseStudentTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ICourseTranslator), typeof(CourseTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IFavoritePageTranslator), typeof(FavoritePageTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IFavoriteTranslator), typeof(FavoriteTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ILessonScreenshotTranslator), typeof(LessonScreenshotTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IMobileSettingsTranslator), typeof(MobileSettingsTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IPrivilegeTranslator), typeof(PrivilegeTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IProductRegistrationTranslator), typeof(ProductRegistrationTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IQuestionTranslator), typeof(QuestionTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IResponseChoiceTranslator), typeof(ResponseChoiceTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IRoleTranslator), typeof(RoleTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IServerSettingsTranslator), typeof(ServerSettingsTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IStandardTranslator), typeof(StandardTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IStudentImportMapTranslator), typeof(StudentImportMapTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IStudentTranslator), typeof(StudentTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeacherTranslator), typeof(TeacherTranslator));
            // Each kind of teaching-session response gets its own interface and translator:
            // constructed, multiple choice, numeric, short answer, true/false and yes/no. A caller
            // therefore resolves the interface for the exact response kind it holds, not a shared
            // response translator.
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionConstructedResponseTranslator), typeof(TeachingSessionConstructedResponseTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionMultipleChoiceResponseTranslator), typeof(TeachingSessionMultipleChoiceResponseTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionNumericResponseTranslator), typeof(TeachingSessionNumericResponseTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionQuestionAnswerTranslator), typeof(TeachingSessionQuestionAnswerTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionQuestionTranslator), typeof(TeachingSessionQuestionTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionShortAnswerResponseTranslator), typeof(TeachingSessionShortAnswerResponseTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionStudentTranslator), typeof(TeachingSessionStudentTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionTranslator), typeof(TeachingSessionTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionTrueFalseResponseTranslator), typeof(TeachingSessionTrueFalseResponseTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ITeachingSessionYesNoResponseTranslator), typeof(TeachingSessionYesNoResponseTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IUserTranslator), typeof(UserTranslator));
            // The error log and the district and school translators follow the same pattern as the
            // lines above.
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IErrorLogTranslator), typeof(ErrorLogTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(INcesDistrictTranslator), typeof(NcesDistrictTranslator));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(INcesSchoolTranslator), typeof(NcesSchoolTranslator));
        }
    }
}
