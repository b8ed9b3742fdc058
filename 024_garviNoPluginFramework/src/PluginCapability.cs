/*
 * Operations a plugin advertises; PluginManager checks SyncRoster before syncing rosters.
 */
namespace garviNo.PluginFramework
{
	public enum PluginCapability
	{
		ImportRoster,
		DownloadTest,
		UploadTest,
		SyncRoster,
		SyncTest,
	}
}
