/*
 * Checks the shared ApplicationContainer. ICounter resolves to one instance that is initialized
 * once, and IStamp resolves to a new, uninitialized instance on every call. ILogManager resolves
 * to the log4net wrapper. An unmapped type and a mismatched singleton registration both throw
 * ArgumentException.
 */
using System;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using Xunit;

namespace Tests.Cornerstone
{
    public class ApplicationContainerTests
    {
        [Fact]
        public void ConfigurationFoundThroughTheAssemblyAttributeRegistersSingletonsAndNormalInstances()
        {
            ApplicationContainer container = ApplicationContainer.Instance;

            ICounter counter = container.ResolveConcrete<ICounter>();
            Assert.Same(counter, container.ResolveConcrete<ICounter>());
            // Initializations is read after both resolves and is still 1, so resolving the
            // singleton again does not run its initialization a second time.
            Assert.Equal(1, counter.Initializations);

            IStamp first = container.ResolveConcrete<IStamp>();
            Assert.NotSame(first, container.ResolveConcrete<IStamp>());
            // A plain instance comes back with Initialized false, unlike the singleton above.
            Assert.False(first.Initialized);

            Assert.IsType<garviNo.Cornerstone.Log4NetWrapper.LogManagerWrapper>(container.ResolveConcrete<ILogManager>());
        }

        [Fact]
        public void UnmappedAndMismatchedTypesAreRefused()
        {
            Assert.Throws<ArgumentException>(() => ApplicationContainer.Instance.ResolveConcrete<IDisposable>());
            // Registering Stamp as the singleton for ICounter is refused, so registration checks
            // the pair of types as well as resolution.
            Assert.Throws<ArgumentException>(() => ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(ICounter), typeof(Stamp)));
        }
    }
}
