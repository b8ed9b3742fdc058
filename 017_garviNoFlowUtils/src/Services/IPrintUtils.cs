using System.Collections.Generic;

namespace garviNo.FlowUtils.Services
{
    /// <summary>
    /// Service to manage the print of files.
    /// </summary>
    public interface IPrintUtils
    {
        /// <summary>
        /// Gets the print capabilities.
        /// </summary>
        /// <returns></returns>
        List<FlowCapabilities> GetPrintCapabilities();

        /// <summary>
        /// Prints the specifed file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        void PrintFile(string filePath);
        /// <summary>
        /// Previews the file. MAC OS
        /// </summary>
        /// <param name="filePath">The file path.</param>
        void PreviewFile(string filePath);
    }
}
