/*
 * Groups two nested enums, the Office application and the Office release, where None is -1 so
 * Office97 starts at 0.
 */
namespace FlowDomain
{
    public static class FlowCommonElements
    {
        public enum FlowOfficeComponent
        {
            Word,
            Excel,
            PowerPoint,
            Outlook
        }

        public enum FlowOfficeVersion
        {
            None = -1,
            Office97,
            Office2003,
            Office2007,
            Office2010,
            Office2013
        }
    }
}
