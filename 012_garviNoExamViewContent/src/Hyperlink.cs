/*
 * Two plain holders: a point with 64-bit long coordinates, and a link's display text, URL text,
 * colour and style words stored as unsigned 64-bit values, all default until set.
 */
namespace garviNo.ExamViewContent
{
    public class Win32Point
    {
        public Win32Point() { }

        public long X { get; set; }
        public long Y { get; set; }
    }

    public class ExamViewHypelink
    {
        public ExamViewHypelink()
        {
        }

        public string DisplayText { get; set; }
        public string UrlText { get; set; }
        public ulong Displaycolor { get; set; }
        public ulong AddStyles { get; set; }
        public ulong DeleteStyles { get; set; }
        public int NewWindow { get; set; }
        public ulong Reserved { get; set; }
    }
}
