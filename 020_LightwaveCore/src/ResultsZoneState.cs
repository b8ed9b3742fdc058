/*
 * Common base for results-zone states. It holds a title, page text, a correct-answer flag, a
 * text-only update flag and a sort option, and it supplies the ToString that subclasses extend.
 */
using System;

namespace Lightwave.Core
{
    public abstract class ResultsZoneState
    {
        #region --- Private Variables ---

        private string pageText;
        
        #endregion

        #region --- Constructor ---
        
        protected ResultsZoneState()
        {
        }
        #endregion

        #region --- Properties ---

        public string Title { get; set; }
        
        public string PageText
        {
            get
            {
                // Unset page text reads as "1/1", and that default is then stored.
                if (pageText == null)
                {
                    pageText = "1/1";
                }

                return pageText;
            }
            set
            {
                // The comparison is against the stored text, which may have been reformatted, so
                // setting "10/12" again reformats it to the same result.
                if (pageText == null || !pageText.Equals(value))
                {
                    string textToDisplay = value;

                    // Text of five or more characters gets a line break before the slash, so
                    // "10/12" shows as "10" over "/12", while "1/9" stays on one line.
                    if (textToDisplay.Length >= 5)
                    {
                        textToDisplay = textToDisplay.Insert(textToDisplay.IndexOf("/"), "\n");
                    }

                    pageText = textToDisplay;
                }
            }
        }
        public bool IsCorrectAnswerSet { get; set; }

        public bool UpdateTextOnly { get; set; }

        public SortOptions SortOption { get; set; }
        #endregion

        #region --- Methods ---

        public override string ToString()
        {
            return "Title [" + Title + "] PageText [" + PageText + "] IsCorrectAnswerSet [" + IsCorrectAnswerSet + "]";
        }

        #endregion
    }
}
