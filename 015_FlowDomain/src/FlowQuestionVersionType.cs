/*
 * Question format version: Unknown is -1, Flow1 is 0, Flow2 is 1.
 */
namespace FlowDomain
{
    public enum FlowQuestionVersionType
    {
        Unknown = -1,   //!< unknown
        Flow1,          //!< Flow1.
        Flow2           //!< Flow2.
    }
}
