/*
 * One word-cloud entry: its text, a double weight and whether it counts as correct, all unset by
 * default.
 */
namespace FlowDomain
{
    public class WordCloudStat
    {
        public WordCloudStat()
        {
        }

        public string text
        {
            get;
            set;
        }

        public double weight
        {
            get;
            set;
        }

        public bool isCorrect
        {
            get;
            set;
        }
    }
}
