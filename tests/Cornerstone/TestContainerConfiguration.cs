/*
 * Registers in the application container the services the tests resolve, plus two IInitializable
 * types. Counter is mapped as a singleton and Stamp as a normal instance. Counter counts its
 * Initialize calls, and Stamp records whether Initialize ran, so a test can see how the container
 * initializes each kind of mapping.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Log4NetWrapper;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;

namespace Tests.Cornerstone
{
    /// <summary>
    /// Found by the container through the test assembly's DependencyInjectionConfigurationAssembly
    /// attribute, as the programs' ApplicationConfiguration classes are.
    /// </summary>
    public static class TestContainerConfiguration
    {
        public static void AddConfigurationToApplicationContainer()
        {
            // The same container instance is used by every test in the process, so these mappings
            // are shared across tests.
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ILogManager), typeof(LogManagerWrapper));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ILogEvents), typeof(LogEvents));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IMessageRouter), typeof(MessageRouter));
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ICounter), typeof(Counter));
            ApplicationContainer.Instance.RegisterTypeAsNormalInstance(typeof(IStamp), typeof(Stamp));
        }
    }

    public interface ICounter
    {
        int Initializations { get; }
    }

    public class Counter : ICounter, IInitializable
    {
        /// <summary>
        /// Goes up by one on each Initialize call. A value above 1 would mean one instance was
        /// initialized more than once.
        /// </summary>
        public int Initializations { get; private set; }

        public void Initialize()
        {
            Initializations++;
        }
    }

    public interface IStamp
    {
        bool Initialized { get; }
    }

    public class Stamp : IStamp, IInitializable
    {
        public bool Initialized { get; private set; }

        public void Initialize()
        {
            Initialized = true;
        }
    }
}
