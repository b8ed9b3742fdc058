/*
 * Three string constants, each with a value equal to its own field name.
 */
namespace garviNo.Starfish.UsageReporting
{
    public static class UsageContext
    {
        public const string SESSIONID = "SESSIONID";
        public const string LICENSE = "LICENSE";
        public const string PLUGIN = "PLUGIN";
    }
}
