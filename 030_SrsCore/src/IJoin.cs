#region Using directives


#endregion

namespace Srs.Core
{
    /// <summary>
    /// Join implements this interface, and its ToString shows both values.
    /// </summary>
    public interface IJoin
    {
        /// <summary>
        /// Gets or sets the table ID
        /// </summary>
        string JoinId { get; set; }

        /// <summary>
        /// Gets or sets the table name
        /// </summary>
        string Name { get; set; }
    }
}
