/*
 * Maps a licensed module to a one-letter code. The License property sits beside this mapping on
 * the class.
 */
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.DomainLibrary
{
    public class BaseSerialKeyCryptography
    {
        public CornerstoneLicense License { get; set; }

        /// <summary>
        /// Each listed module maps to its own letter. A module that isn't listed, including any
        /// value added to LicensedModule later, falls to the default case and returns an empty
        /// string.
        /// </summary>
        protected string GetModuleCode(LicensedModule module)
        {
            string moduleCode = string.Empty;

            switch (module)
            {
                case LicensedModule.AngelLMS:
                    moduleCode = "A";
                    break;
                case LicensedModule.API:
                    moduleCode = "P";
                    break;
                case LicensedModule.ContentAndAssessmentDistribution:
                    moduleCode = "M";
                    break;
                case LicensedModule.BlackboardLMS:
                    moduleCode = "B";
                    break;
                case LicensedModule.Administration:
                    moduleCode = "C";
                    break;
                case LicensedModule.ReportsAndAnalysis:
                    moduleCode = "I";
                    break;
                case LicensedModule.vClickerME:
                    moduleCode = "L";
                    break;
                case LicensedModule.MoodleLMS:
                    moduleCode = "O";
                    break;
                case LicensedModule.SakaiLMS:
                    moduleCode = "S";
                    break;
                case LicensedModule.WebCTLMS:
                    moduleCode = "W";
                    break;
                default:
                    break;
            } // switch
            return moduleCode;

            
        }


    }
}
