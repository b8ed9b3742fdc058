/*
 * Makes sure ApplicationContainer.Instance maps ILogManager and IMessageRouter before any device
 * class resolves them. A mapping that already exists is left in place, which is why a test that
 * registers its own router keeps it.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Log4NetWrapper;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;

namespace Tests.Devices
{
    /// <summary>Registers what the device classes resolve from the container (logging, router).</summary>
    internal static class DeviceTestContainer
    {
        private static readonly object sync = new object();

        public static void Ensure()
        {
            // The lock makes each check and its registration one step when tests call Ensure at
            // the same time.
            lock (sync)
            {
                var c = ApplicationContainer.Instance;
                if (!IsMapped<ILogManager>())
                {
                    c.RegisterTypeAsSingleton(typeof(ILogManager), typeof(LogManagerWrapper));
                }
                if (!IsMapped<IMessageRouter>())
                {
                    c.RegisterTypeAsSingleton(typeof(IMessageRouter), typeof(MessageRouter));
                }
            }
        }

        /// <summary>
        /// A type counts as mapped when resolving it gives a non-null object; the ArgumentException
        /// the container throws for an unmapped type is read as false.
        /// </summary>
        private static bool IsMapped<T>()
        {
            try
            {
                return ApplicationContainer.Instance.ResolveConcrete<T>() != null;
            }
            catch (System.ArgumentException)
            {
                return false;
            }
        }
    }
}
