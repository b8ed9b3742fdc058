/*
 * Keeps a persistent count of offline uses in the application's user settings and turns it into
 * tracked actions once a connection is available. Each call to handleOfflineUsage does one of two
 * things. Offline, it adds one to the stored count and saves it. Online, it replays one
 * trackAction per stored use and then resets the count to zero and saves it.
 */
using garviNo.FlowUtils.Services;

namespace garviNo.Flow.Services
{
    public class FlowStatsManager : StatsManager
    {
        public FlowStatsManager() : base()
        {
        }

        public static void handleOfflineUsage()
        {
            if (FlowBaseConfig.InternetConnectionAvailable)
            {
                int count = getOfflineUsageCount();

                if (count > 0)
                {
                    // Each stored offline use becomes one identical action. For example, a stored
                    // count of 3 sends three "Flow 2.0 Offline" actions, then resets the count to
                    // 0.
                    for (int i = 0; i < count; i++)
                        trackAction("Flow 2.0 Offline", "Flow " + StatsManager.getAppVersion());
                    resetOfflineUsageCount();
                }
            }
            else
            {
                increaseOfflineUsageCount();
            }
        }

        private static int getOfflineUsageCount()
        {
            return Properties.Settings.Default.offlineUsageCount;
        }

        private static void increaseOfflineUsageCount()
        {
            // Save is called right after each change, so the count persists between application
            // runs.
            Properties.Settings.Default.offlineUsageCount = Properties.Settings.Default.offlineUsageCount + 1;
            Properties.Settings.Default.Save();
        }

        private static void resetOfflineUsageCount()
        {
            Properties.Settings.Default.offlineUsageCount = 0;
            Properties.Settings.Default.Save();
        }
    }
}
