/*
 * Identifies the learning management system kind, with Unknown as the default zero value.
 */
namespace FlowDomain
{
    public enum LMSClientType
    {
        Unknown,
        Moodle,
        BlackBoard,
        Canvas,
        D2L,
        EpsModule
    }
}
