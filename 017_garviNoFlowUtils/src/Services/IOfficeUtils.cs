using System.Collections.Generic;
using System.Linq;
using FlowDomain;
using static FlowDomain.FlowCommonElements;

namespace garviNo.FlowUtils.Services
{
    /// <summary>
    /// Service to manage the Microsoft office suite resources.
    /// </summary>
    public interface IOfficeUtils
    {
        /// <summary>
        /// Reports which Office version is installed for one component.
        /// </summary>
        FlowOfficeVersion GetOfficeVersion(FlowOfficeComponent component);
        /// <summary>
        /// Lists the FlowCapabilities this Office implementation supports. The comments on the enum
        /// mark some of them as Windows-only.
        /// </summary>
        List<FlowCapabilities> GetOfficeCapabilities();

        /// <summary>
        /// Loads the content from a PowerPoint file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns></returns>
        FlowTestDefinition LoadPowerpointFile(string filename, bool includeUntaggedSlides);

        /// <summary>
        /// Loads the content from a PowerPoint file with the given image resolution.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="imageWidth">Width of the image.</param>
        /// <param name="imageHeight">Height of the image.</param>
        /// <returns></returns>
        FlowTestDefinition LoadPowerpointFile(string filename, int imageWidth, int imageHeight, bool includeUntaggedSlides);

        /// <summary>
        /// Draw a window containing a source (ppt, doc, xls, etc..)
        /// </summary>
        /// <param name="src">The source.</param>
        void SetForegroudWidowActiveAplication(string src);

        /// <summary>
        /// Turns Office security warnings off or on during automation. GetValueOfficeSecurityAdvise
        /// reads back the current setting.
        /// </summary>
        void DisableOfficeSecurityAdvise(bool DisableOfficeWarnings);

        bool GetValueOfficeSecurityAdvise();

        /// <summary>
        /// Sets the temporary.
        /// </summary>
        /// <param name="temp_folder">The temporary_folder.</param>
        void SetTempFolder(string temp_folder);
    }
}
