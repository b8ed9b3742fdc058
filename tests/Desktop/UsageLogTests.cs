using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Repositories;
using garviNo.Starfish.UsageReporting;
using Tests.Persistence;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>035 UsageLog on the in-memory store: rows are kept only with the registration's consent.</summary>
    [Collection("Container")]
    public class UsageLogTests
    {
        public UsageLogTests()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            PersistenceSetup.RegisterCommon();
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionFactory), typeof(MemoryPersistenceSessionFactory));
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionManager), typeof(DesktopSessionManager));
            c.RegisterTypeAsSingleton(typeof(IDatabaseManager), typeof(garviNo.Cornerstone.Repositories.MemoryDatabaseManager));
            PersistenceSetup.RegisterRepositories(typeof(MemoryRepository<>));
        }

        [Fact]
        public void UsageIsStoredOnlyWhenTheRegistrationAllowsStatistics()
        {
            IUsageRepository usages = ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>();
            IProductRegistrationRepository registrations = ApplicationContainer.Instance.ResolveConcrete<IProductRegistrationRepository>();
            foreach (IProductRegistration old in registrations.GetAll().ToList())
            {
                registrations.Delete(old);
            }
            int before = usages.GetAll().Count();

            IProductRegistration registration = registrations.Create();
            registration.FirstName = "Ada";
            registration.LastName = "Lane";
            registration.Email = "ada@example.org";
            registration.Country = "Canada";
            registration.Institution = "North School";
            registration.Address1 = "1 Main Street";
            registration.City = "Regina";
            registration.PostalCode = "S4P 3Y2";
            registration.AllowStatisticsCollection = false;
            registrations.Save(registration);
            new UsageLog().Add(usages.Create("SESSIONID", "1", "SESSION_START", "now"));
            Assert.Equal(before, usages.GetAll().Count());

            registration.AllowStatisticsCollection = true;
            registrations.Save(registration);
            new UsageLog().Add(usages.Create("SESSIONID", "2", "SESSION_START", "later"));
            Assert.Equal(before + 1, usages.GetAll().Count());
        }
    }
}
