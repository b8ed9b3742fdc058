/*
 * Pairs a level for the local service with one for the online service; levels run Disabled, Low,
 * Medium, High and Critical, numbered 0 to 4.
 */
namespace AlraNia
{
    public class A2ANetworkStats
    {
        public enum level
        {
            Disabled,
            Low,
            Medium,
            High,
            Critical
        }


        public level localService;
        public level onlineService;


        public A2ANetworkStats(level localLevel, level onlineLevel)
        {
            this.localService = localLevel;
            this.onlineService = onlineLevel;
        }
    }
}
