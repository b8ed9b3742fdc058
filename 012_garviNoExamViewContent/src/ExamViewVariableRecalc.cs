/*
 * Recalculates the algorithmic variables of a question taken from an ExamViewContentContainer,
 * then redraws its equations and graphs and rebuilds its answer choices from the new values.
 * QuestionRecalculation is the entry point. When the question belongs to a narrative, or to a
 * group keyed by QuestionType.ma.GroupId, it first hands off to NarrativeRecalculation or
 * MatchingGroupRecalculation. Those compute the shared variables once and then call back into
 * QuestionRecalculation for each member question. CalculteVariables loads the variables into a
 * WPEQParse table and evaluates them in repeated passes until every normal variable has a value
 * and every condition variable is nonzero, giving up after 200 attempts. The results flow through
 * UpdateEqAndGraphContent into new bitmaps and through ScrambleChoices into RecalculatedValues,
 * while the instance fields carry guard flags, the narrative variables and Status between these
 * calls.
 */
using System;
using System.Collections.Generic;
using SteamPunk.HostSystemUtility;
using System.Drawing.Imaging;
using System.Drawing;
using System.Linq;

namespace garviNo.ExamViewContent
{
    #region Global Declarations
    /// <summary>
    /// One instance carries state from a question into the narrative or group recalculation it
    /// triggers and back again. Only the constructor sets the two guard flags to false; every other
    /// assignment in this class sets them to true. So once QuestionRecalculation has expanded a
    /// narrative or a group, that same instance will not start another pass of that kind.
    /// </summary>
    internal class ExamViewVariableRecalc
    {
        #region Globals / Constants
        /// <summary>
        /// Set before MatchingGroupRecalculation starts and before each member question is
        /// recalculated, so the callback into QuestionRecalculation does not start a second group
        /// pass from inside the first.
        /// </summary>
        bool bIsMatchingGroup;
        /// <summary>
        /// Set before NarrativeRecalculation starts and before each narrative question is
        /// recalculated, so the callback into QuestionRecalculation skips the narrative branch
        /// instead of recursing into it.
        /// </summary>
        bool bIsNarrative;
        /// <summary>
        /// Variables of the narrative most recently calculated by NarrativeRecalculation.
        /// QuestionRecalculation passes them to CalculteVariables as fixed inputs so question
        /// definitions can use them. They stay null until a narrative with at least one variable is
        /// found, and a narrative with an empty array leaves them unchanged.
        /// </summary>
        ExamViewVariables[] objNarVariables;
        #endregion
        //varibale for knowing the status of varibale recalculations.
        public enum RecalcStatus { Failed, Succeeded, ConditionNotMet };

        /// <summary>
       /// ExamViewVariableRecalc constructor
       /// </summary>
        public ExamViewVariableRecalc()
        {
            bIsMatchingGroup = false;
            bIsNarrative = false;
            objNarVariables = null;
            // Status stays Failed until QuestionRecalculation reaches its end without an
            // exception.
            Status = RecalcStatus.Failed;
        }

        /// <summary>
        /// Outcome of the latest recalculation on this instance. CalculteVariables sets
        /// ConditionNotMet just before it throws, and QuestionRecalculation's catch block reads it
        /// to decide whether to restore the original choices. Only Succeeded replaces it
        /// afterwards, so a ConditionNotMet value can persist into later calls.
        /// </summary>
        public RecalcStatus Status { get; set; }

        /// <summary>
        /// QuestionRecalculation - method to do recalculation of variables and update recalculated content to the question object
        /// </summary>
        public bool QuestionRecalculation(int nQuestionIndex, ExamViewContentContainer container)
        {
            ExamViewQuestion objEVQuestion = new ExamViewQuestion();
            ExamViewVariables[] AllVariables = null;
            ExamViewVariables[] narVariables = null;
            ExamViewNarrative objNarrative = null;
            // Result is never false on a path that returns normally. The false assignment in the
            // catch block is followed by a rethrow, so callers see either true or an exception.
            bool Result = true;
            int NarVarCount = 0;
        
            try
            {
                //get the question we need to do recalulation on
                objEVQuestion = container.Questions[nQuestionIndex];
                //First check if the question has narrative. if has narratives do recalculation on narrative.
                if (objEVQuestion.NarrativeId > 0 && bIsNarrative == false)
                {
                    // The flag is set before the call because NarrativeRecalculation recalculates
                    // every question of the narrative, this one included, through this same
                    // method. Without the flag, those nested calls would re-enter this branch
                    // endlessly.
                    bIsNarrative = true;
                    NarrativeRecalculation(objEVQuestion.NarrativeId, container);
                    // After the narrative pass this question is finished, unless it also has a
                    // GroupId above zero whose group has not been processed yet. In that case
                    // control falls through to the group branch. If the nested calls already ran
                    // the group, bIsMatchingGroup is true and the method returns here.
                    if (objEVQuestion.QuestionType.ma == null || objEVQuestion.QuestionType.ma.GroupId <= 0 || bIsMatchingGroup)
                        return Result;

                }
                //if question belongs to matching group then do recalulation on the enitire matingroup
                if (objEVQuestion.QuestionType.ma != null)
                    if (objEVQuestion.QuestionType.ma.GroupId > 0 && bIsMatchingGroup == false)
                    {
                        // The group pass recalculates every member question, this one included, so
                        // the method returns directly after it.
                        bIsMatchingGroup = true;
                        MatchingGroupRecalculation((int)objEVQuestion.QuestionType.ma.GroupId, container);
                        return Result;
                    }

                //check if current question has all variables
                if (objEVQuestion.AllVariables != null)
                {
                    // A question whose variable array is null or empty has nothing to recalculate
                    // and returns true without redrawing or rebuilding its choices. Otherwise its
                    // variables are evaluated, with the narrative variables from the last
                    // NarrativeRecalculation supplied as fixed values.
                    if (objEVQuestion.AllVariables.Length > 0)
                        CalculteVariables(objEVQuestion.AllVariables, objNarVariables);
                    else
                        return Result;
                }
                else
                    return Result;

                //find the narrative object of this question
                if (container.Narratives != null)
                {
                    // FirstOrDefault leaves objNarrative null when no narrative has the question's
                    // NarrativeId. In that case no narrative variables are added to the set used
                    // for drawing.
                    if (container.Narratives.Count > 0)
                        objNarrative = container.Narratives.Where(narr => (narr.NarrativeId == objEVQuestion.NarrativeId)).FirstOrDefault();
                }


                // When the narrative has variables, narVariables ends up referring to the
                // narrative's own array. The copy below therefore reads the narrative's current
                // values.
                if(objNarrative != null && objNarrative.AllVariables != null)
                {
                    if (objNarrative.AllVariables.Length > 0)
                    {
                        narVariables = new ExamViewVariables[objNarrative.AllVariables.Length];
                        narVariables = objNarrative.AllVariables;
                    }
                }

                //calculate new variables set
                if (narVariables != null)
                {
                    if (narVariables.Length > 0)
                        NarVarCount = narVariables.Length;
                }

                // Question variables come first and narrative variables after them, so equation
                // and graph drawing can resolve names from both. Example: 3 question variables and
                // 2 narrative variables give a 5-element array, with the narrative ones at indices
                // 3 and 4.
                AllVariables = new ExamViewVariables[objEVQuestion.AllVariables.Length + NarVarCount];

                objEVQuestion.AllVariables.CopyTo(AllVariables, 0);

                if (NarVarCount > 0)
                    narVariables.CopyTo(AllVariables, objEVQuestion.AllVariables.Length);

                // The question part and the answer part are redrawn with the same merged set, and
                // either part may be absent.
                if (objEVQuestion.QuestionWPData != null)
                    UpdateEqAndGraphContent(objEVQuestion.QuestionWPData, AllVariables);
                if (objEVQuestion.AnswerWPData != null)
                    UpdateEqAndGraphContent(objEVQuestion.AnswerWPData, AllVariables);

                // Runs after CalculteVariables, so the variables named answer and scramble already
                // hold this pass's values when the choices are rebuilt.
                ScrambleChoices(objEVQuestion);
                
            }
            catch (Exception Ex)
            {
                // check if the conditon failed
                if (Status == RecalcStatus.ConditionNotMet)
                    RevertingToOriginalChoices(objEVQuestion);

                // Only a Status of ConditionNotMet, set by CalculteVariables in this call or an
                // earlier one, restores the original choices before the rethrow. Any other failure
                // leaves RecalculatedValues as it was.
                Result = false;
                throw Ex;
            }

            // Status becomes Succeeded only here. The early returns above leave it unchanged, so a
            // call that only delegated to a narrative or group pass gets its Status from the
            // nested calls that completed.
            if (Result)
                Status = RecalcStatus.Succeeded;

            return Result;
        }

        /// <summary>
        /// NarrativeRecalculation - method to do recalculation on Narrtives
        /// </summary>
        public void NarrativeRecalculation(int nNarrativeID, ExamViewContentContainer container)
        {
            ExamViewNarrative objEVNarrative = null;

            try
            {
                //find that particular narrative in theContainer
                for (int nNarCount = 0; nNarCount < container.Narratives.Count; nNarCount++)
                {
                    // Scans narratives in list order for the requested id. The loop stops at the
                    // first matching narrative that has content to redraw. A match without content
                    // still has its variables calculated, but the scan then goes on.
                    objEVNarrative = container.Narratives[nNarCount];
                    if (nNarrativeID == objEVNarrative.NarrativeId)
                        if (objEVNarrative.AllVariables != null)
                        {
                            //if get that Narrative then do variable recaluation for all the varibale of that Narrative.
                            if (objEVNarrative.AllVariables.Length > 0)
                            {
                                // Narrative variables are calculated on their own, with no outer
                                // variables. Their results then become objNarVariables, which
                                // every question recalculation in this narrative receives as fixed
                                // inputs.
                                CalculteVariables(objEVNarrative.AllVariables, null);
                                //update the objNarVariables with updated narrative Varliables.
                                objNarVariables = objEVNarrative.AllVariables;
                            }
                            //for updating the eq and graph for this Narrative.
                            if (objEVNarrative.NarrativeWPData != null)
                            {
                                // The narrative's equations and graphs are redrawn with the
                                // narrative's own variables only, not with any question's.
                                UpdateEqAndGraphContent(objEVNarrative.NarrativeWPData, objEVNarrative.AllVariables);
                                break;
                            }
                        }
                }
                //do recaluation for all the question belongs to this Narrative
                for (int nQuestionCount = 0; nQuestionCount < container.Questions.Count; nQuestionCount++)
                {
                    // Recalculates every question of this narrative, including the one that
                    // started the call. The flag is set again before each call so none of them
                    // re-enters the narrative branch. Each returned result is discarded, so a
                    // failure surfaces only as an exception.
                    if (nNarrativeID == container.Questions[nQuestionCount].NarrativeId)
                    {
                        bIsNarrative = true;
                        bool Result = QuestionRecalculation(nQuestionCount, container);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// MatchingGroupRecalculation - method to do recalculation of matching group
        /// </summary>
        public void MatchingGroupRecalculation(int nMatchingGroupID, ExamViewContentContainer container)
        {
            ExamViewMatchingGroups objEVMatchingGroup = null;
            try
            {             
                //find that particular matching group in theContainer
                for (int nCount = 0; nCount < container.MatchingGroups.Count; nCount++)
                {
                    objEVMatchingGroup = container.MatchingGroups[nCount];
                    // The int id is cast to ulong to compare with GroupID. As with narratives, the
                    // scan stops at the first matching group that has content to redraw, and a
                    // match without content is still calculated.
                    if ((ulong)nMatchingGroupID == objEVMatchingGroup.GroupID)
                        if (objEVMatchingGroup.AllVariables != null)
                        {
                            //if get that matching group then do variable recalculation for all the varibale of that matchng group
                            if (objEVMatchingGroup.AllVariables.Length > 0)
                            {
                                // Group variables are calculated without the narrative variables,
                                // unlike the question variables in QuestionRecalculation.
                                CalculteVariables(objEVMatchingGroup.AllVariables, null);
                            }
                            //for updating the eq and graph for this matchingGroup.
                            if (objEVMatchingGroup.MatchingWPData != null)
                            {
                                UpdateEqAndGraphContent(objEVMatchingGroup.MatchingWPData,objEVMatchingGroup.AllVariables);
                                break;
                            }
                        }
                }
                for (int nMGQuestion = 0; nMGQuestion < container.Questions.Count; nMGQuestion++)
                {
                    // Members are the questions whose QuestionType.ma is present with the same
                    // GroupId. Each is recalculated with the group flag already set, so it does
                    // not start another group pass.
                    if (container.Questions[nMGQuestion].QuestionType.ma != null && nMatchingGroupID == container.Questions[nMGQuestion].QuestionType.ma.GroupId)
                    {
                        bIsMatchingGroup = true;
                        bool Result = QuestionRecalculation(nMGQuestion, container);
                    }
                }
            }

            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// CalculteVariables - method to do core calculations on variables
        /// </summary>
        private void CalculteVariables(ExamViewVariables[] AllVariables, ExamViewVariables[] narVaraibles)
        {
            WPEQParse Parser = new WPEQParse();
            ExamViewVariables objEVVars = null;
            string strResult = string.Empty;
            double Result = 0;
            int errCode = 0;
            int dataType = 0;
            int nCount = 0;
            int errCount = 0;
            // Upper bound on full attempts. Each attempt rebuilds the parser table and recomputes
            // every normal variable, and the loop ends early once every condition holds.
            int nTryCount = 200;
            int nPrevErrCount = 0;
            bool showLeadingZeroes, showPlusSign;
            string tempVal = string.Empty;
            bool bConditionMet = false;

            try
            {
                //repeat until all variables contain valid values, tryCount limits the attempts
                do
                {
                    // Every attempt clears and reinitialises the parser table before any variable
                    // is registered again.
                    Parser.ClearVariableTable();
                    Parser.InitEQParserVariables();

                    //add each variable and function in to EQParser
                    for (nCount = 0; nCount < AllVariables.Length; nCount++)
                    {
                        objEVVars = AllVariables[nCount];
                        // Functions are registered by definition, and constants get their stored
                        // number or text depending on algType. Normal variables are only declared
                        // here, because their values come from the evaluation passes below.
                        // Condition variables and unknown types are not registered.
                        switch (objEVVars.varType)
                        {
                            case (int)VariableType.VARTYPE_FUNC:
                                Parser.AddFunctionToTable(objEVVars.name, objEVVars.definition);
                                break;

                            case (int)VariableType.VARTYPE_CONST:
                                Parser.AddVariableToTable(objEVVars.name, objEVVars.algType);
                                if (objEVVars.algType == (int)VariableAlgType.TYPE_NUMBER)
                                    Parser.SetVariableValue(objEVVars.name, objEVVars.value);
                                else
                                    Parser.SetVariableText(objEVVars.name, objEVVars.stringValue);
                                break;

                            case (int)VariableType.VARTYPE_NORMAL:
                                Parser.AddVariableToTable(objEVVars.name, objEVVars.algType);
                                break;

                            default:
                                break;
                        }
                    }

                    //now for the Narrative variables
                    if (narVaraibles != null)
                    {
                        // Narrative variables are registered after the question's own. Unlike
                        // question normals, they receive their stored values, because an earlier
                        // NarrativeRecalculation computed them and they are not evaluated again
                        // here.
                        for (nCount = 0; nCount < narVaraibles.Length; nCount++)
                        {
                            objEVVars = narVaraibles[nCount];
                            switch (objEVVars.varType)
                            {
                                case (int)VariableType.VARTYPE_FUNC:
                                    Parser.AddFunctionToTable(objEVVars.name, objEVVars.definition);
                                    break;

                                case (int)VariableType.VARTYPE_CONST:
                                    Parser.AddVariableToTable(objEVVars.name, objEVVars.algType);
                                    if (objEVVars.algType == (int)VariableAlgType.TYPE_NUMBER)
                                        Parser.SetVariableValue(objEVVars.name, objEVVars.value);
                                    else
                                        Parser.SetVariableText(objEVVars.name, objEVVars.stringValue);
                                    break;

                                case (int)VariableType.VARTYPE_NORMAL:
                                    Parser.AddVariableToTable(objEVVars.name, objEVVars.algType);
                                    if (objEVVars.algType == (int)VariableAlgType.TYPE_NUMBER)
                                        Parser.SetVariableValue(objEVVars.name, objEVVars.value);
                                    else
                                        Parser.SetVariableText(objEVVars.name, objEVVars.stringValue);
                                    break;

                                default:
                                    break;
                            }
                        }
                    }

                    //Calculate until there are no more recalculate variables
                    //Count how many variable recalculations have to be made
                    nCount = CountUndefinedVariables(AllVariables);
                    //assume condition is met
                    bConditionMet = true;
                    // CountUndefinedVariables also marks every normal variable for recalculation,
                    // so each attempt evaluates all of them afresh. With no normal variables the
                    // passes are skipped and only the conditions are checked.
                    if (nCount > 0)
                    {
                        // Starting from int.MaxValue keeps the stall test from firing after the
                        // first pass.
                        nPrevErrCount = int.MaxValue;
                        // Each pass walks the whole array but evaluates only variables still
                        // marked. A variable whose definition failed to evaluate is retried on the
                        // next pass, when variables later in the array may already have values.
                        while (nCount > 0)
                        {
                            //initiate counting the number of errors
                            errCount = 0;
                            //do recalulation on the variables
                            for (nCount = 0; nCount < AllVariables.Length; nCount++)
                            {
                                objEVVars = AllVariables[nCount];
                                errCode = (int)EquationErrors.EQUATION_SUCCESS;
                                // if its is a normal and it needs recalulation
                                if (Convert.ToBoolean(objEVVars.varType == (int)VariableType.VARTYPE_NORMAL) && objEVVars.bRecalculate)
                                {
                                    errCode = (int)EquationErrors.EQUATION_SUCCESS;
                                    //First evaluate the variable equation.
                                    errCode = Parser.EvaluateVariable(objEVVars.definition, ref dataType, true);
                                    if (errCode == (int)EquationErrors.EQUATION_SUCCESS)
                                    {
                                        errCode = Parser.RunVariable();

                                        if (errCode != (int)EquationErrors.EQUATION_SUCCESS)
                                        {
                                            //If the first Evaluation had any kind of Condition Error then must try to recalculate later
                                            objEVVars.bRecalculate = true;
                                        }

                                        // A condition failure reported by RunVariable marks the
                                        // whole attempt as failed. That forces another attempt
                                        // even if every variable received a value.
                                        if (errCode == (int)EquationErrors.EQUATION_CONDITION_NOT_MET)
                                            bConditionMet = false;

                                        //Then reset the error code for evaluate
                                        errCode = (int)EquationErrors.EQUATION_SUCCESS;

                                        // Because errCode was just reset, this branch always runs
                                        // after a successful evaluation. The result is stored and
                                        // the variable is unmarked, whatever RunVariable returned.
                                        if (errCode == (int)EquationErrors.EQUATION_SUCCESS)
                                        {
                                            //if there was as success, we must first get the Variable Result type
                                            dataType = Parser.GetVariableResultType();
                                            objEVVars.bRecalculate = false;
                                            switch (dataType)
                                            {
                                                // If its a double....or a number.....then retrieve the result from the results stack in the C-Parser.
                                                case (int)VariableDataType.TYPE_NUMBER:
                                                    // The number is written back to the parser so later
                                                    // variables in this pass, and the condition check,
                                                    // read the new value. stringValue first gets the
                                                    // default ToString text and is then replaced by the
                                                    // formatter's output.
                                                    Result = Parser.GetVariableResult();
                                                    objEVVars.value = Result;
                                                    objEVVars.stringValue = Result.ToString();
                                                    //set again value to parser.....
                                                    Parser.SetVariableValue(objEVVars.name, objEVVars.value);

                                                    //then pass this numeric result, the result formating parameters to the real result formatter. in the C-Parser Wrapper
                                                    if ((objEVVars.flags & EVVariableFlags.FLAG_LEADINGZEROS) > 0)
                                                        showLeadingZeroes = true;
                                                    else
                                                        showLeadingZeroes = false;

                                                    if ((objEVVars.flags & EVVariableFlags.FLAG_SHOWPLUSSIGN) > 0)
                                                        showPlusSign = true;
                                                    else
                                                        showPlusSign = false;

                                                    // tempVal is seeded with the unformatted text and
                                                    // passed by ref. Whatever FormatVariableResult
                                                    // leaves in it, shaped by format, numDecimalPlaces
                                                    // and the two flags, becomes stringValue.
                                                    tempVal = objEVVars.stringValue;
                                                    // then send it to result formatter to get the string value
                                                    Parser.FormatVariableResult(objEVVars.value, ref tempVal,
                                                                                                    objEVVars.format, objEVVars.numDecimalPlaces,
                                                                                                    showLeadingZeroes, showPlusSign);
                                                    objEVVars.stringValue = tempVal;
                                                    break;

                                                //Otherwise store the string result on this Variable's stringValue and in the C-Parser.
                                                case (int)VariableDataType.TYPE_STRING:
                                                default:
                                                    // The parser's string can carry trailing and
                                                    // embedded null characters. TrimEnd drops the
                                                    // trailing ones, and the cut at the first remaining
                                                    // null drops everything after it. Example:
                                                    // "ab\0cd\0\0" trims to "ab\0cd", and IndexOf finds
                                                    // 2, leaving "ab".
                                                    strResult = Parser.GetVariableStringResult();
                                                    strResult = strResult.TrimEnd('\0');
                                                    // cut the string at the terminating null that .NET doesn't need
                                                    int NullIndex = strResult.IndexOf('\0');
                                                    if (NullIndex != -1)
                                                        strResult = strResult.Remove(NullIndex);

                                                    objEVVars.stringValue = strResult;
                                                    // Stored back into the parser as text, so later
                                                    // definitions in this attempt see the string result.
                                                    Parser.SetVariableText(objEVVars.name, objEVVars.stringValue);
                                                    break;
                                            }
                                        }

                                    }
                                }
                                // Counted once per variable per pass. Variables skipped because
                                // they are not normal, or no longer marked, count as successes
                                // because errCode was reset for them.
                                if (errCode != (int)EquationErrors.EQUATION_SUCCESS)
                                    errCount = errCount + 1;

                            } // end for nCount to all variables

                            // The pass count becomes the error count. Zero ends the while loop,
                            // and any failure triggers another full pass while the count keeps falling.
                            nCount = errCount;
                            // A pass that fails on at least as many variables as the one before
                            // makes no progress. The attempt is then abandoned as a failed
                            // condition instead of looping forever. Example: failures of 3, then
                            // 1, then 0 finish normally; 3, then 2, then 2 stops on the third
                            // pass.
                            if (errCount > 0 && errCount >= nPrevErrCount)
                            {
                                bConditionMet = false;
                                break;
                            }
                            nPrevErrCount = errCount;

                        } //end while nCount

                    } //end if nCount

                    //Each time all the Variables were successfully recalulated, do the "condition was met" analysis
                    //assume it was first, then check
                    for (nCount = 0; nCount < AllVariables.Length; nCount++)
                    {
                        objEVVars = AllVariables[nCount];
                        // Each condition variable is evaluated with this attempt's values. An
                        // evaluation error marks the attempt failed but checking continues. A zero
                        // result marks it failed and stops at that condition. The loop can end
                        // only when every condition ran and was nonzero.
                        if (objEVVars.varType == (int)VariableType.VARTYPE_CONDITION)
                        {
                            errCode = Parser.EvaluateVariable(objEVVars.definition, ref dataType, true);
                            if (errCode == (int)EquationErrors.EQUATION_SUCCESS)
                                errCode = Parser.RunVariable();

                            if (errCode != (int)EquationErrors.EQUATION_SUCCESS)
                            {
                                bConditionMet = false;
                            }
                            else
                            {
                                // The numeric result is kept in value, so each condition's outcome
                                // stays visible on the variable after the loop.
                                objEVVars.value = Parser.GetVariableResult();
                                if (objEVVars.value == 0)
                                {
                                    //if condition is not true, then exit
                                    bConditionMet = false;
                                    //And set Variables bRecalculate to true so that the condition is evaluated again on the next run.
                                    objEVVars.bRecalculate = true;
                                    break;
                                }
                            }
                        }
                    }

                    //decrease tryCount in order to leave the loop is all else fails
                    nTryCount--;

                } while ((nTryCount > 0) && (bConditionMet != true  ));

                //check if we are out due to failed "condition"
                if (!bConditionMet)
                {
                    // Reached only when the last of the 200 attempts also failed. Status is set
                    // first so the catch block in QuestionRecalculation can restore the original
                    // choices before the FormatException propagates.
                    Status = RecalcStatus.ConditionNotMet;
                    throw new FormatException("Warning message on  recalculation:- either condition was not met. or divide by zero happend.");
                }
            }

            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// CountUndefinedVariables - Utulity function to count number of RecalculationVariables
        /// </summary>
        private int CountUndefinedVariables(ExamViewVariables[] theVariables)
        {
            // Example: two functions, one constant and three normal variables return 3 and mark
            // those three. An array with no normal variables returns 0, and CalculteVariables then
            // skips the evaluation passes. Flags of other variable types are left untouched.
            int undefCount = 0;
            for (int nCount = 0; nCount < theVariables.Length; nCount++)
            {
                ExamViewVariables objEVVar = theVariables[nCount];
                if (Convert.ToBoolean(objEVVar.varType == (int)VariableType.VARTYPE_NORMAL))
                {

                    objEVVar.bRecalculate = true;
                    undefCount = undefCount + 1;
                }
            }
            return undefCount;
        }

        /// <summary>
        /// UpdateEqAndGraphContent - to find all equations and graphs in WP data and recregenerate content for them 
        /// </summary>
        private void UpdateEqAndGraphContent(WordProcessorData objWPData, ExamViewVariables[] AllVariables)
        {
            ExamViewEquation objEVEquation = null;
            EquationRecord objEqRecord = null;
            WPEquation objWPEquation;
            ExamViewGraph objEVGraph = null;
            WPGraph objWPGraph;

            try
            {
                //find EQ and graph objects in WPData and recalculate content of them.
                for (int nCount = 0; nCount < objWPData.NumObjects; nCount++)
                {
                    // Only the first NumObjects entries are visited. Object types other than the
                    // two equation kinds and the two graph kinds are left alone.
                    switch (objWPData.objectList[nCount].objType)
                    {
                        case ObjectType.EQUATION:
                        case ObjectType.EQUATION5:
                            objEVEquation = objWPData.objectList[nCount].EquationObject;
                            // The variable text inside the equation is refreshed before the bitmap
                            // is rebuilt, so the new image shows the recalculated values.
                            objEqRecord = objEVEquation.eqRecord;
                            //do regeneration for Equation variables
                            UpdateRecalculateValueText(AllVariables, objEqRecord.variable);
                            //regenerate EQ 
                            objWPEquation = new WPEquation();
                            // Only right and bottom are copied from the object's frame, and the
                            // other edges keep the values a new RECT starts with.
                            objWPEquation.objEQRect = new RECT();
                            objWPEquation.objEQRect.right = objWPData.objectList[nCount].frameRect.right;
                            objWPEquation.objEQRect.bottom = objWPData.objectList[nCount].frameRect.bottom;
                            objWPEquation.objEVQuestionAllVariables = AllVariables;
                            // isDisplayed comes from the record's condition string. The bitmap is
                            // regenerated whatever that result is.
                            objEVEquation.isDisplayed = objWPEquation.IsEquationDisplayed(objEqRecord.condition);
                            objEVEquation.equationBitmap = objWPEquation.RecalculatedEQ(objEqRecord);
                            break;
                        //re generation of Graphs 
                        case ObjectType.GRAPH:
                        case ObjectType.GRAPH5:
                            objEVGraph = objWPData.objectList[nCount].GraphObject;
                            // Graphs get a fresh WPGraph sized from the frame in the same way.
                            // They are redrawn from the variables directly, without a text refresh
                            // step.
                            objWPGraph = new WPGraph();
                            objWPGraph.objGraphRect = new RECT();
                            objWPGraph.objGraphRect.right = objWPData.objectList[nCount].frameRect.right;
                            objWPGraph.objGraphRect.bottom = objWPData.objectList[nCount].frameRect.bottom;
                            objEVGraph.graphBitmap = objWPGraph.ConvertGraphObjectToBitmap(objEVGraph, AllVariables);
                            break;
                    }
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// UpdateRecalculateValueText- Method to replace the recaclulated values in Eq to its actualEQ
        /// </summary>
        private void UpdateRecalculateValueText(ExamViewVariables[] AllVariables, EquationVariableRecord[] eqVariableRecord)
        {
            try
            {
                // For each equation variable, copies the stringValue of the first variable whose
                // name is equal under case-sensitive comparison into variableText. A null entry
                // ends the scan, so records after it are not updated. A name with no match keeps
                // its old text.
                for (int nEqVarCount = 0; nEqVarCount < eqVariableRecord.Length; nEqVarCount++)
                {
                    if (eqVariableRecord[nEqVarCount] == null)
                        break;
                    for (int nAllVarCount = 0; nAllVarCount < AllVariables.Length; nAllVarCount++)
                    {
                        if (eqVariableRecord[nEqVarCount].variableName == AllVariables[nAllVarCount].name)
                        {
                            eqVariableRecord[nEqVarCount].variableText = AllVariables[nAllVarCount].stringValue;
                            break;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// ScrambleChoice - method to gerate scrambling in choices
        /// </summary>
        private void ScrambleChoices(ExamViewQuestion objEVQuestion)
        {
            // After ScrambleAnswerChoices, answerOrder[p] holds the original index of the choice
            // shown at position p. The array is sized for eight choices.
            int[] answerOrder = new int[8];
            bool FoundScramble = false;
            string answers = null;
            string correctAnswers = null;
            int nNewCorrectAnswer = 0;
            // RecalculatedValues is replaced on every call, so nothing from a previous
            // recalculation carries over.
            objEVQuestion.RecalculatedValues = new RecalculateQuestionValues();
            // Selects the letters the answer variable may name: TF, YN, or A to H. Other types,
            // Bimodal among them, skip the answer step.
            switch (objEVQuestion.Type)
            {
                case QuestionType.TrueFalse:
                    answers = "TF";
                    break;
                case QuestionType.ModifiedTrueFalse:
                    answers = "TF";
                    break;
                case QuestionType.MultipleChoice:
                    answers = "ABCDEFGH";
                    break;
                case QuestionType.MultipleResponse:
                    answers = "ABCDEFGH";
                    break;
                case QuestionType.YesNo:
                    answers = "YN";
                    break;
                default:
                    answers = null;
                    break;
            }
            if (answers != null)
            {
                for (int nvarCount = 0; nvarCount < objEVQuestion.NumVariables; nvarCount++)
                {
                    // Finds the first variable named answer, ignoring case, among the first
                    // NumVariables entries. Its text is the recalculated correct answer.
                    if (string.Compare(objEVQuestion.AllVariables[nvarCount].name, "answer", true) == 0)
                    {
                        correctAnswers = objEVQuestion.AllVariables[nvarCount].stringValue;
                        break;
                    }
                }

                if (correctAnswers != null)
                {
                    string temp = null;
                    // StringFunctions.StrStr searches answers for the answer text. IndexOf then
                    // locates the returned text in answers, and that position is stored as text
                    // and as the question's Answer. Example: a returned "CDEFGH" gives index 2.
                    // When StrStr returns null, nothing here is changed.
                    temp = StringFunctions.StrStr(answers, correctAnswers);

                    if (temp != null)
                    {
                        var index = answers.IndexOf(temp, StringComparison.Ordinal);
                        objEVQuestion.RecalculatedValues.CorrectAnswers = new string[1];
                        objEVQuestion.RecalculatedValues.CorrectAnswers[0] = index.ToString();

                        // MultipleResponse has no case here. Its Answers value stays as extracted,
                        // while CorrectAnswers still receives the index text.
                        switch (objEVQuestion.Type)
                        {
                            case QuestionType.TrueFalse:
                                objEVQuestion.QuestionType.tf.Answer = index;
                                break;
                            case QuestionType.ModifiedTrueFalse:
                                objEVQuestion.QuestionType.mtf.Answer = index;
                                break;
                            case QuestionType.MultipleChoice:
                                objEVQuestion.QuestionType.mc.Answer = index;
                                break;
                            case QuestionType.YesNo:
                                objEVQuestion.QuestionType.yn.Answer = index;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        
            for (int nCount = 0; nCount < objEVQuestion.NumVariables; nCount++)
            {
                // Scrambling happens only when a variable named scramble, ignoring case, has a
                // value above zero. Otherwise the original choices are restored at the end.
                if (string.Compare(objEVQuestion.AllVariables[nCount].name, "scramble", true) == 0)
                    if (objEVQuestion.AllVariables[nCount].value > 0)
                    {
                        FoundScramble = true;
                        break;
                    }
            }
            if (FoundScramble)
            {
                // Only MultipleChoice, Bimodal and MultipleResponse are passed to
                // ScrambleAnswerChoices, each with its own choice count, scramble count and answer
                // value.
                switch (objEVQuestion.Type)
                {
                    case QuestionType.MultipleChoice:
                        nNewCorrectAnswer = ScrambleAnswerChoices(objEVQuestion.QuestionType.mc.Choices, objEVQuestion.QuestionType.mc.Scramble, objEVQuestion.QuestionType.mc.Answer, (int)objEVQuestion.Type, answerOrder);
                        break;
                    case QuestionType.Bimodal:
                        nNewCorrectAnswer = ScrambleAnswerChoices(objEVQuestion.QuestionType.bi.Choices, objEVQuestion.QuestionType.bi.Scramble, objEVQuestion.QuestionType.bi.Answer, (int)objEVQuestion.Type, answerOrder);
                        break;
                    case QuestionType.MultipleResponse:
                        nNewCorrectAnswer = ScrambleAnswerChoices(objEVQuestion.QuestionType.mr.Choices, objEVQuestion.QuestionType.mr.Scramble, objEVQuestion.QuestionType.mr.Answers, (int)objEVQuestion.Type, answerOrder);
                        break;
                }
                // AnswerChoices is cloned so the reordering writes into a new array.
                // CorrectAnswers is set to the extracted one, which replaces the index text stored
                // from the answer variable above.
                objEVQuestion.RecalculatedValues.AnswerChoices = (string[])objEVQuestion.ExtractedValues.AnswerChoices.Clone();
                objEVQuestion.RecalculatedValues.CorrectAnswers = objEVQuestion.ExtractedValues.CorrectAnswers;
                objEVQuestion.RecalculatedValues.Feedback = new List<Feedback>();
               
                int newPos = 0;
                for (int newPosCount = 0; newPosCount < objEVQuestion.ExtractedValues.AnswerChoices.Length; newPosCount++)
                {
                    // Position newPosCount receives the choice that was originally at
                    // answerOrder[newPosCount]. Example: an order starting 2, 0, 1 turns choices
                    // A, B, C into C, A, B.
                    newPos = answerOrder[newPosCount];
                    objEVQuestion.RecalculatedValues.AnswerChoices[newPosCount] = objEVQuestion.ExtractedValues.AnswerChoices[newPos];
                    if(objEVQuestion.ExtractedValues.Feedbacks != null)
                    {
                        if (objEVQuestion.Type == QuestionType.Bimodal || objEVQuestion.Type == QuestionType.MultipleChoice)
                        {
                            // For MultipleChoice and Bimodal, the feedback of the moved choice
                            // follows it. Column0 is then copied from the original feedback at the
                            // same position, so that column stays with the position, not with the
                            // choice.
                            objEVQuestion.RecalculatedValues.Feedback.Add(objEVQuestion.ExtractedValues.Feedbacks[newPos]);
                            objEVQuestion.RecalculatedValues.Feedback[newPosCount].Column0 = objEVQuestion.ExtractedValues.Feedbacks[newPosCount].Column0;

                        }
                    }
                   
                }

                if (objEVQuestion.Type == QuestionType.MultipleChoice || objEVQuestion.Type == QuestionType.Bimodal)
                {
                    // For these types nNewCorrectAnswer is a position in the new order, so the
                    // correct answer becomes the text of the choice now at that position.
                    objEVQuestion.RecalculatedValues.CorrectAnswers[0] = objEVQuestion.RecalculatedValues.AnswerChoices[nNewCorrectAnswer];
                }
                else if (objEVQuestion.Type == QuestionType.MultipleResponse)
                {
                    int objCorrectAnswerCount = 0;
                    // For MultipleResponse nNewCorrectAnswer is a bit mask over new positions, and
                    // each set bit copies that choice into the next CorrectAnswers slot. Example:
                    // mask 5, bits 0 and 2, fills slots 0 and 1 with the choices now at positions
                    // 0 and 2.
                    for (int ncorrectAnsCount = 0; ncorrectAnsCount < 8; ncorrectAnsCount++)
                    {
                        if ((1 << ncorrectAnsCount & nNewCorrectAnswer) > 0)
                            objEVQuestion.RecalculatedValues.CorrectAnswers[objCorrectAnswerCount++] = objEVQuestion.RecalculatedValues.AnswerChoices[ncorrectAnsCount];
                    }
                } 

            }
            else
                RevertingToOriginalChoices(objEVQuestion);

        }

        /// <summary>
        ///  ScrambleAnswerChoices : function to do the scrambling of the answer choices
        /// </summary>
        private int ScrambleAnswerChoices(int newNumChoices, int numToScramble, int correctAnswer, int questionType, int[] answerOrder)
        {
            // random holds one key per slot from WPEQParse.RandomNumbers. Sorting the keys carries
            // answerOrder along with them, and that produces the shuffle.
            int[] random = new int[8];
            int correctAnswerPosition = 0;
            int nCount;
            int swap;
            bool bDone = false;
            // The whole shuffle repeats until the correct answer can be located. For
            // MultipleResponse the first shuffle is always accepted.
            while (!bDone)
            {
                for (nCount = 0; nCount < 8; nCount++)
                {
                    // Every attempt starts again from the order 0 to 7, so positions outside the
                    // sorted range keep their own choice.
                    answerOrder[nCount] = nCount;
                    random[nCount] = WPEQParse.RandomNumbers.NextNumber();
                }
                // Exchange sort over entries 0 through numToScramble: whenever a later key is
                // smaller, the keys and order entries swap together. Example: numToScramble 2 with
                // keys 50, 10, 30 and order 0, 1, 2 ends with keys 10, 30, 50 and order 1, 2, 0.
                for (nCount = 0; nCount < numToScramble; nCount++)
                {
                    for (int i = nCount + 1; i < numToScramble + 1; i++)
                    {
                        if (random[i] < random[nCount])
                        {
                            swap = random[nCount];
                            random[nCount] = random[i];
                            random[i] = swap;
                            swap = answerOrder[nCount];
                            answerOrder[nCount] = answerOrder[i];
                            answerOrder[i] = swap;
                        }
                    }
                }
                switch (questionType)
                {
                    default:
                        // Looks for the new position of the original correct index within the
                        // first newNumChoices positions. If it landed beyond them, bDone stays
                        // false and another shuffle is drawn. Example: correctAnswer 0 with order
                        // 1, 2, 0 returns 2.
                        for (nCount = 0; nCount < newNumChoices; nCount++)
                        {
                            if (answerOrder[nCount] == correctAnswer)
                            {
                                correctAnswerPosition = nCount;
                                bDone = true;
                                break;
                            }
                        }
                        break;
                    case (int)QuestionType.MultipleResponse:
                        correctAnswerPosition = 0;
                        // Remaps the bit mask: bit p of the result is set when the choice now at
                        // position p was correct in the original mask. Example: correctAnswer 3,
                        // choices 0 and 1, with order 1, 2, 0 sets bits 0 and 2 and returns 5.
                        for (nCount = 0; nCount < newNumChoices; nCount++)
                        {
                            if ((1 << answerOrder[nCount] & correctAnswer) == 0)
                                continue;
                            correctAnswerPosition |= 1 << nCount;
                        }
                        bDone = true;
                        break;
                }
            }
            return correctAnswerPosition;
        }

        /// <summary>
        ///  RevertingToOriginalChoices: function to revet back to the original question before recaluation if recaluation failed.
        /// </summary>
        private void RevertingToOriginalChoices(ExamViewQuestion objEVQuestion)
        {
            //if there is no scrambling them assiging the choice to Recalulate AnswerChoices
            objEVQuestion.RecalculatedValues.AnswerChoices = objEVQuestion.ExtractedValues.AnswerChoices;
            // The recalculated choices and correct answers are set to the extracted ones, so they
            // show the content in its order before any scramble.
            objEVQuestion.RecalculatedValues.CorrectAnswers = objEVQuestion.ExtractedValues.CorrectAnswers;
            // Feedback is replaced only when extracted feedback exists; otherwise the recalculated
            // feedback keeps whatever it already held.
            if (objEVQuestion.ExtractedValues.Feedbacks != null)
            {
                objEVQuestion.RecalculatedValues.Feedback = new List<Feedback>();
                objEVQuestion.RecalculatedValues.Feedback = objEVQuestion.ExtractedValues.Feedbacks;                       
            }            
        }
        #endregion
    }
    #region Classes for Question ,Banks and narrative.
    /// <summary>
    /// Bank header values layered on the shared RecordHeader properties. Like the other classes
    /// that follow, it only holds data for other code to fill and read, with no checks of its own.
    /// </summary>
    public class BankRecordHeaderInfo : RecordHeader
    {
        public BankRecordHeaderInfo()
        {}
        public uint BankId
        {
            get;
            set;
        }
        public string Subtitle
        {
            get;
            set;
        }
        public string Author
        {
            get;
            set;
        }
        public string Publisher
        {
            get;
            set;
        }
        public string Copyright
        {
            get;
            set;
        }
        public string BookName
        {
            get;
            set;
        }
        public string CoverPicturePath
        {
            get;
            set;
        }
        public string AlternativeBankPath
        {
            get;
            set;
        }
        public uint AlternateBankId
        {
            get;
            set;
        }
        public string StateObjectivesFilePath
        {
            get;
            set;
        }
        public uint[] AvailableQuestionTypeCounts
        {
            get;
            set;
        }
        public uint[] AvailableMatchingGroupCounts
        {
            get;
            set;
        }
        public bool OverrideTestPrefs
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Base for BankRecordHeaderInfo and TestRecordHeaderInfo. Every member is an auto-property
    /// with no validation, so array lengths and count fields are not kept in step here.
    /// </summary>
    public class RecordHeader
    {
        #region Constructor
        public RecordHeader()
        {}
        #endregion
        #region Properties
        public string Name
        {
            get;
            set;
        }
        public string Password
        {
            get;
            set;
        }
        public uint MaxQuestionId
        {
            get;
            set;
        }
        public uint MaxNarrativeId
        {
            get;
            set;
        }
        public uint MaxGroupId
        {
            get;
            set;
        }
        public string[] StateNames
        {
            get;
            set;
        }
        public bool[] Show
        {
            get;
            set;
        }

        public bool ShowRationale
        {
            get;
            set;
        }
        public bool ShowFeedback
        {
            get;
            set;
        }
        public int BimodalDisplayType
        {
            get;
            set;
        }
        public int StartingPageNumber
        {
            get;
            set;
        }
        public int NumColumns
        {
            get;
            set;
        }
        public byte SectionPageBreak
        {
            get;
            set;
        }
        public byte VerticalLine
        {
            get;
            set;
        }
        public byte HorizontalLine
        {
            get;
            set;
        }
        /// <summary>
        /// An array of globalFontInfo entries. Its length and indexing are defined by the code that
        /// fills it, not by this class.
        /// </summary>
        public globalFontInfo[] Font
        {
            get;
            set;
        }
        public int NumberStyle
        {
            get;
            set;
        }
        public int ChoiceStyle
        {
            get;
            set;
        }
        public byte ChoiceChar
        {
            get;
            set;
        }
        public MultipleChoiceSequence McChoiceSequence
        {
            get;
            set;
        }
        public int StartingQuestionNumber
        {
            get;
            set;
        }
        public byte TfShowChoices
        {
            get;
            set;
        }
        public byte McConservePaper
        {
            get;
            set;
        }
        public byte NumberContinuously
        {
            get;
            set;
        }
        public byte AllowMixedTypes
        {
            get;
            set;
        }
        public int[] DefaultPoints
        {
            get;
            set;
        }
        public DisplayPoints DisplayPlacement
        {
            get;
            set;
        }
        /// <summary>
        /// These counts are set independently of any list of questions, narratives or groups, and
        /// nothing here checks them against one.
        /// </summary>
        public int NumQuestions
        {
            get;
            set;
        }
        public int NumNarratives
        {
            get;
            set;
        }
        public int NumMatchingGroups
        {
            get;
            set;
        }
        public bool LockedForEditing
        {
            get;
            set;
        }
        public int[] TypeOrder
        {
            get;
            set;
        }
        public string MiscLabel
        {
            get;
            set;
        }
        public string MiscName
        {
            get;
            set;
        }
        public string OtherLabel
        {
            get;
            set;
        }
        public string OtherName
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// Font settings record used as the element type of RecordHeader.Font. It holds values only.
    /// </summary>
    public class globalFontInfo
    {
        #region Constructor
        public globalFontInfo()
        {
        }
        #endregion
        #region Properties
        public ushort DataMask
        {
            get;
            set;
        }
        public string FontName
        {
            get;
            set;
        }
        public byte PitchAndFamily
        {
            get;
            set;
        }
        public byte CharSet
        {
            get;
            set;
        }
        public byte OutPrecision
        {
            get;
            set;
        }
        public UInt64 TextFace
        {
            get;
            set;
        }
        public UInt64 TextMask
        {
            get;
            set;
        }
        public UInt16 PointSize
        {
            get;
            set;
        }
        public UInt64 TextColor
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// Test header values layered on RecordHeader, including one BankDetails entry per bank.
    /// </summary>
    public class TestRecordHeaderInfo : RecordHeader
    {
        #region Constructor
        public TestRecordHeaderInfo()
        {}
        #endregion
        #region Properties
        public bool ShowTestTitle
        {
            get;
            set;
        }
        public bool[] HasWPInstruction
        {
            get;
            set;
        }
        public bool[] HasHeader
        {
            get;
            set;
        }
        public bool[] HasFooter
        {
            get;
            set;
        }
        public int TestVersion
        {
            get;
            set;
        }
        public bool[] LeaveSpace
        {
            get;
            set;
        }
        public int ExtraVerticalSpace
        {
            get;
            set;
        }
        public byte ShowAnswerLines
        {
            get;
            set;
        }
        public string QuickStyleID
        {
            get;
            set;
        }      
        public byte UseQBPoints
        {
            get;
            set;
        }
        /// <summary>
        /// numBanks is a separate property, and nothing in this class ties it to the length of
        /// BankDetails.
        /// </summary>
        public BankDetails[] BankDetails
        {
            get;
            set;
        }
        public int numBanks
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// Per-bank entry stored in TestRecordHeaderInfo.BankDetails.
    /// </summary>
    public class BankDetails
    {
        #region Constructor
        public BankDetails()
        { }
        #endregion
        #region Properties
        public long BankId
        {
            get;
            set;
        }
        public string BankName
        {
            get;
            set;
        }
        public string[] Language
        {
            get;
            set;
        }
        public string AlternateBankPath
        {
            get;
            set;
        }
        public long AlternateBankID
        {
            get;
            set;
        }
        #endregion

    }
    #endregion
    #region Classes for Bitmap Generation
    /// <summary>
    /// Pairs an equation record with its rendered bitmap. UpdateEqAndGraphContent refreshes
    /// equationBitmap and isDisplayed from eqRecord after each recalculation.
    /// </summary>
    public class ExamViewEquation
    {
        public ExamViewEquation()
        { }
        public EquationRecord eqRecord
        {
            get;
            set;
        }
        public Bitmap equationBitmap
        {
            get;
            set;
        }
        /// <summary>
        /// Set from the record's condition by UpdateEqAndGraphContent. The bitmap is regenerated
        /// even when this is false.
        /// </summary>
        public bool isDisplayed;
        public string altText;
    }

    /// <summary>
    /// Counts and sizes read from packed equation data. The class only stores them and checks none
    /// of them against array lengths.
    /// </summary>
    public class EquationPackedHeaderRecord
    {
        public ulong dataVersion
        {
            get;
            set;
        }
        public long size
        {
            get;
            set;
        }
        public int textLength
        {
            get;
            set;
        }
        public int numPiles
        {
            get;
            set;
        }
        public int numSlots
        {
            get;
            set;
        }
        public int numTemplates
        {
            get;
            set;
        }
        public int numStyles
        {
            get;
            set;
        }
        public int alignment
        {
            get;
            set;
        }
        public int numVariables
        {
            get;
            set;
        }
        public int numShapes
        {
            get;
            set;
        }
        public EquationPackedHeaderRecord()
        { }
    }

    public class EquationPackedStyleRecord
    {
        public int masterDataIndex
        {
            get;
            set;
        }
        public int overrideDataIndex
        {
            get;
            set;
        }
        public int size
        {
            get;
            set;
        }
        public EquationPackedStyleRecord()
        { }
    }

    public class EquationPackedPileRecord
    {
        public  int alignment;

        public EquationPackedPileRecord()
        { }
    }

    /// <summary>
    /// Holds string and int forms of the template type and subtype as separate properties, and this
    /// class does not keep the two forms in step.
    /// </summary>
    public class EquationPackedTemplateRecord
    {
        public int defaultSize
        {
            get;
            set;
        }
        public int numPiles
        {
            get;
            set;
        }
        public int extraInfoSize
        {
            get;
            set;
        }
        public string TemplateType
        {
            get;
            set;
        }
        public string TemplateSubType
        {
            get;
            set;
        }
        public int templateType
        {
            get;
            set;
        }
        public int templateSubType
        {
            get;
            set;
        }
        public EquationMatrixTemplateRecord matrixTemplate
        {
            get;
            set;
        }
        public EquationPackedTemplateRecord()
        { }
    }

    public class EquationPackedStyleDataRecord
    {
        public int nameOffset
        {
            get;
            set;
        }
        public int charSet
        {
            get;
            set;
        }
        public bool isBold
        {
            get;
            set;
        }
        public bool isItalic
        {
            get;
            set;
        }
        public EquationPackedStyleDataRecord()
        { }
    }

    public class EquationPackedPrefRecord
    {
        public int[] defaultSpacing
        {
            get;
            set;
        }
        public int[] defaultSize
        {
            get;
            set;
        }
        public EquationPackedStyleDataRecord[] defaultStyleData
        {
            get;
            set;
        }
        public int defaultZoom
        {
            get;
            set;
        }
        public string fontName
        {
            get;
            set;
        }
        public string[] fontNames
        {
            get;
            set;
        }
        public EquationPackedPrefRecord()
        { }
    }

    public class EquationMatrixTemplateRecord   // contained in template
    {
        public int columnAlign
        {
            get;
            set;
        }
        public int rowAlign
        {
            get;
            set;
        }
        public int numColumns
        {
            get;
            set;
        }
        public int numRows
        {
            get;
            set;
        }
        public bool equalColumnWidths
        {
            get;
            set;
        }
        public bool equalRowHeights
        {
            get;
            set;
        }
        public long lineColor
        {
            get;
            set;
        }
        public string lineStyle
        {
            get;
            set;
        }
        public int[] linePosition
        {
            get;
            set;
        }
        public EquationMatrixTemplateRecord()
        {}
    }

    // hydrated classes
    public class EquationStyleDataRecord
    {
        public string fontName;
        public int charSet;      // More field in packed data.
        public bool isBold;      // More field in packed data.
        public bool isItalic;    // More field in packed data.
    }

    public class EquationPrefRecord
    {
        public int[] defaultSpacing;
        public EquationStyleDataRecord[] defaultStyleData;
        public int[] defaultSize;
        public int defaultZoom;
    }

    public class EquationTemplateRecord
    {
        public int x;
        public int y;
        public int width;
        public int height;
        public int baseline;
        public int codePosition;
        public int defaultSize;
        public int beginPileIndex;
        public int endPileIndex;
        public int spaceBefore;
        public long flags;
        public long templateType;
        public long templateData;
        public long templateSubType;
        public byte[] templateData_Matrix;
    }

    public class EquationPileRecord
    { 
        public int x;
        public int y;
        public int width;
        public int height;
        public int baseline;
        public int beginSlotIndex;
        public int endSlotIndex;
        public int parentTemplateIndex;
        public int alignment;
        public int alignPosition;
        public int defaultSize;
        public long flags;
    }

    public class EquationSlotRecord
    {
        public int x;
        public int y;
        public int width; 
        public int height;
        public int baseline;
        public int alignPosition;
        public int spaceWidth;
        public int minimumGap;
        public int emWidth;
        public int periodWidth;
        public int normalHeight;
        public int normalDescent;
        public int beginPosition;
        public int parentPileIndex;
        public int defaultSize;
        public long flags;
        public SubscriptType eSubscriptType;
    }

    /// <summary>
    /// UpdateRecalculateValueText matches variableName against ExamViewVariables.name under
    /// case-sensitive comparison and overwrites variableText with that variable's stringValue.
    /// </summary>
    public class EquationVariableRecord
    {
        public int beginPosition;
        public int width;
        public string variableName;
        public string variableText;
    }

    // compressed
    public class EquationShapeRecord
    {
        public int beginPosition;
        public int width;
        public int height;
        public int baseline;
        public int shapeType;
        public int spaceBefore;
    }

    public class EquationStyleRecord
    {
        public int beginPosition;
        public int masterDataIndex;
        public int overrideDataIndex;
        public int size;
    }

    public partial class EquationRecord
    {
        /// <summary>
        /// Created together with the record, so equationPrefs is never null on a new
        /// EquationRecord, while its own arrays start as null.
        /// </summary>
        public EquationPrefRecord equationPrefs = new EquationPrefRecord();

        public int cursor;
        public int beginSelect;
        public int endSelect;
        public int mostRecentStyle;
        public int mostRecentSize;
        public int zoomFactor;

        public int anchorChar;
        public long hOffset;
        public long vOffset;

        public bool isTracking;
        public bool isDirty;
        public bool inFocus;
        public bool isTarget;
        public int oldTextAlign;
        public int oldBkMode;
        public int nestingLevel;
        public int DataSize;

        /// <summary>
        /// These counts sit beside the arrays further down, and this class does not keep the two in
        /// step.
        /// </summary>
        public int textLength;
        public int numTemplates;
        public int numPiles;
        public int numSlots;
        public int numVariables;
        public int numShapes;
        public int numStyles;
        public int numStyleData;
        public int numSizes;
        public int extraData;

        public byte[] equationText;
        /// <summary>
        /// Passed to WPEquation.IsEquationDisplayed by UpdateEqAndGraphContent to set
        /// ExamViewEquation.isDisplayed.
        /// </summary>
        public string condition;

        public EquationPackedHeaderRecord header;
        public EquationTemplateRecord[] templateList;
        public EquationPileRecord[] pile;
        public EquationSlotRecord[] slot;
        /// <summary>
        /// Scanned in order by UpdateRecalculateValueText, which stops at the first null entry.
        /// </summary>
        public EquationVariableRecord[] variable;
        public EquationShapeRecord[] shape;
        public EquationStyleRecord[] style;
        public EquationStyleDataRecord[] styleData;
    }

    public class EquationFontInfo
    {
        public int lineHeight;
        public int avgCharWidth;
        public int spaceWidth;
        public int emWidth;
        public int emHeight;
        public int periodWidth;
        public int ascent;
        public int descent;
        public int leading;
        public int overhang;
        public int charSlopeRise;
        public int charSlopeRun;
    }
    #endregion
    #region Classes for Fields
    /// <summary>
    /// Holds a field's id, justification and name as plain properties set by other code.
    /// </summary>
    public class ExamViewField
    {
        #region Constructor
        public ExamViewField()
        { }
        #endregion
        #region Properties
        public short FieldID
        {
            get;
            set;
        }
        public short Justification
        {
            get;
            set;
        }
        public string FieldName
        {
            get;
            set;
        }
        #endregion
    }
    #endregion
}
