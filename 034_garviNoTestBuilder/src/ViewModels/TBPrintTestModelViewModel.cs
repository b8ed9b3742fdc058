/*
 * Represents one selectable test model row in the print assistant, holding an id, a name and a
 * Selected flag that Select toggles. The assistant reads Selected to decide which of the
 * definition's test models to print.
 */
using Spinnaker.Core;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBPrintTestModelViewModel : ViewModel
    {
        #region VARS

        private bool _selected = false;

        private int _testId = -1;

        private string _testName = string.Empty;

        #endregion

        #region INITIALIZATION

        public TBPrintTestModelViewModel(int id, string name)
        {
            TestId = id;
            TestName = name;
        }

        #endregion

        #region GETTERS & SETTERS

        public int TestId
        {
            get { return _testId; }
            set { SetProperty(ref _testId, value); }
        }

        public string TestName
        {
            get { return _testName; }
            set { SetProperty(ref _testName, value); }
        }

        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Flips the current state, so two calls in a row leave the row as it was.
        /// </summary>
        public void Select()
        {
            Selected = !Selected;
        }

        #endregion
    }
}
