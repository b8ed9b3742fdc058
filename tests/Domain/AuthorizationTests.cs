/*
 * Signs in as the default admin against a fresh SQLite file. The constructor points persistence at
 * a new file, configures SQLite and generates the schema, which seeds the admin. Dispose ends the
 * session before deleting the file. Every authorization call runs inside Work's read-and-write
 * transaction.
 */
using System;
using System.IO;
using System.Security;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.DomainLibrary;
using Tests.Persistence;
using Xunit;

namespace Tests.Domain
{
    /// <summary>
    /// Signing in against a new SQLite database, whose schema generation seeds the default admin
    /// user with a hashed password.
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
            // Ends the current session before the file it was using is deleted.
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().KillCurrentSession();
            File.Delete(file);
        }

        private static void Work(SessionWork.DoTransactedWork work)
        {
            // Each call gets its own read-and-write transaction, so the sign-in and each demand
            // below run separately.
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, work);
        }

        [Fact]
        public void DefaultAdminSignsInWithItsPasswordAndPassesOnlyTheDemandsItsRoleMeets()
        {
            IAuthorizationManager auth = ApplicationContainer.Instance.ResolveConcrete<IAuthorizationManager>();
            Guid refused = Guid.Empty, session = Guid.Empty;
            Work(s =>
            {
                refused = auth.Authorize("admin", "wrong");
                session = auth.Authorize("admin", "admin");
            });
            // A wrong password yields Guid.Empty, and the right one yields a session id that the
            // demands below take.
            Assert.Equal(Guid.Empty, refused);
            Assert.NotEqual(Guid.Empty, session);

            Work(s => auth.DemandAdminUser(session));
            // The admin passes the admin demand, but a privilege no role grants still throws
            // SecurityException.
            Work(s => Assert.Throws<SecurityException>(() => auth.DemandPrivileges(session, "NoSuchPrivilege")));
        }
    }
}
