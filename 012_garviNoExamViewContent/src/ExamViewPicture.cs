/*
 * Holds one picture's format numbers, ideal size, alt text and three payload slots (a PDIB record,
 * a GDI+ Metafile and raw bytes), all null or zero until assigned.
 */
using System.Drawing.Imaging;

namespace garviNo.ExamViewContent
{
    public class ExamViewPicture
    {
        public ExamViewPicture()
        {
        }

        public short formatType { get; set; }
        public short formatFlags { get; set; }
        public int idealWidth { get; set; }
        public int idealHeight { get; set; }
        public long dataSize { get; set; }
        public string altText { get; set; }
        public PDIB pDIB { get; set; }
        public Metafile pMetaFile { get; set; }
        public byte[] pUnknown { get; set; }
    }
}
