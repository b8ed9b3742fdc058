/*
 * File and folder browsing service whose results arrive through callbacks, not return values.
 */
using System;

namespace garviNo.FlowUtils.Services
{
    public interface IFileUtils
    {
        void BrowseForFile(BrowseForFileConfig dialogConfig, Action<string> callback);
        void BrowseForFolder(BrowseForFileConfig dialogConfig, Action<BrowseForFileResponseObj> callback);
    }
}
