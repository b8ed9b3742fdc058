/*
 * Settings for one tag: external and internal ids, an icon, optional included text, and flags for
 * a right-answer tooltip or a custom tooltip with its text.
 */
namespace FlowDomain
{
    public class vTagInfo
    {
        public vTagInfo()
        {
        }

        public int ExternalId { get; set; }
        
        public int InternalId { get; set; }

        public string Icon { get; set; }

        public bool IncludeText { get; set; }

        public string TextIncluded { get; set; }

        public bool IncludeRightAnswerTooltip { get; set; }

        public bool ShowCustomTooltip { get; set; }

        public string CustomTooltipText { get; set; }
    }
}
