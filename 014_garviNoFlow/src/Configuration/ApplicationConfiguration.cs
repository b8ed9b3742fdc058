/*
 * Fills the shared ApplicationContainer.Instance with type mappings at startup.
 * AddConfigurationToApplicationContainer is the only public entry point, and it runs four private
 * steps in a fixed order. The first step maps IServerSettings and fourteen domain entity types to
 * themselves as normal instances. The second gives IEntity and each of those entity types a
 * FlowBaseMemoryRepository singleton behind IFlowBaseRepository. The third adds singletons for
 * logging, message routing, hashing and the video feed, and the last adds the application and the
 * notification center and maps the video feed again.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Log4NetWrapper;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;
using garviNo.Flow.Services;
using FlowDomain;
using FlowDomainDTO;
using Cryptography;

namespace garviNo.Flow.Configuration
{
	public static class ApplicationConfiguration
	{
		/// <summary>
		/// Every call adds to the same process-wide container, so running this method a second time
		/// repeats every registration.
		/// </summary>
		public static void AddConfigurationToApplicationContainer()
		{
			AddCornerstoneCommonConfiguration();
			AddCornerstoneHibernateConfiguration();
			AddClassroomCommonConfiguration();
			AddApplicationSpecificConfiguration();
		}

		/// <summary>
		/// Registers service singletons; IVideoFeed is mapped to VideoFeed here and again, with the
		/// same types, in AddApplicationSpecificConfiguration.
		/// </summary>
		private static void AddClassroomCommonConfiguration()
		{
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof (ILogManager), typeof (LogManagerWrapper));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof (ILogEvents), typeof (LogEvents));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof (IMessageRouter), typeof (MessageRouter));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof (IHasher), typeof (Hasher));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IVideoFeed), typeof(VideoFeed));
		}

		/// <summary>
		/// Each entity is registered as its own concrete type through RegisterTypeAsNormalInstance,
		/// not as a singleton. Every entity type listed here also has a repository mapping in
		/// AddCornerstoneHibernateConfiguration, so a new entity type goes into both lists to keep
		/// them matched.
		/// </summary>
		private static void AddCornerstoneCommonConfiguration()
		{
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof (IServerSettings), typeof (ServerSettings));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof (FlowSession), typeof (FlowSession));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof (FlowParticipant), typeof (FlowParticipant));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof (FlowStudent), typeof(FlowStudent));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowDevice), typeof(FlowDevice));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowDeviceInfo), typeof(FlowDeviceInfo));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowQuestion), typeof(FlowQuestion));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowAnswer), typeof(FlowAnswer));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowResponse), typeof(FlowResponse));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowTestModel), typeof(FlowTestModel));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowTestDefinition), typeof(FlowTestDefinition));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowQuestionDefinition), typeof(FlowQuestionDefinition));	
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowHomework), typeof(FlowHomework));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(FlowHWServerUploadResponse), typeof(FlowHWServerUploadResponse));
			ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(LicenseInfo), typeof(LicenseInfo));
		}

		/// <summary>
		/// Maps each repository interface to the FlowBaseMemoryRepository of the same entity type,
		/// as one singleton per closed generic type. For example,
		/// IFlowBaseRepository&lt;FlowSession&gt; and IFlowBaseRepository&lt;FlowDevice&gt; are
		/// separate registrations.
		/// </summary>
		private static void AddCornerstoneHibernateConfiguration()
		{
			// IFlowBaseRepository<IEntity> is a distinct closed type, so this mapping does not
			// stand in for any of the entity-specific interfaces below.
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof (IFlowBaseRepository<IEntity>),
			                                                      typeof (FlowBaseMemoryRepository<IEntity>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof (IFlowBaseRepository<FlowSession>),
																  typeof(FlowBaseMemoryRepository<FlowSession>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowDevice>),
																  typeof(FlowBaseMemoryRepository<FlowDevice>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowDeviceInfo>),
																  typeof(FlowBaseMemoryRepository<FlowDeviceInfo>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowParticipant>),
																  typeof(FlowBaseMemoryRepository<FlowParticipant>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowStudent>),
																  typeof(FlowBaseMemoryRepository<FlowStudent>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowQuestion>),
																  typeof(FlowBaseMemoryRepository<FlowQuestion>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowAnswer>),
																  typeof(FlowBaseMemoryRepository<FlowAnswer>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowResponse>),
																  typeof(FlowBaseMemoryRepository<FlowResponse>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowTestModel>),
																  typeof(FlowBaseMemoryRepository<FlowTestModel>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowTestDefinition>),
																  typeof(FlowBaseMemoryRepository<FlowTestDefinition>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowQuestionDefinition>),
																  typeof(FlowBaseMemoryRepository<FlowQuestionDefinition>));
			
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowHomework>),
																  typeof(FlowBaseMemoryRepository<FlowHomework>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<FlowHWServerUploadResponse>),
																  typeof(FlowBaseMemoryRepository<FlowHWServerUploadResponse>));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFlowBaseRepository<LicenseInfo>), typeof(FlowBaseMemoryRepository<LicenseInfo>));
		}
		
		/// <summary>
		/// Maps IApplication to FlowApplication and INotificationCenter to FlowNotificationCenter
		/// as singletons, and repeats the IVideoFeed mapping from AddClassroomCommonConfiguration.
		/// </summary>
		private static void AddApplicationSpecificConfiguration()
		{
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof (IApplication), typeof (FlowApplication));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(INotificationCenter), typeof(FlowNotificationCenter));
			ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IVideoFeed), typeof(VideoFeed));
		}
	}
}
