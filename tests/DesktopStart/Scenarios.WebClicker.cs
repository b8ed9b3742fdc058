using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// SessionCode:N — waits up to N seconds for the session code the program downloads from the web
        /// clicker service at its WebClickerUri and stores; prints it with the machine fingerprint.
        /// </summary>
        public static void SessionCode(string seconds)
        {
            string code = null;
            for (int i = 0; i < int.Parse(seconds) * 5 && string.IsNullOrEmpty(code); i++)
            {
                Program.RunLoop(0.2);
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, session =>
                {
                    code = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().GetMobileSettings().SessionCode;
                });
            }
            Program.Print("sessioncode", code);
            Program.Print("fingerprint", ApplicationContainer.Instance.ResolveConcrete<IFingerprint>().FingerprintValue);
        }
    }
}
