/*
 * Describes a narrative: its bank and narrative IDs, name, reference, display bytes,
 * word-processor content and variables. It also holds a small record type carrying a variable
 * group's ID, creation time, variable count and flags.
 */
namespace garviNo.ExamViewContent
{
    public class ExamViewNarrative
    {
        public ExamViewNarrative()
        {


        }
        public int BankId { get; set; }
        public int NarrativeId { get; set; }
        public string Name { get; set; }
        public string Reference { get; set; }
        public byte fixedWidth { get; set; }
        public ExamViewVariables[] AllVariables { get; set; }
        public VariableFileGroupRecord VarGroupRecord { get; set; }
        public byte ShowOnlyOnce { get; set; }
        public WordProcessorData NarrativeWPData { get; set; }
        public string NarrativeText
        {
            get
            {
                // Reads straight through NarrativeWPData, so it throws NullReferenceException if
                // that data was never assigned.
                return NarrativeWPData.WPTextString;
            }
        }

        public bool IsDynamic
        {
            get
            {
                // Counts as dynamic only when at least one variable is present. A null array and
                // an empty array both give false.
                if (AllVariables != null)
                {
                    if (AllVariables.Length > 0)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        public bool HasBeenStyled { get; set; }
    }

    public class VariableFileGroupRecord
    {
        public VariableFileGroupRecord() { }
        public ulong GroupID { get; set; }
        public ulong CreateTime { get; set; }
        public int NumVariables { get; set; }
        public int Flags { get; set; }
    }
}
