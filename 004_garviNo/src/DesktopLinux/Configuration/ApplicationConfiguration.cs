/*
 * Fills the application-wide container in three steps run in a fixed order: shared services and
 * settings, then persistence, then the Desktop's own managers, services and application. Most
 * types are registered as singletons and a few as normal instances. The persistence classes are
 * found by reflection over the assembly that holds Role; each class is sorted into entity,
 * repository or translator by its namespace and shape rather than being listed by hand. These
 * calls only record which class answers which type, and nothing is built here.
 */
using System;
using System.Linq;
using System.Reflection;
using Cryptography;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Domain.Repositories.Mappings;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.Hibernate.NativeDatabaseSupport;
using garviNo.Cornerstone.InfrastructureUtility;
using garviNo.Cornerstone.Log4NetWrapper;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop.Annotation;
using garviNo.Desktop.DeviceManagement;
using garviNo.Desktop.SRS;
using garviNo.Desktop.StudentApplication;
using garviNo.Desktop.Support;
using garviNo.Desktop.WebClicker;
using garviNo.Device;
using garviNo.PluginFramework;
using garviNo.Starfish.Services.ServiceModel;
using garviNo.Starfish.UsageReporting;
using garviNo.SteamPunk.DesktopHost.Configuration;
using SteamPunk.HostSystemUtility;

[assembly: DependencyInjectionConfigurationAssembly]

namespace garviNo.Desktop.Configuration
{
    /// <summary>
    /// Registers what the Desktop program resolves: logging and messaging, its settings, the
    /// local SQLite database through NHibernate with the entities, repositories and translators,
    /// then the Desktop's own services and the application itself.
    /// </summary>
    public static class ApplicationConfiguration
    {
        /// <summary>
        /// Calls the three groups in order. Each group only adds registrations, so no object is
        /// created until something resolves from the container.
        /// </summary>
        public static void AddConfigurationToApplicationContainer()
        {
            AddCommonConfiguration();
            AddPersistenceConfiguration();
            AddApplicationSpecificConfiguration();
        }

        private static void AddCommonConfiguration()
        {
            // Shared services and settings used across the program; each singleton registration
            // gives the same instance to every resolve.
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ILogManager), typeof(LogManagerWrapper));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ILogEvents), typeof(LogEvents));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IMessageRouter), typeof(MessageRouter));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IHasher), typeof(Hasher));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IVideoFeed), typeof(VideoFeed));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IAnnotationManager), typeof(DesktopAnnotationManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IBitmapManager), typeof(BitmapManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IHostSettings), typeof(DesktopHostSettings));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IServiceSettings), typeof(ServiceSettings));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IInfrastructureSettings), typeof(InfrastructureSettings));
        }

        /// <summary>
        /// Each entity, repository and translator interface gets the class of the same name.
        /// </summary>
        private static void AddPersistenceConfiguration()
        {
            // The NHibernate session and database support, with SQLite as the native database.
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IPersistenceSessionFactory), typeof(HibernateSessionFactory));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IPersistenceSessionManager), typeof(DesktopSessionManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IDatabaseManager), typeof(HibernateDatabaseManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(INativeDatabaseSupport), typeof(SQLiteHibernateSupport));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IPersistenceConfiguration), typeof(CornerstonePersistenceConfiguration));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IApplicationProperties), typeof(ApplicationProperties));
            // Schema generation attributes are a normal instance, so each resolve gets its own
            // object rather than a shared one.
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(ISchemaGenerationAttributes), typeof(SchemaGenerationAttributes));

            // Every type in the assembly that holds Role is examined. IsClass filters out
            // interfaces and value types, and abstract and open generic classes are skipped
            // because they cannot be built.
            Type[] types = typeof(Role).Assembly.GetTypes();
            foreach (Type type in types.Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition))
            {
                // Looks up an implemented interface by name: for a class Course the contract is
                // ICourse, and the result is null when there is none.
                Type contract = type.GetInterface("I" + type.Name);
                // Entities are classes in Role's namespace that have an I-named interface and a
                // parameterless constructor; they are registered as normal instances, so each
                // resolve makes a new object. Because of the else-if chain, a type matched here is
                // never tried as a repository or translator.
                if (type.Namespace == typeof(Role).Namespace && contract != null && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    ApplicationContainer.Instance.RegisterTypeAsNormalInstance(contract, type);
                }
                else if (type.Namespace == typeof(IRoleRepository).Namespace && IsHibernateRepository(type))
                {
                    // Repositories are classes in IRoleRepository's namespace derived from
                    // HibernateRepository<>. Each one is registered as the singleton for every
                    // interface it implements in that namespace whose name ends in Repository, so
                    // one class may answer several contracts, and its own class name plays no
                    // part.
                    foreach (Type repository in type.GetInterfaces().Where(i => i.Namespace == typeof(IRoleRepository).Namespace && i.Name.EndsWith("Repository")))
                    {
                        ApplicationContainer.Instance.RegisterTypeAsSingleton(repository, type);
                    }
                }
                else if (type.Namespace == typeof(ICourseTranslator).Namespace && type.Name.EndsWith("Translator") && contract != null)
                {
                    ApplicationContainer.Instance.RegisterTypeAsSingleton(contract, type);
                }
            }
        }

        private static bool IsHibernateRepository(Type type)
        {
            // Starts at the base type and walks up to object, so HibernateRepository<T> may be any
            // number of levels above. For A : B with B : HibernateRepository<Role>, the second
            // step matches. Comparing generic definitions makes the check pass whatever the type
            // argument is.
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(HibernateRepository<>))
                {
                    return true;
                }
            }
            return false;
        }

        private static void AddApplicationSpecificConfiguration()
        {
            // The Desktop's managers and services, registered after persistence.
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IDatabaseService), typeof(DatabaseService));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ILicenseManager), typeof(LicenseManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IUsageLog), typeof(UsageLog));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IPluginManager), typeof(PluginManager));
            // What StartServices starts, and the teaching and course services.
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ISrsSessionController), typeof(SrsSessionController));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ISessionControlManager), typeof(SessionControlManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IWebClickerManager), typeof(WebClickerManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IHardwareDeviceManager), typeof(HardwareDeviceManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(WebSelfHost));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IDesktopStudentDataModel), typeof(DesktopStudentDataModel));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ISoftDeviceManager), typeof(SoftDeviceManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(PresenterDeviceManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IConstructedResponseSharedDisplay), typeof(ConstructedResponseSharedDisplay));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IScreenshotManager), typeof(ScreenshotManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IRemoteVideoStreamController), typeof(RemoteVideoStreamController));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IWindowLauncher), typeof(RIAWindowLauncher));
            // The transcoder is a normal instance, unlike the singletons around it, while the
            // color quantizer after it is shared.
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(garviNo.Video.IVideoTranscoder), typeof(garviNo.Video.QuadtreeTranscoder));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(garviNo.Video.IColorQuantizer), typeof(garviNo.Video.ColorQuantizer));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IServiceFactory), typeof(BasicHttpServiceFactory));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ISoftwareUpdateManager), typeof(SoftwareUpdateManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ITeachingService), typeof(TeachingServiceCore));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ICourseService), typeof(CourseServiceCore));
            // The presenter device's presenters and what they resolve.
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(garviNo.TagDetection.ITagProcessor), typeof(garviNo.TagDetection.SpectrumTagProcessor));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ISpectrumTagManager), typeof(SpectrumTagManager));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(Lightwave.Core.IMultiUserSession), typeof(Lightwave.Core.MultiUserSession));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(Lightwave.Core.Presenters.IPresenterManager), typeof(PresenterManager));
            // The rich UI pages of the main and admin windows, which the presenters send their messages to.
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IMessageReceiver), typeof(RiaHost.RiaMessageReceiver));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IExamViewReaderManager), typeof(RiaHost.ExamViewReader));
            // The application itself is registered last.
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IApplication), typeof(DesktopApplication));
        }
    }
}
