using System;
using System.Globalization;
using System.Resources;
using garviNo.Cornerstone.Configuration;

namespace FlowDomain
{
    /// <summary>
    /// One answer choice with its count, correctness and type, as shown in answer statistics.
    /// </summary>
    public class FlowAnswerStat
    {
        private string _choice;
        private int _choiceCount;
        private bool _choiceIsRight;
        private int _choiceType;
        private ResourceManager rm;

        public FlowAnswerStat()
        {
            // Resolved from the application container at construction, so the container must be
            // set up before any instance is made.
            rm = ApplicationContainer.Instance.ResolveConcrete<ResourceManager>();
        }

        public string choice
        {
            get { return _choice; }
            set { _choice = value; }
        }

        public int choiceCount
        {
            get { return _choiceCount; }
            set { _choiceCount = value; }
        }

        public bool choiceIsRight
        {
            get { return _choiceIsRight; }
            set { _choiceIsRight = value; }
        }

        public int choiceType
        {
            get { return _choiceType; }
            set { _choiceType = value; }
        }

        public double TimeSeconds { get; set; }

        public string choiceName
        {
            get
            {
                // For this type the stored choice is parsed as an invariant-culture number and
                // reformatted for the UI culture, e.g. "2.5" becomes "2,5" in a comma-decimal
                // culture; text that does not parse, such as a letter label, shows as it is.
                if (choiceType == (int) garviNo.Cornerstone.Domain.Entities.QuestionType.MultipleSelect)
                {
                    string tempChoice = "0";

                    try
                    {
                        tempChoice = double.Parse(_choice, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentUICulture);
                    }
                    catch (Exception)
                    {
                        tempChoice = _choice;
                    }

                    return tempChoice;
                }

                // Throws if _choice is null.
                return _choice.ToString();
            }
        }
    }
}
