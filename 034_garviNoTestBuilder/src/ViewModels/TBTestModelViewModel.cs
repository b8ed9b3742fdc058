/*
 * Wraps a FlowTestModel for display: its id, its name and its question order as one-based text.
 * The order text is built once in the constructor, so later changes to the list do not show until
 * a new instance is made.
 */
using garviNo.TestBuilder.Services;
using FlowDomain;
using Spinnaker.Core;
using System;
using System.Collections.Generic;
using System.Resources;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBTestModelViewModel : ViewModel
    {
        public Guid                _testModelId;
        private string             _testModelName;
        public List<int>           _questionOrder      = new List<int>();
        private string             _questionOrderStr   = string.Empty;
        public TBTestModelViewModel(FlowTestModel testModel)
        {
            _testModelId = testModel.Id;
            TestModelName = testModel.TestName;
            // Keeps the model's own list reference, not a copy.
            _questionOrder = testModel.QuestionOrder;
            _questionOrderStr = getQuestionOrderStr();
            // The order text is set through the field, so its change is announced by hand.
            RaisePropertyChanged("QuestionOrder");
        }

        #region VM Accesible Fields
        public string TestModelId
        {
            get { return _testModelId.ToString(); }
        }

        public string TestModelName
        {
            get { return _testModelName; }
            set
            {
                SetProperty(ref _testModelName, value);
            }
        }

        /// <summary>
        /// QuestionOrder is the internal question order. It is not to be modified by Instructor.
        /// </summary> 
        public string QuestionOrder
        {
            get { return _questionOrderStr; }
        }
        #endregion

        #region VM Getters and Setters

        private string getQuestionOrderStr()
        {
            string res = string.Empty;
            foreach (int i in _questionOrder)
            {
                // The separator is added only before the second and later items. For example, [0,
                // 2, 1] becomes "1, 3, 2", and an empty order gives an empty string.
                res += (string.IsNullOrEmpty(res)) ? string.Empty : ", ";
                res += i + 1;
            }
            return res;
        }
        #endregion
    }
}
