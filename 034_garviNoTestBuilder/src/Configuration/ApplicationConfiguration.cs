/*
 * Fills the shared ApplicationContainer with every mapping the test builder resolves at run time,
 * all through the single public entry AddConfigurationToApplicationContainer. It registers twelve
 * flow domain types to themselves with RegisterTypeAsNormalInstance. It binds a repository
 * interface for each of those types, and one for IEntity, to the matching FlowBaseMemoryRepository
 * as a singleton. It adds five logging, messaging, hashing and video services as singletons, and
 * finally maps IApplication to TBApplication. No two groups register the same key, so the four
 * helpers could run in any order without one replacing another's mapping.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Log4NetWrapper;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;
using Cryptography;
using FlowDomain;
using FlowDomainDTO;

namespace garviNo.TestBuilder.Configuration
{
    /// <summary>
    /// Holds no state of its own; every call writes straight into ApplicationContainer.Instance.
    /// </summary>
    public static class ApplicationConfiguration
    {
        /// <summary>
        /// Run during start-up, before any code asks the container for these types; calling it
        /// again repeats every registration on the same container instance.
        /// </summary>
        public static void AddConfigurationToApplicationContainer()
        {
            AddCornerstoneCommonConfiguration();
            AddCornerstoneHibernateConfiguration();
            AddClassroomCommonConfiguration();
            AddApplicationSpecificConfiguration();
        }



        /// <summary>
        /// Registers the interfaces for logging, log events, message routing, hashing and the video
        /// feed, each through RegisterTypeAsSingleton rather than the normal-instance call used for
        /// the domain types.
        /// </summary>
        private static void AddClassroomCommonConfiguration()
        {
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ILogManager), typeof(LogManagerWrapper));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ILogEvents), typeof(LogEvents));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IMessageRouter), typeof(MessageRouter));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IHasher), typeof(Hasher));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IVideoFeed), typeof(VideoFeed));
        }

        /// <summary>
        /// Registers each of the twelve flow domain classes to itself, so the concrete class is its
        /// own lookup key. The list matches one for one the entity types given repositories in
        /// AddCornerstoneHibernateConfiguration.
        /// </summary>
        private static void AddCornerstoneCommonConfiguration()
        {
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowSession), typeof(FlowSession));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowParticipant), typeof(FlowParticipant));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowStudent), typeof(FlowStudent));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowDevice), typeof(FlowDevice));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowQuestion), typeof(FlowQuestion));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowAnswer), typeof(FlowAnswer));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowResponse), typeof(FlowResponse));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowTestModel), typeof(FlowTestModel));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowTestDefinition), typeof(FlowTestDefinition));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowQuestionDefinition), typeof(FlowQuestionDefinition));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowHomework), typeof(FlowHomework));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowHWServerUploadResponse), typeof(FlowHWServerUploadResponse));
        }

        /// <summary>
        /// Binds the generic repository interface, closed over each entity type, to
        /// FlowBaseMemoryRepository closed over that same type; every binding here points at the
        /// in-memory implementation.
        /// </summary>
        private static void AddCornerstoneHibernateConfiguration()
        {
            // The IEntity binding is a key of its own: a request for
            // IFlowBaseRepository<FlowSession> is served by the FlowSession entry below, not by
            // this one.
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<IEntity>), typeof(FlowBaseMemoryRepository<IEntity>));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowSession>), typeof(FlowBaseMemoryRepository<FlowSession>));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowDevice>), typeof(FlowBaseMemoryRepository<FlowDevice>));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowParticipant>), typeof(FlowBaseMemoryRepository<FlowParticipant>));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowStudent>), typeof(FlowBaseMemoryRepository<FlowStudent>));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowQuestion>), typeof(FlowBaseMemoryRepository<FlowQuestion>));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowAnswer>), typeof(FlowBaseMemoryRepository<FlowAnswer>));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowResponse>), typeof(FlowBaseMemoryRepository<FlowResponse>));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowTestModel>), typeof(FlowBaseMemoryRepository<FlowTestModel>));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowTestDefinition>), typeof(FlowBaseMemoryRepository<FlowTestDefinition>));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowQuestionDefinition>), typeof(FlowBaseMemoryRepository<FlowQuestionDefinition>));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowHomework>), typeof(FlowBaseMemoryRepository<FlowHomework>));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowHWServerUploadResponse>), typeof(FlowBaseMemoryRepository<FlowHWServerUploadResponse>));

        }

        private static void AddApplicationSpecificConfiguration()
        {
            // The only application-specific entry, resolved through IApplication.
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IApplication), typeof(TBApplication));
        }
    }
}
