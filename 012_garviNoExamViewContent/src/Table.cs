/*
 * A table: an ordered list of rows of cells, plus a TableRecord with table information.
 */
using System.Collections.Generic;

namespace garviNo.ExamViewContent
{
    public class Table
    {
        public Table()
        {

        }
        public List<Row> Rows = new List<Row>();
        public TableRecord Info { get; set; }
    }
}
