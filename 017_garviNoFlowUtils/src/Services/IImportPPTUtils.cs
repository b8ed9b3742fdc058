using System;
using System.Collections.Generic;
using FlowDomain;

namespace garviNo.FlowUtils.Services
{
    /// <summary>
    ///  Service to manage the import of PPT files.
    /// </summary>
    public interface IImportPPTUtils
    {
        /// <summary>
        /// Gets the import PPT capabilities.
        /// </summary>
        /// <returns></returns>
        List<FlowCapabilities> GetImportPPTCapabilities();

        /// <summary>
        /// Imports the content of the specified ppt as a Test Generator exam.
        /// </summary>
        void ImportFromPPT(string filePath, Action<FlowTestDefinition> OkCallback, Action<FlowErrorCodes> KoCallback, bool includeUntaggedSlides=true);

    }
}
