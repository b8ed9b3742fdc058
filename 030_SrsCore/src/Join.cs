#region Using directives


#endregion

namespace Srs.Core
{
    public class Join : IJoin
    {
        public Join()
        {
        }

        /// <summary>
        /// Gets or sets the table ID
        /// </summary>
        public string JoinId { get; set; }

        /// <summary>
        /// Gets or sets the table name
        /// </summary>
        public string Name { get; set; }

        public override string ToString()
        {
            // For example, JoinId "7" and Name "Period 2" give "Join: JoinId = [7] Name = [Period
            // 2]".
            return string.Format("Join: JoinId = [{0}] Name = [{1}]", JoinId, Name);
        }
    }
}
