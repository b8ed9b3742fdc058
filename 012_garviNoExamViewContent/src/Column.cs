/*
 * Holds one table cell's plain text, an optional styled form, its merge flag and its index within
 * the row.
 */
namespace garviNo.ExamViewContent
{
    public class Column
    {
        string text = null;
        string styledText = null;

        public Column()
        {

        }

        public CellRecord Info { get; set; }

        public string Text
        {
            get
            {
                return text;
            }
            internal set
            {
                text = value;
            }
        }

        public string StyledText
        {
            // Returns Text until a styled value is set. Assigning null brings back that fallback.
            get { return styledText == null ? Text : styledText; }
            set
            {
                styledText = value;
            }
        }

        public bool isRowMerged { get; set; }
        public int CellIndex { get; set; }

    }
}
