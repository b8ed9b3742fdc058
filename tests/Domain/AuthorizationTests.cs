using System;
using System.IO;
using System.Security;
using garviNo.Cornerstone.Configuration;
using Cryptography;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using Tests.Persistence;
using Xunit;

namespace Tests.Domain
{
    /// <summary>
    /// Signing in against a new SQLite database, whose schema generation seeds the default admin
    /// user with a hashed password drawn at random.
    /// </summary>
    [Collection("Container")]
    public class AuthorizationTests : IDisposable
    {
        private readonly string file = PersistenceSetup.NewDatabaseFile();

        public AuthorizationTests()
        {
            PersistenceSetup.RegisterHibernate(file);
            ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IAuthorizationManager), typeof(AuthorizationManager));
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionFactory>().Configure(PersistenceScheme.Sqlite);
            ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().GenerateSchema(false);
        }

        public void Dispose()
        {
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().KillCurrentSession();
            File.Delete(file);
        }

        private static void Work(SessionWork.DoTransactedWork work)
        {
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, work);
        }

        [Fact]
        public void DefaultAdminSignsInOnlyWithThePasswordChosenForItAndPassesOnlyTheDemandsItsRoleMeets()
        {
            IAuthorizationManager auth = ApplicationContainer.Instance.ResolveConcrete<IAuthorizationManager>();
            Guid refused = Guid.Empty, nameAsPassword = Guid.Empty, session = Guid.Empty;
            Work(s =>
            {
                refused = auth.Authorize("admin", "wrong");
                nameAsPassword = auth.Authorize("admin", "admin");
                // The password the administrator then chooses signs in.
                IUserRepository users = ApplicationContainer.Instance.ResolveConcrete<IUserRepository>();
                IUser admin = users.GetByUsername("admin");
                admin.PasswordHash = ApplicationContainer.Instance.ResolveConcrete<IHasher>().HashPassword("chosen");
                users.Save(admin);
            });
            Work(s => session = auth.Authorize("admin", "chosen"));
            Assert.Equal(Guid.Empty, refused);
            Assert.Equal(Guid.Empty, nameAsPassword);
            Assert.NotEqual(Guid.Empty, session);

            Work(s => auth.DemandAdminUser(session));
            Work(s => Assert.Throws<SecurityException>(() => auth.DemandPrivileges(session, "NoSuchPrivilege")));
        }
    }
}
