/*
 * A table row: an ordered list of Column cells, empty when created.
 */
using System.Collections.Generic;

namespace garviNo.ExamViewContent
{
    public class Row
    {
        public Row()
        {

        }
        public List<Column> Columns = new List<Column>();
        
    }
}
