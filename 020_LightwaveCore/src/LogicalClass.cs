namespace Lightwave.Core
{
    /// <summary>
    /// A logical class that on the Lightwave
    /// </summary>
    public class LogicalClass
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public LogicalClass() { }

        /// <summary>
        /// Get/Set the class name
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// Get/Set the class period
        /// </summary>
        public string Period { get; set; }

        /// <summary>
        /// Get/Set the class time
        /// </summary>
        public string Time { get; set; }
    }
}
