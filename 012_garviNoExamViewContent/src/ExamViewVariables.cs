/*
 * Holds one variable's numeric settings, its double value, three strings and a recalculation flag;
 * the three length properties are separate ints that nothing here keeps in step with name,
 * definition or stringValue.
 */
namespace garviNo.ExamViewContent
{
    public class ExamViewVariables
    {
        public ExamViewVariables()
        {
            
        }
		public int nameLength { get; set; }
        public int defLength { get; set; }
        public int stringLength { get; set; }
        public int varType { get; set; }
        public int algType { get; set; }
        public int format { get; set; }
        public int numDecimalPlaces { get; set; }
        public int flags { get; set; }
        public double value { get; set; }
        public string name { get; set; }
        public string definition { get; set; }
        public string stringValue { get; set; }
        public bool bRecalculate { get; set; }
    }
}
