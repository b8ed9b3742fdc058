using FlowDomain;

namespace garviNo.Flow.Services
{
    /// <summary>
    /// The client for an LMS reached through the module's own web API (server choice 5). The module
    /// answers the same login, course, roster and grade calls as the Moodle plug-in, so only the
    /// kind of server it reports differs.
    /// </summary>
    internal class LMSClientAPI : LMSClientMoodle
    {
        private readonly LMSClientType apiServerType;

        public LMSClientAPI(int serverType)
            : base(serverType)
        {
            apiServerType = (LMSClientType)serverType;
        }

        public override LMSClientType getServerType()
        {
            return apiServerType;
        }
    }
}
