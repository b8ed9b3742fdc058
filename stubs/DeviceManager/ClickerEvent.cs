// Stand-in for the Device Manager (clicker receiver service): one join or vote a clicker sent.
namespace DeviceManagerStandIn
{
    /// <summary>A join or a vote from one clicker, as the receiver reports it.</summary>
    public class ClickerEvent
    {
        /// <summary>Receiver serial of the clicker; reported with a two-character prefix, as receivers do.</summary>
        public string Serial { get; set; }
        public string PadId { get; set; }
        public string StudentId { get; set; }
        /// <summary>Clicker kind as the receiver names it (prs, cps, cps ir, response_card, cpsrf).</summary>
        public string Type { get; set; }
        /// <summary>For votes: the answer; for joins: empty.</summary>
        public string Vote { get; set; }
        public int QuestionNumber { get; set; }
        public int Version { get; set; }
        /// <summary>For joins: JOIN, PING or CONFIRMATION.</summary>
        public string JoinType { get; set; }
    }
}
