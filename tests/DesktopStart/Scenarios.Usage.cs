/*
 * Two usage-statistics scenarios. Consent writes a fully filled product registration, reusing the
 * first stored one or creating one when none exists, and sets from its argument whether statistics
 * may be collected. Usages prints, on one line, the distinct detail keys of all stored usage rows
 * in sorted order. StandardTestFile relies on the registration that Consent leaves behind.
 */
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>Consent:True|False — the product registration is stored, allowing statistics or not.</summary>
        public static void Consent(string allow)
        {
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, s =>
            {
                IProductRegistrationRepository registrations = ApplicationContainer.Instance.ResolveConcrete<IProductRegistrationRepository>();
                // Reusing the first registration means repeated runs update one row instead of
                // adding more.
                IProductRegistration registration = registrations.GetAll().FirstOrDefault() ?? registrations.Create();
                registration.FirstName = "Ada";
                registration.LastName = "Lane";
                registration.Email = "ada@example.org";
                registration.Country = "Canada";
                registration.Institution = "North School";
                registration.Address1 = "1 Main Street";
                registration.City = "Regina";
                registration.PostalCode = "S4P 3Y2";
                // bool.Parse accepts "True" or "False" in any letter case and throws on any other
                // text, which aborts the transaction body.
                registration.AllowStatisticsCollection = bool.Parse(allow);
                registrations.Save(registration);
            });
        }

        /// <summary>Usages — the detail keys of the usage rows in the program's database.</summary>
        public static void Usages(string argument)
        {
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, s =>
            {
                // Distinct and OrderBy make the line independent of how many rows share a key and
                // of the order in which rows are stored.
                Program.Print("usages", string.Join(",", ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>().GetAll().Select(u => u.DetailKey).Distinct().OrderBy(k => k)));
            });
        }
    }
}
