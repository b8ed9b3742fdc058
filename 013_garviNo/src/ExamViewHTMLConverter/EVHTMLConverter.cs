/*
 * Turns parsed exam questions into one HTML page plus PNG files written beside it. Convert first
 * rebuilds each word-processor block's StyledText as span-wrapped HTML through ApplyStyles.
 * ProcessWPData then swaps the bracketed object and table placeholders in that text for images,
 * links, variable values and HTML tables. RenderQuestion and RenderPage fill HTML templates by
 * plain string replacement. The templates are read from the program's own directory into instance
 * fields on the first Convert call and reused after that. Images get random names in the output
 * folder, and every PNG in the program directory is copied there as well.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.ExamViewContent;
using garviNo.ExamViewHTMLConversion;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace garviNo.ExamViewHTMLConverter
{
    /// <summary>
    /// Instance state is only the cached template strings, the Random used for choice-list
    /// variables and IsDiagnostic. The HTML-building helpers are static and share nothing but the
    /// logger, so they depend only on their arguments and the records they mutate.
    /// </summary>
    public class EVHTMLConverter
    {
        /// <summary>
        /// Resolved once, when the type is first used, through the application container; the
        /// static helpers log through it too.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(EVHTMLConverter));
        /// <summary>
        /// A variable's stringValue whose first character has this code is a special value, and its
        /// second character is one of the codes below; ProcessWPData checks the first character and
        /// ConvertSpecialVariable switches on the second.
        /// </summary>
        private const int VAR_SPECIAL = 1;
        /// <summary>
        /// Codes matched against the second character of a special variable string.
        /// ConvertSpecialVariable formats the fraction, decimal, square-root and symbol codes; for
        /// any other code the text after the two-character prefix is returned unchanged.
        /// </summary>
        private const int VAR_SQRS = 128;
        private const int VAR_FRACS = 129;
        private const int VAR_SFRACS = 130;
        private const int VAR_MIXFRACS = 131;
        private const int VAR_SMIXFRACS = 132;
        private const int VAR_NUMERICLIST = 134;
        private const int VAR_STRINGLIST = 135;
        private const int VAR_DECS = 136;
        private const int VAR_RFRACS = 137;
        private const int VAR_SRFRACS = 138;
        private const int VAR_SYMBOL = 139;

        /// <summary>
        /// All template fields are filled together on the first Convert call, with questionTemplate
        /// being null as the only test, so a later call on the same instance reuses them, including
        /// the page template chosen the first time.
        /// </summary>
        private string questionTemplate;
        private string pageTemplate;
        private string feedbackTemplate;
        private string narrativeTemplate;
        private string answerOptionsTemplate;
        private string answerOptionTemplate;
        private string answerOptionRow1Template;
        private string answerOptionRow2Template;
        private string keywordTemplate;
        private string keywordsTemplate;
        private string keywordCellTemplate;
        private string answerFeedbacksTemplate;
        private string answerFeedbackTemplate;
        private string rationaleTextTemplate;
        private string learningObjectiveTemplate;
        private string metaNavigationTemplate;

        /// <summary>
        /// Used only to pick an entry for choice-list variables in GetVariableValue.
        /// </summary>
        private Random r = new Random(Environment.TickCount);

        /// <summary>
        /// Copied into the PageModel by Convert; nothing else in this class reads it.
        /// </summary>
        public bool IsDiagnostic { get; set; }

        public EVHTMLConverter()
        {
        }

        /// <summary>
        /// True only for bimodal questions with display mode 0 and for true/false, yes/no and
        /// yes/no/uncertain questions, and only when both ExtractedValues and AnswerChoices are
        /// present; Convert builds answer options only when this holds.
        /// </summary>
        private bool HasChoices(ExamViewQuestion question)
        {
            return
                ((question.Type == QuestionType.Bimodal && question.QuestionType.bi.DisplayMode == 0) ||
                 question.Type == QuestionType.TrueFalse ||
                 question.Type == QuestionType.YesNo ||
                 question.Type == QuestionType.YesNoUncertain) &&
                 question.ExtractedValues != null && question.AnswerChoices != null;
        }

        /// <summary>
        /// Only the choice-list case of a type-0 variable yields a value. Types 1 to 4 just write
        /// their name to the console and, like any other type, return an empty string.
        /// </summary>
        private String GetVariableValue(ExamViewVariables varInfo, int objectIndex)
        {
            String output = String.Empty;
            if (varInfo.varType == 0)
            {
                if (varInfo.algType == 0)
                {
                }
                else if (varInfo.algType == 1)
                {
                    double result = 0d;

                    if (varInfo.format == 1)
                        output = String.Format("{0:N" + varInfo.numDecimalPlaces + "}", result);
                    else if (varInfo.format == 2)
                        output = String.Format("{0:n" + varInfo.numDecimalPlaces + "}", result);
                    else if (varInfo.format == 3)
                        output = String.Format("{0:0.###E-000 0:n}", result);
                    else if (varInfo.format == 4)
                        output = String.Format("{0:0.###E-000 0:n}", result);
                    else if (varInfo.format == 5)
                        output = String.Format("{0:0.###E-000 0:n}", result);
                    else if (varInfo.format == 6)
                        output = String.Format("{0:n" + varInfo.numDecimalPlaces + "}", result);
                    else
                        output = String.Format("{0:n" + varInfo.numDecimalPlaces + "}", result);
                }
                else if (varInfo.algType == 2)
                {
                    // Choice list.
                    String[] parts = varInfo.definition.Split(new char[] { ',' });
                    // d starts out of range so the loop runs at least once; NextDouble is below 1,
                    // so the first draw already gives an index from 0 to parts.Length - 1 and the
                    // loop ends.
                    int d = parts.Length + 1;
                    while (d >= parts.Length)
                    {
                        d = (int)((r.NextDouble() * parts.Length));
                    }
                    // Drops the first and last character of the chosen entry, so each entry must
                    // be at least two characters long. The definition is split on every comma with
                    // no escaping, so an entry cannot itself hold a comma.
                    output = parts[d].Substring(1, parts[d].Length - 2);
                }
                else if (varInfo.algType == 2)
                {
                }
            }
            else if (varInfo.varType == 1)
            {
                Console.Out.WriteLine("Constant");
            }
            else if (varInfo.varType == 2)
            {
                Console.Out.WriteLine("Function Type = 2");
            }
            else if (varInfo.varType == 3)
            {
                Console.Out.WriteLine("Condition Type = 3");
            }
            else if (varInfo.varType == 4)
            {
                Console.Out.WriteLine("Keyword Type = 4");
            }

            return output;
        }

        /// <summary>
        /// Precedence is the local standard, then the national one, then the first non-empty state
        /// standard; the result is empty when all are missing.
        /// </summary>
        private string GetStandard(ExamViewQuestion question)
        {
            string result = string.Empty;

            if (!string.IsNullOrEmpty(question.QuestionInfo.LocalStandard))
            {
                result = question.QuestionInfo.LocalStandard;
            }
            else if (!string.IsNullOrEmpty(question.QuestionInfo.NationalStandard))
            {
                result = question.QuestionInfo.NationalStandard;
            }

            // Reached only when neither the local nor the national standard is set; a null
            // StateStandard list leaves the result empty.
            if (string.IsNullOrEmpty(result))
            {
                if (question.QuestionInfo.StateStandard != null)
                {
                    foreach (string stateStandard in question.QuestionInfo.StateStandard)
                    {
                        if (!string.IsNullOrEmpty(stateStandard))
                        {
                            result = stateStandard;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the bitmap as a PNG into outputPath under a fresh 32-hex-digit GUID name, then
        /// replaces every copy of the placeholder with an img tag. outputPath is concatenated
        /// directly, so it must already end with a separator, which Convert ensures.
        /// </summary>
        private static string CreateReferencedContentImage(string wpText, Bitmap bitmap, string objectIndexType, int objectIndex, string outputPath)
        {
            Guid guid = Guid.NewGuid();
            string imageName = guid.ToString().Replace("{", string.Empty).Replace("}", string.Empty).Replace("-", string.Empty) + ".png";
            // With a null bitmap or path no file is written, but the placeholder is still replaced
            // by an img tag naming the new file; the missing-bitmap branches of ProcessWPData rely
            // on this to drop the placeholder.
            if (outputPath != null && bitmap != null)
            {
                bitmap.Save(outputPath + imageName);
            }
            wpText = wpText.Replace("[" + objectIndexType + " Object Index:" + objectIndex + "]", "<img style=\"vertical-align:middle\" src=\"" + imageName + "\" />");

            return wpText;
        }

        /// <summary>
        /// Like CreateReferencedContentImage, but it also sizes the img tag: each bitmap dimension
        /// is scaled by the ratio of the record's frame size to the picture's ideal size.
        /// </summary>
        private static string CreateReferencedContentImageForPictureObject(string wpText, ObjectRecord record, string objectIndexType, int objectIndex, string outputPath)
        {
            string imageName;
            Guid guid = Guid.NewGuid();
            imageName = guid.ToString().Replace("{", string.Empty).Replace("}", string.Empty).Replace("-", string.Empty) + ".png";

            int width = 0;
            int height = 0;
            if (outputPath != null && record.PictureObject.pDIB.ImageBitmap != null)
            {
                record.PictureObject.pDIB.ImageBitmap.Save(outputPath + imageName);
                width = record.PictureObject.pDIB.ImageBitmap.Width;
                height = record.PictureObject.pDIB.ImageBitmap.Height;
            }
            // Example: a 200-pixel-wide bitmap in a frame 300 units wide with an idealWidth of 150
            // gives a ratio of 2 and width="400px"; height is worked out the same way from the
            // frame's top and bottom.
            float multiple_x = (float)(record.frameRect.right - record.frameRect.left) / record.PictureObject.idealWidth;
            float multiple_y = (float)(record.frameRect.bottom - record.frameRect.top) / record.PictureObject.idealHeight;
            string widthstr = string.Format("width=\"{0}px\"", width * multiple_x);
            string heightstr = string.Format("height=\"{0}px\"", height * multiple_y);
            wpText = wpText.Replace("[" + objectIndexType + " Object Index:" + objectIndex + "]", "<img src=\"" + imageName + "\" " + widthstr + " " + heightstr + " />");

            return wpText;
        }

        /// <summary>
        /// Resolves placeholders in wpText against wpData until none are left. It first handles
        /// "[type Object Index:n]" tags, then "[type Table Index:n]" tags, and calls itself for
        /// each table cell's text. objectIndexType must match the prefix written into the text,
        /// such as Question, Answer or Narrative.
        /// </summary>
        public static string ProcessWPData(WordProcessorData wpData, string wpText, string outputPath, string objectIndexType)
        {
            string result = wpText;

            bool objectFound = true;

            //Pictures, fields, equations, graphs, variables, and hyperlinks
            while (objectFound)
            {
                // Length of "[" plus " Object Index:" is 15, so counter is where the digits start.
                // Example: type Question (8 letters) gives 23, and "[Question Object Index:12]"
                // yields "12".
                int counter = objectIndexType.Length + 15;
                int indexOfObjectIndex = result.IndexOf("[" + objectIndexType + " Object Index:");

                if (indexOfObjectIndex < 0)
                {
                    objectFound = false;
                    continue;
                }

                string searchString = result.Substring(indexOfObjectIndex);
                // The number ends at the first "]" after the tag start; int.Parse throws on
                // anything else, which Convert catches for the whole question.
                searchString = searchString.Substring(counter, searchString.IndexOf("]") - counter);
                int objectIndex = int.Parse(searchString);
                // The parsed number indexes objectList directly. Every branch below replaces this
                // tag (all copies of it), which is what lets the loop end.
                ObjectRecord record = wpData.objectList[objectIndex];

                //Pictures
                if (record.objType == ObjectType.PICTURE)
                {
                    // A picture without a bitmap still becomes an img tag via the null-bitmap
                    // path, so the tag is removed and the error is logged.
                    if (record.PictureObject == null || record.PictureObject.pDIB == null || record.PictureObject.pDIB.ImageBitmap == null)
                    {
                        log.Error("Picture object is missing bitmap");
                        result = CreateReferencedContentImage(result, null, objectIndexType, objectIndex, outputPath);
                    }
                    else
                    {
                        result = CreateReferencedContentImageForPictureObject(result, record, objectIndexType, objectIndex, outputPath);
                    }
                }
                //Fields (stock phrases)
                else if (record.objType == ObjectType.FIELD)
                {
                    // A field placeholder becomes the field's name as plain text.
                    result = result.Replace("[" + objectIndexType + " Object Index:" + objectIndex + "]", record.FieldObject.FieldName);
                }
                //Equations
                else if (record.objType == ObjectType.EQUATION)
                {
                    // Equations render as images only when isDisplayed is set; hidden ones are
                    // removed from the text.
                    if (record.EquationObject == null || record.EquationObject.equationBitmap == null)
                    {
                        log.Error("Equation object is missing bitmap");
                        result = CreateReferencedContentImage(result, null, objectIndexType, objectIndex, outputPath);
                    }
                    else if (record.EquationObject.isDisplayed)
                    {
                        result = CreateReferencedContentImage(result, record.EquationObject.equationBitmap, objectIndexType, objectIndex, outputPath);
                    }
                    else
                    {
                        result = result.Replace("[" + objectIndexType + " Object Index:" + objectIndex + "]", string.Empty);
                    }
                }
                //Graphs
                else if (record.objType == ObjectType.GRAPH)
                {
                    if (record.GraphObject == null || record.GraphObject.graphBitmap == null)
                    {
                        log.Error("Graph object is missing bitmap");
                        result = CreateReferencedContentImage(result, null, objectIndexType, objectIndex, outputPath);
                    }
                    else
                    {
                        result = CreateReferencedContentImage(result, record.GraphObject.graphBitmap, objectIndexType, objectIndex, outputPath);
                    }
                }
                //Variables
                else if (record.objType == ObjectType.VARIABLE)
                {
                    if (record.VariableInfo == null)
                    {
                        log.Error("Record is missing variableInfo");
                        result = result.Replace("[" + objectIndexType + " Object Index:" + objectIndex + "]", string.Empty);
                    }
                    else
                    {
                        // Scientific-notation variables are recognised by their definition, and
                        // other special values by a first character of VAR_SPECIAL; anything else
                        // is inserted as its stored string.
                        string varValue = record.VariableInfo.stringValue;

                        //Variables defined as scientific notation are formatted like so
                        if (record.VariableInfo.definition != null && record.VariableInfo.definition.StartsWith("sciens"))
                        {
                            // Only definitions starting with "sciens" take this path, even if
                            // stringValue also starts with the special marker.
                            varValue = ConvertScientificNotationVariable(record);
                        }
                        //Otherwise, let's check if it's a special variable (like fractions) being displayed
                        else if (varValue.Length > 0 && varValue[0] == System.Convert.ToChar(VAR_SPECIAL))
                        {
                            // The Length check keeps an empty stringValue from being indexed; the
                            // empty value then simply removes the tag.
                            varValue = ConvertSpecialVariable(varValue);
                        }

                        result = result.Replace("[" + objectIndexType + " Object Index:" + objectIndex + "]", varValue);
                    }
                }
                //Hyperlinks
                else if (record.objType == ObjectType.HYPERLINK)
                {
                    // Both the URL and the display text are HTML-encoded before being put into the
                    // attribute and the link body.
                    string encodedUrl = WebUtility.HtmlEncode(record.HyperlinkObject.UrlText);
                    string encodedDisplayText = WebUtility.HtmlEncode(record.HyperlinkObject.DisplayText);
                    if (Platform.isWindows)
                    {
                        result = result.Replace("[" + objectIndexType + " Object Index:" + objectIndex + "]", "<a href=\"" + encodedUrl + "\" target=\"_blank\">" + encodedDisplayText + "</a>");
                    }
                    else
                    {
                        // Off Windows, the link also calls
                        // window.NativeMessageReceiver.showUrlInNewWindow_ with its href on
                        // mouse-up, besides target _blank.
                        result = result.Replace("[" + objectIndexType + " Object Index:" + objectIndex + "]", "<a href=\"" + encodedUrl + "\" target=\"_blank\" onmouseup=\"window.NativeMessageReceiver.showUrlInNewWindow_(this.getAttribute('href'));\">" + encodedDisplayText + "</a>");
                    }
                }
                //Labels
                else if (record.objType == ObjectType.Label)
                {
                    // Labels are not rendered; they leave a literal "[LABEL]" marker.
                    result = result.Replace("[" + objectIndexType + " Object Index:" + objectIndex + "]", "[LABEL]");
                }
                //Other records that carry a graph
                else if ((null != record.GraphObject))
                {
                    // Records of any other type that still carry a graph or an equation get the
                    // same image handling as the GRAPH and EQUATION types above.
                    if (record.GraphObject.graphBitmap == null)
                    {
                        log.Error("Record.graphObject is missing bitmap");
                        result = CreateReferencedContentImage(result, null, objectIndexType, objectIndex, outputPath);
                    }
                    else
                    {
                        result = CreateReferencedContentImage(result, record.GraphObject.graphBitmap, objectIndexType, objectIndex, outputPath);
                    }
                }
                //Other records that carry an equation
                else if ((null != record.EquationObject))
                {
                    if (record.EquationObject.equationBitmap == null)
                    {
                        log.Error("Equation object is missing bitmap");
                        result = CreateReferencedContentImage(result, null, objectIndexType, objectIndex, outputPath);
                    }
                    else if (record.EquationObject.isDisplayed)
                    {
                        result = CreateReferencedContentImage(result, record.EquationObject.equationBitmap, objectIndexType, objectIndex, outputPath);
                    }
                    else
                    {
                        result = result.Replace("[" + objectIndexType + " Object Index:" + objectIndex + "]", string.Empty);
                    }
                }
                else
                {
                    // Records with nothing usable leave a literal "[UNKNOWN]" marker so the loop
                    // can move on.
                    result = result.Replace("[" + objectIndexType + " Object Index:" + objectIndex + "]", "[UNKNOWN]");
                }
            }

            bool tableFound = true;

            while (tableFound)
            {
                // Length of "[" plus " Table Index:" is 14. Example: "[Question Table Index:3]"
                // gives counter 23 and table number 3.
                int counter = objectIndexType.Length + 14;
                string tableTag = "[" + objectIndexType + " Table Index:";
                int indexOfTableTag = result.IndexOf(tableTag);

                if (indexOfTableTag < 0)
                {
                    tableFound = false;
                    continue;
                }

                string tableSearchString = result.Substring(indexOfTableTag);
                tableSearchString = tableSearchString.Substring(counter, tableSearchString.IndexOf("]") - counter);
                int tableIndex = int.Parse(tableSearchString);

                StringBuilder sb = new StringBuilder();

                // The column count is the widest row that has no row-merged cell. xStartPosition
                // is the summed cell width of the first such unmerged row whose first cell has a
                // non-zero CellIndex, and it is set only while it is still zero.
                int maxNumberOfColumns = 0;
                int xStartPosition = 0;
                //First, figure out how many columns this table should have
                //We discount any rows that have merged cells
                foreach (garviNo.ExamViewContent.Row row in wpData.TablesInfo[tableIndex].Rows)
                {
                    bool ok = true;
                    foreach (garviNo.ExamViewContent.Column column in row.Columns)
                    {
                        if (column.isRowMerged)
                        {
                            ok = false;
                            break;
                        }
                    }
                    if (row.Columns != null && row.Columns.Count > maxNumberOfColumns)
                    {
                        if (ok)
                            maxNumberOfColumns = row.Columns.Count;
                    }
                    // Columns[0] is read without checking for an empty row, so every row must have
                    // at least one column.
                    if (xStartPosition == 0 && row.Columns[0].CellIndex != 0)
                    {
                        if (ok)
                        {
                            for (int i = 0; i < row.Columns.Count; i++)
                            {
                                xStartPosition += row.Columns[i].Info.cellWidth;
                            }
                        }
                    }
                }

                //Now, create the table.
                string xStart = string.Empty;

                // xStart is empty here, so the table's inline style carries only border-collapse.
                sb.Append("<table style=\"border-collapse:collapse;" + xStart + "\">");

                for (int i = 0; i < wpData.TablesInfo[tableIndex].Rows.Count; i++)
                {
                    sb.Append("<tr>");
                    bool columnSpan = false;
                    for (int j = 0; j < wpData.TablesInfo[tableIndex].Rows[i].Columns.Count; j++)
                    {
                        // A row-merged cell spans every row of the table, not only the rows it
                        // covers.
                        int rowSpan = 1;
                        if (wpData.TablesInfo[tableIndex].Rows[i].Columns[j].isRowMerged)
                            rowSpan = wpData.TablesInfo[tableIndex].Rows.Count;

                        int colSpan = 1;
                        string cellExtendedStyle = string.Empty;
                        //If there are fewer columns than the widest row, the last cell spans the remaining columns and is centered
                        if (wpData.TablesInfo[tableIndex].Rows[i].Columns.Count < maxNumberOfColumns && maxNumberOfColumns > 1 && j == wpData.TablesInfo[tableIndex].Rows[i].Columns.Count - 1)
                        {
                            // Example: with 4 columns at most, the last cell of a 2-cell row (j =
                            // 1) gets colspan 3 and is centered. columnSpan then stops the filler
                            // cells below from being added.
                            colSpan = maxNumberOfColumns - j;
                            cellExtendedStyle = "text-align: center;";
                            columnSpan = true;
                        }
                        //(see Rules of Exponent, e.g.) A first-row cell at least as wide as the start offset spans the whole table.
                        else if (i == 0 && xStartPosition > 0 && !wpData.TablesInfo[tableIndex].Rows[i].Columns[j].isRowMerged && wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.cellWidth >= xStartPosition)
                        {
                            // This and the next rule apply only to first-row cells that are not
                            // row-merged. The next rule compares a cell only with the cell at the
                            // same position in the second row and always uses a span of 2.
                            colSpan = maxNumberOfColumns;
                            cellExtendedStyle = "text-align: center;";
                            columnSpan = true;
                        }
                        //(see Theatre Trivia, e.g.) If a first-row cell is wider than the cell below it, it is merged with an adjacent cell, so center it
                        else if (i == 0 && !wpData.TablesInfo[tableIndex].Rows[i].Columns[j].isRowMerged && (i + 1 < wpData.TablesInfo[tableIndex].Rows.Count && j < wpData.TablesInfo[tableIndex].Rows[i + 1].Columns.Count && wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.cellWidth > wpData.TablesInfo[tableIndex].Rows[i + 1].Columns[j].Info.cellWidth))
                        {
                            colSpan = 2;
                            cellExtendedStyle = "text-align: center;";
                            columnSpan = true;
                        }

                        string cellStyle = string.Empty;

                        // A border type of 0 means no border; any other type becomes a 1px solid
                        // line in the border's color.
                        if (wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.borderInfo.bottomInfo.bType == 0)
                        {
                            cellStyle += "border-bottom:none;";
                        }
                        else
                        {
                            cellStyle += "border-bottom:1px solid " + GetHTMLColor(wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.borderInfo.bottomInfo.bColor, false, false) + ";";
                        }

                        if (wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.borderInfo.topInfo.bType == 0)
                        {
                            cellStyle += "border-top:none;";
                        }
                        else
                        {
                            cellStyle += "border-top:1px solid " + GetHTMLColor(wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.borderInfo.topInfo.bColor, false, false) + ";";
                        }

                        if (wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.borderInfo.leftInfo.bType == 0)
                        {
                            cellStyle += "border-left:none;";
                        }
                        else
                        {
                            cellStyle += "border-left:1px solid " + GetHTMLColor(wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.borderInfo.leftInfo.bColor, false, false) + ";";
                        }

                        if (wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.borderInfo.rightInfo.bType == 0)
                        {
                            cellStyle += "border-right:none;";
                        }
                        else
                        {
                            cellStyle += "border-right:1px solid " + GetHTMLColor(wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.borderInfo.rightInfo.bColor, false, false) + ";";
                        }

                        // The cell's own alignment, when it is one of these values, overrides the
                        // centering chosen by the span rules above.
                        if (wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.hAlignment == HorizontalAlignment.JUST_CENTER || wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.hAlignment == HorizontalAlignment.OffTheLeft)
                        {
                            cellExtendedStyle = "text-align: center;";
                        }
                        else if (wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.hAlignment == HorizontalAlignment.JUST_LEFT)
                        {
                            cellExtendedStyle = "text-align: left;";
                        }
                        else if (wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.hAlignment == HorizontalAlignment.JUST_RIGHT)
                        {
                            cellExtendedStyle = "text-align: right;";
                        }

                        // Cell units are converted to pixels by fixed factors. Example: cellWidth
                        // 1000 gives 95px and textHeight 400 gives 30px; the casts truncate.
                        int pixelWidth = (int)(wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.cellWidth * 0.095f);
                        int pixelHeight = (int)(wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.textHeight * 0.075f);
                        // The attribute string is built open-ended: colspan and rowspan are joined
                        // by closing the previous quote, and the final part closes the last
                        // attribute and the tag.
                        string initialCell = "<td bgcolor=\"" + GetHTMLColorForCell(wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.shading.foreColor, wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.shading.backColor, wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.shading.patternType);

                        if (colSpan > 1)
                            initialCell += "\" colspan=\"" + colSpan;

                        if (rowSpan > 1)
                            initialCell += "\" rowspan=\"" + rowSpan;

                        // The cell's text color is black or white, chosen from the brightness of
                        // the same blended shading color used for bgcolor.
                        initialCell += "\" style=\"width:" + pixelWidth + "px;height:" + pixelHeight + "px;" + cellStyle + "color:" + GetHTMLForegroundColorForCell(wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.shading.foreColor, wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.shading.backColor, wpData.TablesInfo[tableIndex].Rows[i].Columns[j].Info.shading.patternType) + ";" + cellExtendedStyle + "\">";

                        sb.Append(initialCell);

                        // Cell text can itself hold object or table placeholders, so it goes
                        // through this method recursively before being placed in the cell.
                        string cellProcessed = ProcessWPData(wpData, wpData.TablesInfo[tableIndex].Rows[i].Columns[j].StyledText, outputPath, objectIndexType);
                        // This is the only place where initialCell is read back: its bgcolor
                        // supplies the background that the cell text's first color is checked
                        // against.
                        cellProcessed = TestForegroundAndBackgroundColors(cellProcessed, initialCell);

                        sb.Append(cellProcessed);
                        sb.Append("</td>");
                    }
                    // Rows shorter than maxNumberOfColumns get empty bordered cells, unless a span
                    // in this row already fills the width.
                    if (columnSpan == false)
                    {
                        for (int j = wpData.TablesInfo[tableIndex].Rows[i].Columns.Count; j < maxNumberOfColumns; j++)
                        {
                            sb.Append("<td style=\"border:1px solid black;\"></td>");
                        }
                    }

                    sb.Append("</tr>");
                }

                sb.Append("</table>");
                // The tag is rebuilt from the parsed digits, so every copy of this table tag is
                // replaced at once.
                result = result.Replace(tableTag + tableSearchString + "]", sb.ToString());
            }

            // Em dashes and right single quotes are flattened to ASCII after all placeholders are
            // resolved, so this covers cell text and inserted values too.
            result = result.Replace("—", "-");
            result = result.Replace('’', '\'');
            return result;
        }

        /// <summary>
        /// Returns the 7 characters right after the first match of identifier, for example
        /// "#1A2B3C" from "color:#1A2B3C", or empty when there is no match or too little text
        /// follows.
        /// </summary>
        private static string GetColorString(string style, string identifier)
        {
            string result = string.Empty;

            int index = style.IndexOf(identifier);
            if (index >= 0 && index + identifier.Length + 7 <= style.Length)
            {
                result = style.Substring(index + identifier.Length, 7);
            }

            return result;
        }

        /// <summary>
        /// If the first "color:" in the cell text is within 50 RGB units of the cell's bgcolor,
        /// every copy of that color in the text becomes black (when it is near white) or white.
        /// Example: #FFFFFF on #F0F0F0 is about 26 apart, and also within 50 of white, so it
        /// becomes #000000.
        /// </summary>
        private static string TestForegroundAndBackgroundColors(string foreground, string background)
        {
            string foregroundColor = GetColorString(foreground, "color:");
            string backgroundColor = GetColorString(background, "bgcolor=\"");
            double minVariance = 50;

            if (foregroundColor.Length == 7 && backgroundColor.Length == 7)
            {
                double variance = GetColorDifference(foregroundColor, backgroundColor);
                if (variance < minVariance)
                {
                    if (GetColorDifference("#FFFFFF", foregroundColor) < minVariance)
                    {
                        foreground = foreground.Replace(foregroundColor, "#000000");
                    }
                    else
                    {
                        foreground = foreground.Replace(foregroundColor, "#FFFFFF");
                    }
                }
            }

            return foreground;
        }

        /// <summary>
        /// Euclidean distance over R, G and B from 0 to about 441.7. The alpha byte, 0 after
        /// parsing six hex digits, is ignored. Inputs must be "#" plus hex digits, or int.Parse
        /// throws.
        /// </summary>
        private static double GetColorDifference(string color1, string color2)
        {
            Color c1 = Color.FromArgb(int.Parse(color1.Replace("#", ""), NumberStyles.HexNumber));
            Color c2 = Color.FromArgb(int.Parse(color2.Replace("#", ""), NumberStyles.HexNumber));

            double r1 = c1.R;
            double g1 = c1.G;
            double b1 = c1.B;

            double r2 = c2.R;
            double g2 = c2.G;
            double b2 = c2.B;

            double deltaR = r1 - r2;
            double deltaG = g1 - g2;
            double deltaB = b1 - b2;

            double result = Math.Sqrt(Math.Pow(deltaR, 2d) + Math.Pow(deltaG, 2d) + Math.Pow(deltaB, 2d));

            return result;
        }

        /// <summary>
        /// Maps a shading color code from 0 to 15 to a fixed RGB value; any other code falls
        /// through to black.
        /// </summary>
        private static Color GetColorForShadingRecord(byte shadingRecordColor)
        {
            Color pictureColor = Color.Black;

            if (shadingRecordColor == 0)
            {
                pictureColor = Color.FromArgb(255, 255, 255);
            }
            else if (shadingRecordColor == 1)
            {
                pictureColor = Color.FromArgb(0, 0, 0);
            }
            else if (shadingRecordColor == 2)
            {
                pictureColor = Color.FromArgb(0, 0, 255);
            }
            else if (shadingRecordColor == 3)
            {
                pictureColor = Color.FromArgb(0, 204, 255);
            }
            else if (shadingRecordColor == 4)
            {
                pictureColor = Color.FromArgb(0, 255, 0);
            }
            else if (shadingRecordColor == 5)
            {
                pictureColor = Color.FromArgb(204, 0, 0);
            }
            else if (shadingRecordColor == 6)
            {
                pictureColor = Color.FromArgb(255, 0, 0);
            }
            else if (shadingRecordColor == 7)
            {
                pictureColor = Color.FromArgb(255, 255, 0);
            }
            else if (shadingRecordColor == 8)
            {
                pictureColor = Color.FromArgb(255, 255, 255);
            }
            else if (shadingRecordColor == 9)
            {
                pictureColor = Color.FromArgb(0, 0, 153);
            }
            else if (shadingRecordColor == 10)
            {
                pictureColor = Color.FromArgb(0, 153, 0);
            }
            else if (shadingRecordColor == 11)
            {
                pictureColor = Color.FromArgb(153, 0, 0);
            }
            else if (shadingRecordColor == 12)
            {
                pictureColor = Color.FromArgb(96, 0, 0);
            }
            else if (shadingRecordColor == 13)
            {
                pictureColor = Color.FromArgb(153, 153, 0);
            }
            else if (shadingRecordColor == 14)
            {
                pictureColor = Color.FromArgb(102, 102, 102);
            }
            else if (shadingRecordColor == 15)
            {
                pictureColor = Color.FromArgb(192, 192, 192);
            }

            return pictureColor;
        }

        /// <summary>
        /// Linear blend: dist 0 gives l and dist 1 gives r. Example: l 0, r 200, dist 0.25 gives
        /// 50; the byte cast truncates.
        /// </summary>
        private static byte Lerp(byte l, byte r, float dist)
        {
            float left = l;
            float right = r;
            float temp = left + (right - left) * dist;
            return (byte)temp;
        }

        /// <summary>
        /// Blends two shading colors, weighting the foreground by patternPercentage out of 100.
        /// Example: foreground code 1 (0,0,0) over background code 0 (255,255,255) at 25 gives
        /// 191.25 per channel, stored as 191.
        /// </summary>
        private static Color GetColorForCell(byte foreColorValue, byte backColorValue, int patternPercentage)
        {
            Color fore = GetColorForShadingRecord(foreColorValue);
            Color back = GetColorForShadingRecord(backColorValue);

            float pattern = patternPercentage / 100.0f;
            float pattern2 = 1.0f - pattern;

            float R = back.R * pattern2 + fore.R * pattern;
            float G = back.G * pattern2 + fore.G * pattern;
            float B = back.B * pattern2 + fore.B * pattern;

            // The clamps only take effect for a pattern outside 0 to 100, where the blend could
            // leave the byte range.
            if (R < 0.0f) { R = 0.0f; }
            if (R > 255.0f) { R = 255.0f; }
            if (G < 0.0f) { G = 0.0f; }
            if (G > 255.0f) { G = 255.0f; }
            if (B < 0.0f) { B = 0.0f; }
            if (B > 255.0f) { B = 255.0f; }

            return Color.FromArgb((byte)R, (byte)G, (byte)B);
        }

        /// <summary>
        /// The blended color is opaque, so GetHTMLColor can strip the alpha digits safely.
        /// </summary>
        private static string GetHTMLColorForCell(byte foreColorValue, byte backColorValue, int patternPercentage)
        {
            return GetHTMLColor(GetColorForCell(foreColorValue, backColorValue, patternPercentage), false, false);
        }

        /// <summary>
        /// Compares the channel sum with 384, about half of the 765 maximum. Example: the 25% blend
        /// above sums to 573, so the text is black.
        /// </summary>
        private static string GetHTMLForegroundColorForCell(byte foreColorValue, byte backColorValue, int patternPercentage)
        {
            Color pictureColor = GetColorForCell(foreColorValue, backColorValue, patternPercentage);

            // If the background color is brighter than 50% of maximum brightness, return black for the foreground, otherwise return white
            if (pictureColor.R + pictureColor.G + pictureColor.B > 384)
            {
                return "#000000";
            }

            return "#FFFFFF";
        }

        /// <summary>
        /// Turns a value such as "1.23456e+05" into HTML of the form 1.23 × 10 with a raised 5.
        /// Only a lowercase e is recognised, and only the first two parts of the split are used.
        /// </summary>
        private static string ConvertScientificNotationVariable(ObjectRecord record)
        {
            string strScienValue = record.VariableInfo.stringValue;
            int strScienValueDigits = record.VariableInfo.numDecimalPlaces;

            //If this string is scientific notation, it'll have an "e" in it
            if (strScienValue.Contains("e"))
            {
                string[] valParts = strScienValue.Split('e');
                string significand = valParts[0], power = valParts[1];

                //Make sure the significand isn't too long
                int decimalLoc = significand.IndexOf(".");
                // The significand is cut to decimalLoc + numDecimalPlaces characters. Example:
                // "1.23456" with 3 places gives "1.23"; values without a decimal point are left
                // whole.
                if (decimalLoc >= 0 && (significand.Length - decimalLoc) > strScienValueDigits)
                {
                    significand = significand.Substring(0, decimalLoc + strScienValueDigits);
                }

                // Convert.ToInt32 normalises the exponent, so "+05" becomes "5" and "-03" becomes
                // "-3". On failure a warning is logged and the raw exponent text is kept.
                try
                {
                    //Should remove any erroneous (non-integer) characters from power (remove +, and ensure the final value is an integer
                    power = "" + System.Convert.ToInt32(power);
                }
                catch (OverflowException)
                {
                    log.Warn("Could not convert to integer.");
                }
                catch (FormatException)
                {
                    log.Warn("Could not convert to integer.");
                }

                //Format as {significand} x 10^{power}, where power is the exponent of 10 (10 raised to the power)
                strScienValue =
                    "<span style=\"font-family:arial;font-size:65%;\"> " +
                    significand +
                    " × 10</span><span style=\"font-size:50%;vertical-align:top;\">" +
                    power +
                    "</span>";

            }

            // Strings without an "e" are returned exactly as stored.
            return strScienValue;
        }

        /// <summary>
        /// Expects the marker character, then a type code, then the text; strings shorter than two
        /// characters come back unchanged. Unhandled codes lose only the two-character prefix.
        /// </summary>
        private static string ConvertSpecialVariable(string varValue)
        {
            String strValue = varValue;

            //Special is too vague for fractions (alone), which is apparently the second character's value
            if (strValue.Length >= 2)
            {
                //The first bit is just 0x01
                string strSpecialDescriptor = strValue.Substring(0, 2);
                // Logs the numeric type code, then drops the prefix so strValue holds only the
                // value text.
                log.Debug("Handling special variable code [" + (int)strSpecialDescriptor[1] + "]");
                strValue = strValue.Substring(2);

                //This refers to a weird character that isn't handled well by HTML
                if (strValue.Equals("" + '\u00AD'))
                {
                    // U+F0AD is above the 61000 threshold in checkForSymbolsAndAddStyle, so in
                    // answer options and feedback values this character gets wrapped in a
                    // Symbol-font span.
                    strValue = "\uF0AD";
                }

                switch (strSpecialDescriptor[1])
                {
                    case (char)VAR_FRACS:
                    case (char)VAR_SFRACS:
                    case (char)VAR_MIXFRACS:
                    case (char)VAR_SMIXFRACS:
                    case (char)VAR_RFRACS:
                    case (char)VAR_SRFRACS:
                        // The S variants are the same layouts shown at 65% size.
                        bool shouldBeSmall = (strSpecialDescriptor[1] == System.Convert.ToChar(VAR_SFRACS) || strSpecialDescriptor[1] == System.Convert.ToChar(VAR_SRFRACS) || strSpecialDescriptor[1] == System.Convert.ToChar(VAR_SMIXFRACS));

                        //A zero whole number in the first element is dropped
                        string[] fracParts = strValue.Split('/');
                        // Parts are separated by slashes, with the whole number first when there
                        // are three. Example: "0/3/4" becomes "3/4" and shows as a plain fraction,
                        // while "2/3/4" shows 2 followed by 3 over 4. Other part counts leave the
                        // text as it is.
                        if (fracParts.Length == 3 && fracParts[0] == "0")
                        {
                            string[] truncatedParts = new string[2];
                            Array.Copy(fracParts, 1, truncatedParts, 0, 2);
                            fracParts = truncatedParts;
                        }

                        if (fracParts.Length == 2)
                        {
                            strValue = string.Format("<sup>{0}</sup>&frasl;<sub>{1}</sub>", fracParts[0], fracParts[1]);
                        }
                        else if (fracParts.Length == 3)
                        {
                            //This is kept on the same line to prevent spacing issues that appeared when they were split
                            strValue = string.Format("{0}<sup>{1}</sup>&frasl;<sub>{2}</sub>", fracParts[0], fracParts[1], fracParts[2]);
                        }

                        if (shouldBeSmall)
                        {
                            strValue = string.Format("<span style=\"font-size:65%\">{0}</span>", strValue);
                        }

                        break;

                    case (char)VAR_DECS:
                        //Overline any decimals
                        string decidedByChars = new string(new char[] { '\u0003', '\u0017' });
                        // The two-character marker separates the decimal groups. The marker must
                        // not be at position 0 for the overline to be applied.
                        int indexOfDecs = strValue.IndexOf(decidedByChars);

                        if (indexOfDecs > 0)
                        {
                            // The character just before the marker goes into the overlined part.
                            // Example: "0.16" followed by the marker gives "0.1" and then an
                            // overlined "6"; the markers themselves are dropped by the split.
                            string mainStr = strValue.Substring(0, indexOfDecs - 1);
                            string decimalStr = strValue.Substring(indexOfDecs - 1);
                            string[] parts = Regex.Split(decimalStr, decidedByChars);
                            string overlinedPart = "<span style=\"text-decoration: overline;\">";
                            for (int d = 0; d < parts.Length; d++)
                            {
                                overlinedPart += parts[d];
                            }
                            overlinedPart += "</span>";
                            strValue = mainStr + overlinedPart;
                        }

                        break;

                    case (char)VAR_SQRS:
                        //If there's just one it's a simple square root
                        string[] sqrts = strValue.Split('/');
                        // Example: "5" gives √5, "1/5" also gives √5, and "3/20" gives 3√20. The
                        // radicand is overlined, and any part after the second slash is ignored.
                        if (sqrts.Length == 1)
                        {
                            strValue = string.Format("&radic;<span style=\"text-decoration: overline;\">{0}</span>", sqrts[0]);
                        }
                        //If the first value is one, ignore it and just do a square root
                        else if (sqrts[0].Equals("1"))
                        {
                            strValue = string.Format("&radic;<span style=\"text-decoration: overline;\">{0}</span>", sqrts[1]);
                        } //Otherwise multiply out e.g. {3, 20} becomes 3&radic;20
                        else
                        {
                            strValue = string.Format("{0}&radic;<span style=\"text-decoration: overline;\">{1}</span>", sqrts[0], sqrts[1]);
                        }
                        break;

                    // Symbol values keep their text unchanged; only the prefix was removed.
                    case (char)VAR_SYMBOL:
                        break;
                }
            }

            //At this point, we're done; return newly interpreted datum.
            return strValue;
        }

        /// <summary>
        /// Returns the text after "[type Cell Index:n]", up to the next cell tag of the same type,
        /// else the next carriage return, else the end. The tag and that text are cut out of wpData
        /// through the ref parameter. Example: "x[Question Cell Index:1]abc[Question Cell
        /// Index:2]def" returns "abc" and leaves "x[Question Cell Index:2]def".
        /// </summary>
        private static string ExtractCellContent(int cellIndex, string objectIndexType, ref string wpData)
        {
            string tag = "[" + objectIndexType + " Cell Index:" + cellIndex + "]";
            int indexOfCellTag = wpData.IndexOf(tag);
            
            indexOfCellTag += tag.Length;

            //Need to go CellIndex to the next tag of that type
            string searchString = wpData.Substring(indexOfCellTag);
            int indexOfEndOfSearchString = searchString.IndexOf("[" + objectIndexType + " Cell Index:");
            if (indexOfEndOfSearchString < 0)
            {
                //We'll check for a newline after the tag before we give up
                indexOfEndOfSearchString = searchString.IndexOf('\r');

                // When it stops at a carriage return, the \r itself stays in wpData.
                if (indexOfEndOfSearchString < 0)
                    indexOfEndOfSearchString = searchString.Length;
            }
            if (indexOfEndOfSearchString >= 0)
            {
                searchString = searchString.Substring(0, indexOfEndOfSearchString);
            }

            string tempWpData = wpData.Substring(0, wpData.IndexOf(tag));
            tempWpData += wpData.Substring(indexOfCellTag + indexOfEndOfSearchString);
            wpData = tempWpData;

            return searchString;
        }

        /// <summary>
        /// Feedback is generated by default.
        /// </summary>
        public void Convert(ExamViewContentContainer content, string outputFilename)
        {
            Convert(content, outputFilename, true);
        }

        /// <summary>
        /// The default page template is ExamViewPageTemplate.html, looked up in the program
        /// directory.
        /// </summary>
        public void Convert(ExamViewContentContainer content, string outputFilename, bool generateFeedback)
        {
            Convert(content, outputFilename, generateFeedback, "ExamViewPageTemplate.html");
        }

        /// <summary>
        /// Order of work: resolve the directories, load the templates once, reset styles, build and
        /// render each question, render the page, write the file, then copy the PNGs. Images are
        /// written into the output file's directory as ProcessWPData runs, before the HTML itself
        /// is written.
        /// </summary>
        public void Convert(ExamViewContentContainer content, string outputFilename, bool generateFeedback, string pageTemplateName)
        {
            // Templates and PNGs are looked up next to the entry assembly, or the executing one
            // when there is none, not in the current directory. The path is cut at its last
            // separator and a separator is ensured at the end.
            string cwd = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
            cwd = cwd.Substring(0, cwd.LastIndexOf(Path.DirectorySeparatorChar));

            if (!cwd.EndsWith(string.Empty + Path.DirectorySeparatorChar))
            {
                cwd += Path.DirectorySeparatorChar;
            }

            // The directory of outputFilename, ending in a separator, since image names are
            // appended to it directly.
            string outputPath = new FileInfo(outputFilename).DirectoryName;

            if (!outputPath.EndsWith(string.Empty + Path.DirectorySeparatorChar))
            {
                outputPath += Path.DirectorySeparatorChar;
            }

            int questionNumber = 1;

            StringBuilder sb = new StringBuilder();

            // Every template is read as one group on the first call; a missing file throws out of
            // Convert before any question is processed.
            if (questionTemplate == null)
            {
                questionTemplate = File.ReadAllText(cwd + "ExamViewQuestionTemplate.html");
                pageTemplate = File.ReadAllText(cwd + pageTemplateName);
                feedbackTemplate = File.ReadAllText(cwd + "FeedbackTemplate.html");
                narrativeTemplate = File.ReadAllText(cwd + "NarrativeTemplate.html");
                answerOptionsTemplate = File.ReadAllText(cwd + "AnswerOptionsTemplate.html");
                answerOptionTemplate = File.ReadAllText(cwd + "AnswerOptionTemplate.html");
                answerOptionRow1Template = File.ReadAllText(cwd + "AnswerOptionRow1Template.html");
                answerOptionRow2Template = File.ReadAllText(cwd + "AnswerOptionRow2Template.html");
                answerFeedbacksTemplate = File.ReadAllText(cwd + "AnswerFeedbacksTemplate.html");
                answerFeedbackTemplate = File.ReadAllText(cwd + "AnswerFeedbackTemplate.html");
                rationaleTextTemplate = File.ReadAllText(cwd + "RationaleTextTemplate.html");
                learningObjectiveTemplate = File.ReadAllText(cwd + "LearningObjectiveTemplate.html");
                keywordTemplate = File.ReadAllText(cwd + "KeywordTemplate.html");
                keywordsTemplate = File.ReadAllText(cwd + "KeywordsTemplate.html");
                // The keyword cell template has a separate Mac file.
                keywordCellTemplate = Platform.isMac ? File.ReadAllText(cwd + "KeywordCellTemplateMac.html"): File.ReadAllText(cwd + "KeywordCellTemplate.html");
                metaNavigationTemplate = File.ReadAllText(cwd + "MetaNavigationTemplate.html");
            }

            //Reset all of the various styles
            foreach (ExamViewQuestion currQuestion in content.Questions)
            {
                // Clearing HasBeenStyled for every narrative first lets the next loop style a
                // shared narrative once per call, while still restyling it on every call.
                ExamViewNarrative narrative = null; //WP for Narrative copies WP for Question's styles
                foreach (ExamViewNarrative n in content.Narratives)
                {
                    if (n.NarrativeId == currQuestion.NarrativeId && n.BankId == currQuestion.narrativeBankID)
                    {
                        narrative = n;
                        break;
                    }
                }

                if (narrative != null)
                {
                    narrative.HasBeenStyled = false;
                }
                // Question styles are reset here too before anything is rendered.
                currQuestion.ResetStyles();
            }
            foreach (ExamViewQuestion question in content.Questions)
            {
                QuestionModel questionModel = null;

                try
                {
                    ExamViewNarrative narrative = null; //WP for Narrative copies WP for Question's styles
                    foreach (ExamViewNarrative n in content.Narratives)
                    {
                        if (n.NarrativeId == question.NarrativeId && n.BankId == question.narrativeBankID)
                        {
                            narrative = n;
                            break;
                        }
                    }

                    // A narrative shared by several questions is styled only once, but its text is
                    // processed for each of them, so its images are written again under new names
                    // each time.
                    if (narrative != null && !narrative.HasBeenStyled)
                    {
                        ApplyStyles(narrative.NarrativeWPData);
                        narrative.HasBeenStyled = true;
                    }
                    // ApplyStyles must run before ProcessWPData, because the stem and narrative
                    // fall back to StyledText, which ApplyStyles builds. Answer data for Problem
                    // questions is left unstyled.
                    if (question.QuestionWPData != null)
                    {
                        ApplyStyles(question.QuestionWPData);
                    }
                    if (question.AnswerWPData != null && question.Type != QuestionType.Problem)
                    {
                        ApplyStyles(question.AnswerWPData);
                    }

                    // The stem prefers the extracted question text over the whole styled block. An
                    // exception anywhere in this block, such as a missing ExtractedValues, sends
                    // the question to the fallback model in the catch.
                    questionModel = new QuestionModel
                    {
                        Question = question,
                        QuestionNumber = questionNumber,
                        QuestionStem = ProcessWPData(question.QuestionWPData, question.ExtractedValues.QuestionText != null ? question.ExtractedValues.QuestionText : question.QuestionWPData.StyledText, outputPath, "Question").Replace('’', '\''),
                        NumberOfQuestions = content.Questions.Count,
                        Standard = GetStandard(question),
                        Topic = question.QuestionInfo.Topic,
                        NarrativeText = (narrative != null ? ProcessWPData(narrative.NarrativeWPData, narrative.NarrativeWPData.StyledText, outputPath, "Narrative") : string.Empty),
                        Keywords = new List<KeywordModel>(),
                        IsMac = Platform.isMac,
                        GenerateFeedback = generateFeedback
                    };

                    // Keywords are stored as one pipe-separated string; each piece, empty ones
                    // included, becomes a KeywordModel with only Keyword set.
                    if (!string.IsNullOrEmpty(question.QuestionInfo.Keywords))
                    {
                        foreach (string keyword in question.QuestionInfo.Keywords.Split('|'))
                        {
                            questionModel.Keywords.Add(new KeywordModel
                            {
                                Keyword = keyword
                            });
                        }
                    }

                    if (HasChoices(question))
                    {
                        questionModel.AnswerOptions = new List<string>();
                        questionModel.AnswerOptionImageFilenames = new List<string>();
                        int i = 0;
                        foreach (string answerOption in question.AnswerChoices)
                        {
                            // Choice text is resolved against the question's word-processor data,
                            // since its placeholders use the Question prefix, and then gets
                            // Symbol-font spans.
                            string aoProcessed = checkForSymbolsAndAddStyle(ProcessWPData(question.QuestionWPData, answerOption, outputPath, "Question"));
                            questionModel.AnswerOptions.Add(aoProcessed);
                            // Image names follow the option's position, so both lists stay
                            // index-aligned for RenderQuestion.
                            questionModel.AnswerOptionImageFilenames.Add(GetAnswerOptionImageFilename(i++));
                        }
                    }

                    // Rationale and feedback values are resolved against the answer data with the
                    // Answer prefix.
                    if (question.AnswerWPData != null && question.ExtractedValues.Rationale != null)
                    {
                        questionModel.RationaleText = ProcessWPData(question.AnswerWPData, question.ExtractedValues.Rationale, outputPath, "Answer");
                    }

                    if (question.AnswerWPData != null && question.ExtractedValues.Feedbacks != null)
                    {
                        questionModel.AnswerFeedbacks = new List<AnswerFeedbackModel>();
                        List<Feedback> feedbacks = null;
                        // Recalculated feedback, when present, takes precedence over the extracted
                        // feedback.
                        if (question.RecalculatedValues != null && question.RecalculatedValues.Feedback != null)
                            feedbacks = question.RecalculatedValues.Feedback;
                        else
                            feedbacks = question.ExtractedValues.Feedbacks;

                        foreach (Feedback fb in feedbacks)
                        {
                            AnswerFeedbackModel feedbackModel = new AnswerFeedbackModel
                            {
                                Label = fb.Column0,
                                Value = checkForSymbolsAndAddStyle(ProcessWPData(question.AnswerWPData, fb.Column1, outputPath, "Answer"))
                            };
                            questionModel.AnswerFeedbacks.Add(feedbackModel);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error("ExamView question [" + questionNumber + "] in file [" + content.FilePath + "] could not be rendered.", e);
                    // The fallback keeps the page complete. GenerateFeedback and the answer lists
                    // are left at their defaults, so this question renders with no feedback
                    // section and no options.
                    questionModel = new QuestionModel
                    {
                        Question = question,
                        QuestionNumber = questionNumber,
                        QuestionStem = "Question could not be displayed", //This is the only part of the question that is crucial, though the rest of the page will just not display pretty.
                        NumberOfQuestions = content.Questions.Count,
                        Standard = GetStandard(question),
                        Topic = question.QuestionInfo.Topic,
                        NarrativeText = string.Empty,
                        Keywords = new List<KeywordModel>(),
                        IsMac = Platform.isMac
                    };
                }
                finally
                {
                    // The model already holds its number, so incrementing first does not change
                    // what is rendered. Rendering in finally means every question, failed or not,
                    // adds exactly one block.
                    questionNumber++;
                    String rendered = RenderQuestion(questionTemplate, questionModel);
                    sb.Append(rendered);
                }
            }

            PageModel pageModel = new PageModel
            {
                AllQuestionsContent = sb.ToString(),
                NumberOfQuestions = content.Questions.Count,
                IsDiagnostic = IsDiagnostic
            };

            // The page is written in one piece, replacing any existing file.
            string renderedPage = RenderPage(pageTemplate, pageModel);
            File.WriteAllText(outputFilename, renderedPage);

            //Copy all the pngs too
            string[] allFiles = Directory.EnumerateFiles(cwd).ToArray();
            // Every PNG in the program directory, including the answer option images named by
            // GetAnswerOptionImageFilename, is copied into the output folder and overwrites files
            // of the same name.
            foreach (string file in allFiles)
            {
                if (file.EndsWith(".png"))
                {
                    string imageName = file.Substring(file.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    File.Copy(file, outputPath + imageName, true);
                }
            }
        }

        /// <summary>
        /// Fills the question template section by section. Each optional section becomes an empty
        /// string when its data is missing, so the placeholders never reach the output. Replace
        /// treats a null value as empty, so a null Standard or Topic simply disappears.
        /// </summary>
        private string RenderQuestion(string questionTemplate, QuestionModel model)
        {
            string rendered = questionTemplate;

            // When feedback is off, the whole feedback section, including its meta navigation, is
            // left out.
            string feedbackSection = model.GenerateFeedback ? feedbackTemplate : string.Empty;
            string topicSeparator = string.Empty;
            if (!string.IsNullOrEmpty(model.Standard) && !string.IsNullOrEmpty(model.Topic))
            {
                topicSeparator = "<span style=\"color:White; font-size:150%\">|</span>";
            }
            
            string metaNavigation = string.Empty;
            // Meta navigation appears only if there is at least one of: answer feedback, a
            // rationale, a learning objective or a keyword. Keywords is never null in the models
            // built by Convert.
            if ((model.AnswerFeedbacks != null && model.AnswerFeedbacks.Count > 0) ||
                (!string.IsNullOrEmpty(model.RationaleText) || !string.IsNullOrEmpty(model.Question.QuestionInfo.LearningObjective) || model.Keywords.Count > 0))
            {
                metaNavigation = metaNavigationTemplate;
            }

            // "@Model.TopicSeparator" must be replaced before "@Model.Topic"; otherwise the
            // shorter placeholder would match its prefix and leave "Separator" behind.
            feedbackSection = feedbackSection.Replace("@Model.QuestionNumber", model.QuestionNumber.ToString())
                .Replace("@Model.NumberOfQuestions", model.NumberOfQuestions.ToString())
                .Replace("@Model.Standard", model.Standard)
                .Replace("@Model.TopicSeparator", topicSeparator)
                .Replace("@Model.Topic", model.Topic)
                .Replace("@Model.MetaNavigation", metaNavigation);

            // The feedback section is filled before it is inserted, so its placeholders are not
            // handled by the later replacements.
            rendered = rendered.Replace("@Model.FeedbackSection", feedbackSection);

            // The parenthesised number is replaced here, and the bare "@Model.QuestionNumber" only
            // at the very end, after all sections are inserted.
            rendered = rendered.Replace("@(Model.QuestionNumber)", model.QuestionNumber.ToString());

            string narrative = string.Empty;
            if (!string.IsNullOrEmpty(model.NarrativeText))
            {
                narrative = narrativeTemplate.Replace("@Model.QuestionNumber", model.QuestionNumber.ToString())
                    .Replace("@Model.NarrativeText", model.NarrativeText.Replace("\r", "<br />").Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;"));
            }

            rendered = rendered.Replace("@Model.NarrativeSection", narrative);

            // In the stem, narrative and rationale, carriage returns become line breaks and each
            // tab becomes four non-breaking spaces.
            rendered = rendered.Replace("@Model.QuestionStem", model.QuestionStem.Replace("\r", "<br />").Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;"));

            string answerOptions = string.Empty;
            if (model.AnswerOptions != null && model.AnswerOptions.Count > 0)
            {
                // Options are placed two per row, and i advances inside the body. Example: five
                // options make rows (0,1), (2,3) and (4), where the last row's second half is
                // empty.
                for (int i = 0; i < model.AnswerOptions.Count; )
                {
                    string answerOption1 = answerOptionRow1Template.Replace("@Model.QuestionNumber", model.QuestionNumber.ToString())
                        .Replace("@Model.AnswerOptionImage1", model.AnswerOptionImageFilenames[i])
                        .Replace("@Model.AnswerOptionText1", model.AnswerOptions[i++]);

                    string answerOption2 = string.Empty;
                    if (i < model.AnswerOptions.Count)
                    {
                        answerOption2 = answerOptionRow2Template.Replace("@Model.AnswerOptionImage2", model.AnswerOptionImageFilenames[i])
                            .Replace("@Model.AnswerOptionText2", model.AnswerOptions[i++]);
                    }

                    answerOptions += answerOptionTemplate.Replace("@Model.AnswerOptionRow1", answerOption1).Replace("@Model.AnswerOptionRow2", answerOption2);
                }

                // The row HTML is wrapped in the outer options template only when there is at
                // least one option.
                answerOptions = answerOptionsTemplate.Replace("@Model.AnswerOptionsContent", answerOptions);
            }

            rendered = rendered.Replace("@Model.AnswerOptionsContent", answerOptions);

            string answerFeedbacks = string.Empty;
            if (model.AnswerFeedbacks != null && model.AnswerFeedbacks.Count > 0)
            {
                string innerTemplateContent = string.Empty;
                for (int i = 0; i < model.AnswerFeedbacks.Count; ++i)
                {
                    // Every feedback entry is rendered with the same item template and joined in
                    // order.
                    innerTemplateContent += answerFeedbackTemplate.Replace("@Model.QuestionNumber", model.QuestionNumber.ToString())
                        .Replace("@Model.AnswerFeedbackLabel", model.AnswerFeedbacks[i].Label)
                        .Replace("@Model.AnswerFeedbackValue", model.AnswerFeedbacks[i].Value);
                }

                answerFeedbacks = answerFeedbacksTemplate.Replace("@Model.AnswerFeedbacksContent", innerTemplateContent);
            }

            rendered = rendered.Replace("@Model.AnswerFeedbacksContent", answerFeedbacks);

            string rationaleText = string.Empty;
            if (!string.IsNullOrEmpty(model.RationaleText))
            {
                rationaleText = rationaleTextTemplate.Replace("@Model.QuestionNumber", model.QuestionNumber.ToString())
                    .Replace("@Model.RationaleText", model.RationaleText.Replace("\r", "<br />").Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;"));
            }

            rendered = rendered.Replace("@Model.RationaleTextContent", rationaleText);

            string learningObjective = string.Empty;
            // The learning objective is read from the question itself, not from the model.
            if (!string.IsNullOrEmpty(model.Question.QuestionInfo.LearningObjective))
            {
                learningObjective = learningObjectiveTemplate.Replace("@Model.QuestionNumber", model.QuestionNumber.ToString())
                    .Replace("@Model.LearningObjective", model.Question.QuestionInfo.LearningObjective);
            }

            rendered = rendered.Replace("@Model.LearningObjectiveContent", learningObjective);

            string keywords = string.Empty;
            if (model.Keywords != null && model.Keywords.Count > 0)
            {
                for (int i = 0; i < model.Keywords.Count; )
                {
                    // Keywords are also paired into rows of two cells. Convert sets only Keyword,
                    // so the URL placeholder is replaced by nothing.
                    string keywordCell1 = keywordCellTemplate.Replace("@Model.NetTrekkerUrl", model.Keywords[i].NetTrekkerUrl)
                        .Replace("@Model.Keyword", model.Keywords[i++].Keyword);

                    string keywordCell2 = string.Empty;
                    if (i < model.Keywords.Count)
                    {
                        keywordCell2 = keywordCellTemplate.Replace("@Model.NetTrekkerUrl", model.Keywords[i].NetTrekkerUrl)
                            .Replace("@Model.Keyword", model.Keywords[i++].Keyword);
                    }

                    keywords += keywordTemplate.Replace("@Model.KeywordCell1", keywordCell1).Replace("@Model.KeywordCell2", keywordCell2);
                }

                keywords = keywordsTemplate.Replace("@Model.Keywords", keywords);
            }

            rendered = rendered.Replace("@Model.KeywordsContent", keywords);
            // This final pass catches any bare question-number placeholders left in the template
            // or in the sections inserted above.
            rendered = rendered.Replace("@Model.QuestionNumber", model.QuestionNumber.ToString());

            return rendered;
        }

        /// <summary>
        /// Adds the load script matching the platform: on Mac it runs inline, on Windows from
        /// window.onload. Each sends an EVContentLoaded message to the host.
        /// </summary>
        private string RenderPage(string pageTemplate, PageModel model)
        {
            string onLoadScript = Platform.isMac ?
                "<script type=\"text/javascript\">sendMessageToNativeReceiverMac(\"EVContentLoaded\");</script>" :
                "<script type=\"text/javascript\">window.onload=function(){sendMessageToNativeReceiverWindows(\"EVContentLoaded\");}</script>";

            string rendered = pageTemplate.Replace("@Model.AllQuestionsContent", model.AllQuestionsContent)
                .Replace("@Model.PlatformOnLoadScript", onLoadScript)
                .Replace("@Model.NumberOfQuestions", model.NumberOfQuestions.ToString());

            return rendered;
        }

        /// <summary>
        /// Wraps each character whose code is above 61000 in its own Symbol-font span and returns
        /// the new string; text without such characters is returned unchanged.
        /// </summary>
        private string checkForSymbolsAndAddStyle(string originalString)
        {
            char[] originalCharArray = originalString.ToCharArray();
            int i = 0;
            while (i < originalCharArray.Length)
            {
                bool symbolFound = false;

                //find the first symbol char
                for (; i < originalCharArray.Length; i++)
                {
                    // The scan resumes from i after each insertion, so characters already passed
                    // are not examined again.
                    if (originalCharArray[i] > 61000)
                    {
                        symbolFound = true;
                        break;
                    }
                }

                //no symbol was found
                if (!symbolFound)
                {
                    break;
                }
                else
                {
                    //insert </span> tag
                    originalString = originalString.Insert(i + 1, "</span>");
                    //insert <span style='font-family:Symbol'> tag
                    originalString = originalString.Insert(i, "<span style='font-family:Symbol'>");

                    //update originalCharArray and move past the inserted tags
                    originalCharArray = originalString.ToCharArray();
                    // The opening tag is 33 characters, so the symbol now sits at i+33 and its
                    // seven-character closing tag at i+34. Moving i by 38 lands inside that
                    // closing tag, whose ASCII characters never pass the test; a symbol right
                    // after it is still found.
                    i = i + 38;
                }
            }

            return originalString;
        }

        /// <summary>
        /// Indexes 0 to 5 map to AnswerOptionAlpha0.png to AnswerOptionAlpha5.png; higher indexes
        /// share the invalid image.
        /// </summary>
        private string GetAnswerOptionImageFilename(int index)
        {
            if (index > 5)
                return "AnswerOptionAlphaInvalid.png";

            return "AnswerOptionAlpha" + index + ".png";
        }

        /// <summary>
        /// Rebuilds wpData.StyledText from WPTextString, then rebuilds StyledText for every table
        /// column. Body text uses records with a negative CellIndex, and cells use the rest.
        /// Starting from WPTextString each time keeps repeated calls from nesting spans.
        /// </summary>
        private static void ApplyStyles(WordProcessorData wpData)
        {
            //Start by initializing new, clean styled text
            wpData.StyledText = wpData.WPTextString;
            // Entry n of this list is the CSS for styleDataList[n]; a style record selects its
            // entry through dataIndex.
            List<string> styleAttributes = BuildStyleAttributes(wpData);

            string sourceText = wpData.StyledText;
            int indexOfHaltChar;
            // Character 16 splits the text at its last occurrence, and the two sides are styled
            // separately.
            char haltChar = System.Convert.ToChar(16);
            indexOfHaltChar = sourceText.LastIndexOf(haltChar.ToString());
            if(indexOfHaltChar < 0)
            {
                // Without that character, all body records style the whole text in one pass.
                List<StyleRecord> tempRecords = new List<StyleRecord>();
                foreach (StyleRecord record in wpData.styleList)
                {
                    if (record.CellIndex < 0)
                        tempRecords.Add(record);
                }
                wpData.StyledText = ApplyStylesToString(styleAttributes, tempRecords.ToArray(), wpData.StyledText);
            }
            else
            {
                // Records starting before the split go to the first list, and the others to the
                // second. The last record before the split is also cloned into the second list
                // (unless the next record starts exactly at the split), so its style continues
                // past it.
                List<StyleRecord> recordsBeforeHalt = new List<StyleRecord>();
                List<StyleRecord> recordsAfterHalt = new List<StyleRecord>();
                for (int i = 0; i < wpData.styleList.Length; i++)
                {
                    if (wpData.styleList[i].CellIndex < 0)
                    {
                        if (wpData.styleList[i].beginPos < indexOfHaltChar)
                        {
                            recordsBeforeHalt.Add(wpData.styleList[i]);
                            if (i + 1 < wpData.styleList.Length)
                            {
                                if (wpData.styleList[i + 1].beginPos > indexOfHaltChar)
                                {
                                    // A clone is used because the second list's positions are
                                    // shifted next, and that must not move the record still used
                                    // for the first part.
                                    recordsAfterHalt.Add(wpData.styleList[i].clone());
                                }
                            }
                            else
                            {
                                recordsAfterHalt.Add(wpData.styleList[i].clone());
                            }
                        }
                        else
                        {
                            recordsAfterHalt.Add(wpData.styleList[i]);
                        }
                    }
                }

                //Fix recordsAfterHalt to be relative to the halt character
                foreach (StyleRecord record in recordsAfterHalt)
                {
                    // Positions become relative to the split. Example: with the split at 40, a
                    // record at 45 moves to 5 and a carried-over record at 10 is clamped to 0.
                    record.beginPos = Math.Max(0L, record.beginPos - indexOfHaltChar);
                }

                // Styles the part after the split first, then the part before it. This keeps
                // indexOfHaltChar valid for the first Remove and Insert; the result is the styled
                // first part followed by the styled second part, which begins with character 16.
                string standardText = wpData.StyledText.Substring(0, indexOfHaltChar);

                string haltText = wpData.StyledText.Substring(indexOfHaltChar);
                wpData.StyledText = wpData.StyledText.Remove(indexOfHaltChar);
                wpData.StyledText = wpData.StyledText.Insert(indexOfHaltChar, ApplyStylesToString(styleAttributes, recordsAfterHalt.ToArray(), haltText));
                wpData.StyledText = wpData.StyledText.Remove(0, indexOfHaltChar);
                wpData.StyledText = wpData.StyledText.Insert(0, ApplyStylesToString(styleAttributes, recordsBeforeHalt.ToArray(), standardText));
            }

            #region Part One

            // Groups every cell style record under each column whose CellIndex matches, in any
            // table; a list is created the first time a column is seen.
            Dictionary<Column, List<StyleRecord>> columnRecords = new Dictionary<Column, List<StyleRecord>>();
            foreach (StyleRecord record in wpData.styleList)
            {
                if (record.CellIndex >= 0)
                {
                    foreach (garviNo.ExamViewContent.Table table in wpData.TablesInfo)
                    {
                        foreach (garviNo.ExamViewContent.Row row in table.Rows)
                        {
                            foreach (Column column in row.Columns)
                            {
                                if (column.CellIndex == record.CellIndex)
                                {
                                    List<StyleRecord> styleRecords;
                                    if (columnRecords.ContainsKey(column))
                                    {
                                        styleRecords = columnRecords[column];
                                    }
                                    else
                                    {
                                        styleRecords = new List<StyleRecord>();
                                        columnRecords[column] = styleRecords;
                                    }

                                    styleRecords.Add(record);
                                }
                            }
                        }
                    }
                }
            }

            // Sorted by start position, so the carry-over step can read the first record and the
            // rendering step can insert back to front.
            foreach (List<StyleRecord> list in columnRecords.Values)
            {
                List<StyleRecord> temp = list;
                temp.Sort(delegate(StyleRecord x, StyleRecord y) { return x.beginPos.CompareTo(y.beginPos); });
            }

            foreach (garviNo.ExamViewContent.Table table in wpData.TablesInfo)
            {

               // Visits only cells strictly between the table's start and end cells. Cells are
               // handled in ascending order, so a style copied into one cell can be copied on
               // again into the next.
               for (int TempCellIndex = (int)table.Info.startCell + 1; TempCellIndex < table.Info.endCell; TempCellIndex++)
               {

                   Column column = FindColumnForCell(table, TempCellIndex);

                   if (column != null)
                   {

                       int beginPos = -1;

                       if (columnRecords.ContainsKey(column))
                       {
                           List<StyleRecord> records = columnRecords[column];
                           if (records.Count > 0)
                               beginPos = (int)records[0].beginPos;
                       }

                       // A cell with no records (beginPos stays -1), or whose first record starts
                       // after position 0, inherits the last style of the nearest earlier cell
                       // that has a column in this table.
                       if (beginPos != 0)
                       {

                           int cellIndex = TempCellIndex - 1;
                           Column previousColumn = null;
                           // cellIndex is decremented after each lookup; indexes with no column in
                           // this table are skipped until index 0 has been tried.
                           while (previousColumn == null && cellIndex >= 0)
                           {
                               previousColumn = FindColumnForCell(table, cellIndex--);
                           }

                           if (previousColumn != null && columnRecords.ContainsKey(previousColumn))
                           {
                               List<StyleRecord> records = columnRecords[previousColumn];
                               if (records.Count > 0)
                               {
                                   var record = records[records.Count - 1].clone();
                                   List<StyleRecord> sameColumnRecords;
                                   if (columnRecords.ContainsKey(column))
                                   {
                                       sameColumnRecords = columnRecords[column];
                                   }
                                   else
                                   {
                                       sameColumnRecords = new List<StyleRecord>();
                                       columnRecords[column] = sameColumnRecords;
                                   }

                                   // The clone goes first in the list and starts at 0 with this
                                   // cell's index, so the list stays sorted and the source record
                                   // is not changed.
                                   sameColumnRecords.Insert(0, record);
                                   record.beginPos = 0;
                                   record.CellIndex = TempCellIndex;
                               }
                           }
                       }
                   }
               }
            }

            foreach (garviNo.ExamViewContent.Table table in wpData.TablesInfo)
            {

                foreach (garviNo.ExamViewContent.Row row in table.Rows)
                {
                    foreach (Column column in row.Columns)
                    {
                        // Columns with no style record at all get only their cell's alignment;
                        // just values 1, 2 and 3 mean left, center and right.
                        if (!columnRecords.ContainsKey(column))
                        {
                            //Cells without style records only get their alignment
                            string cellStyle = string.Empty;
                            // cellList is indexed directly by CellIndex, so every column's index
                            // must exist in it.
                            CellRecord tempCellRecord = wpData.cellList[column.CellIndex];
                            if (tempCellRecord.just == 1)
                            {
                                cellStyle += @"text-align:left";
                            }
                            else if (tempCellRecord.just == 2)
                            {
                                cellStyle += @"text-align:center";
                            }
                            else if (tempCellRecord.just == 3)
                            {
                                cellStyle += @"text-align:right";
                            }

                            if (cellStyle != string.Empty)
                            {
                                column.StyledText = "<span style=\"" + cellStyle + "\">" + column.Text + "</span>";
                            }
                            else
                            {
                                column.StyledText = column.Text;
                            }
                        }
                    }
                }
            }

            // Styled columns are rebuilt from their plain Text, one span per record.
            foreach (var columnRecordEntry in columnRecords)
            {
                Column column = columnRecordEntry.Key;
                column.StyledText = column.Text;
                List<StyleRecord> records = columnRecordEntry.Value;
                // Going from the last record to the first keeps earlier positions valid. Example:
                // "abcdefg" with records at 0 (A) and 4 (B) becomes "<span A>abcd</span><span
                // B>efg</span>".
                for (int i = records.Count - 1; i >= 0; i--)
                {
                    if (i == records.Count - 1)
                    {
                        column.StyledText += "</span>";
                    }

                    string elementStyle = styleAttributes[(int)records[i].dataIndex];

                    CellRecord temp = wpData.cellList[column.CellIndex];

                    if (temp.just == 1)
                    {
                        elementStyle += ";text-align:left";
                    }
                    else if (temp.just == 2)
                    {
                        elementStyle += ";text-align:center";
                    }
                    else if (temp.just == 3)
                    {
                        elementStyle += ";text-align:right";
                    }

                    if (i > 0)
                    {
                        // Each later record closes the span opened before it and opens its own;
                        // the cell's alignment is added to every span's style.
                        column.StyledText = column.StyledText.Insert((int)records[i].beginPos, "</span><span style=\"" + elementStyle + "\">");
                    }
                    else
                    {
                        column.StyledText = column.StyledText.Insert((int)records[i].beginPos, "<span style=\"" + elementStyle + "\">");
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Returns the column in the table with this CellIndex, or null. The break leaves only the
        /// inner loop, so if several rows held the index, the match from the last of them is
        /// returned.
        /// </summary>
        private static Column FindColumnForCell(garviNo.ExamViewContent.Table table, int cellIndex)
        {
            Column column = null;
            foreach (garviNo.ExamViewContent.Row row in table.Rows)
            {
                foreach (Column c in row.Columns)
                {
                    if (c.CellIndex == cellIndex)
                    {
                        column = c;
                        break;
                    }
                }
            }
            return column;
        }

        /// <summary>
        /// Inserts style spans into wpText. When character 17 appears, text segments are counted
        /// between those characters: odd segments are copied as they are and only even ones are
        /// styled, with record positions shifted as each segment and each marker is consumed.
        /// </summary>
        private static string ApplyStylesToString(List<string> styleAttributes, StyleRecord[] styleRecords, string wpText)
        {
            string sourceText = wpText;
            char haltChar = System.Convert.ToChar(17);
            int indexOfHaltChar = sourceText.LastIndexOf(haltChar.ToString());
            if (indexOfHaltChar < 0)
            {
                //Records are processed from the last to the first so earlier insert positions stay valid
                for (int i = styleRecords.Length - 1; i >= 0; i--)
                {
                    // Working from the last record keeps earlier insert positions valid. Example:
                    // "Hello world" with A at 0 and B at 6 gives "<span A>Hello </span><span
                    // B>world</span>".
                    StyleRecord record = styleRecords[i];

                    //Something must be wrong with the style input; out of bounds.
                    if (record.beginPos >= wpText.Length || record.beginPos < 0 || (record.CellIndex > -1 /* Cell index must be less than zero for non-table Text to be styled */))
                    {
                        // Records outside the text, and cell records, add no span.
                        continue;
                    }

                    // The closing tag goes to where the next record's span was already inserted,
                    // which puts it just before that opening tag; it is clamped to the end of the
                    // text.
                    if (i + 1 <= styleRecords.Length - 1)
                    {
                        wpText = wpText.Insert(Math.Min((int) styleRecords[i + 1].beginPos, wpText.Length), "</span>");
                    }
                    else
                    {
                        wpText += "</span>";
                    }
                    // The style index must exist in styleAttributes, or the lookup throws.
                    wpText = wpText.Insert((int) record.beginPos, string.Format("<span style=\"{0}\">", styleAttributes[(int) record.dataIndex]));
                }

                return wpText;
            }
            else
            {

                int counter = 0;
                string assembledResult = string.Empty;
                // Example: "ab", marker, "cd", marker, "ef" gives "ab" unchanged, then "cd" styled
                // with positions relative to "cd", then "ef" unchanged; the markers stay in the
                // output.
                for (int i = 0; i < wpText.Length;)
                {

                    if (wpText[i] != haltChar)
                    {
                        int nextTagAt = wpText.IndexOf(haltChar, i);
                        //If there are no more halt characters, the rest of the string should be appended after styling.
                        if (nextTagAt < 0)
                        {
                            nextTagAt = wpText.Length;
                        }

                        string textToStyle = wpText.Substring(i, nextTagAt - i);
                        //Only every second segment is styled; the others are appended unchanged
                        if ((++counter) % 2 == 0)
                        {
                            // A segment contains no marker, so the recursive call always takes the
                            // no-marker branch.
                            assembledResult += ApplyStylesToString(styleAttributes, styleRecords, textToStyle);
                        }
                        else
                        {
                            assembledResult += textToStyle;
                        }

                        // Records that start inside the consumed text are dropped, so a style
                        // beginning in an unstyled segment does not carry into later segments.
                        styleRecords = GetUpdatedStyleRecords(styleRecords, textToStyle.Length).ToArray();

                        i = nextTagAt;
                    }
                    else
                    {
                        assembledResult += wpText[i];

                        //Need to reduce the begin position of any StyleRecords after this
                        styleRecords = GetUpdatedStyleRecords(styleRecords, 1).ToArray();
                        i++;
                    }
                }
                return assembledResult;
            }
        }

        /// <summary>
        /// Keeps only records starting at or after adjAmount and moves them back by that much. The
        /// records are changed in place, so the caller's StyleRecord objects, including those in
        /// wpData.styleList, move too.
        /// </summary>
        private static List<StyleRecord> GetUpdatedStyleRecords(IEnumerable<StyleRecord> styleRecords, int adjAmount)
        {
            List<StyleRecord> updatedStyleRecords = new List<StyleRecord>();

            foreach (StyleRecord record in styleRecords)
            {
                if (record.beginPos >= adjAmount)
                {
                    record.beginPos -= adjAmount;
                    updatedStyleRecords.Add(record);
                }
            }

            return updatedStyleRecords;
        }

        /// <summary>
        /// Builds the CSS for one style record from its font index, point size, color and face
        /// bits.
        /// </summary>
        private static string BuildStyleAttributes(WordProcessorData wpData, StyleDataRecord styleData)
        {
            string style = string.Empty;

            Color tempColor = Color.FromArgb((int)styleData.textColor);
            // Swaps the red and blue channels. Example: a textColor of 0x000000FF gives "FF0000",
            // so the lowest byte is red. The hex is padded to six digits, which is exact when the
            // top byte is zero.
            Color rgba = Color.FromArgb(tempColor.A, tempColor.B, tempColor.G, tempColor.R);
            string color = rgba.ToArgb().ToString("X6");

            string fontstyle = "normal";
            // Face bits used here: 1 bold, 2 underline, 4 italic, 8 superscript (checked before
            // 16, subscript), 32 line-through and 256 overline.
            if (((int)styleData.face & 4) == 4)
            {
                fontstyle = "italic";
            }

            string weightStyle = string.Empty;
            if (((int)styleData.face & 1) == 1)
            {
                weightStyle = "; font-weight:bold;";
            }

            string superSubStyle = "";
            if (((int)styleData.face & 8) == 8)
            {
                superSubStyle = "; vertical-align:super;";
            }
            else if (((int)styleData.face & 16) == 16)
            {
                superSubStyle = "; vertical-align:sub;";
            }

            // Decorations build up into one text-decoration value, which is dropped when none was
            // added.
            string decorationStyle = "; text-decoration:";
            if (((int)styleData.face & 32) == 32)
            {
                decorationStyle += " line-through";
            }

            if (((int)styleData.face & 2) == 2)
            {
                decorationStyle += " underline";
            }

            if (((int)styleData.face & 256) == 256)
            {
                decorationStyle += " overline";
            }

            if (decorationStyle.EndsWith("; text-decoration:"))
            {
                decorationStyle = "";
            }
            else
            {
                decorationStyle += ";";
            }

            // The point size is scaled by 1.5 and written with the en-US culture, so 12 becomes 18
            // and decimals always use a point. fontNameIndex must be a valid index into fontName.
            style = string.Format("font-family: {0}; font-size: {1}pt; color:#{2}; font-style: {3}{4}{5}{6}",
                wpData.fontName[(int)styleData.fontNameIndex], (styleData.pointSize * 1.5).ToString(CultureInfo.CreateSpecificCulture("en-US")),
                color, fontstyle, weightStyle, decorationStyle, superSubStyle);

            return style;
        }

        /// <summary>
        /// Keeps the order of styleDataList, which is what record dataIndex values point into.
        /// </summary>
        private static List<string> BuildStyleAttributes(WordProcessorData wpData)
        {
            List<string> styles = new List<string>();

            foreach (StyleDataRecord style in wpData.styleDataList)
            {
                string attributes = BuildStyleAttributes(wpData, style);
                styles.Add(attributes);
            }

            return styles;
        }

        /// <summary>
        /// With swizzle set, red and blue are swapped; every call in this class passes false. The
        /// result is "#RRGGBB".
        /// </summary>
        private static string GetHTMLColor(System.Drawing.Color color, bool swizzle, bool includeAlpha)
        {
            Color tempColor = Color.FromArgb(color.A, color.B, color.G, color.R);

            if (!swizzle)
            {
                tempColor = Color.FromArgb(color.A, color.R, color.G, color.B);
            }

            string targetstr = String.Format("#{0}", tempColor.ToArgb().ToString("X6"));

            if (!includeAlpha)
            {
                // Substring(3) drops the "#" and two alpha digits. This assumes the ARGB hex has
                // eight digits, as it does for opaque colors. Example: opaque red gives
                // "#FFFF0000" and then "#FF0000".
                targetstr = "#" + targetstr.Substring(3);
            }

            return targetstr;
        }

        /// <summary>
        /// Reads back fractions shaped like those from ConvertSpecialVariable. Example:
        /// "2&lt;sup&gt;3&lt;/sup&gt;&amp;frasl;&lt;sub&gt;4&lt;/sub&gt;" gives "2 3/4", and
        /// without the whole number the trim leaves "3/4". Returns false with empty text unless
        /// &amp;frasl;, a numerator and a denominator are all found.
        /// </summary>
        public static bool ExtractFractions(string text, out string fractionText)
        {
            bool extracted = false;
            fractionText = string.Empty;
            string[] output = { string.Empty, string.Empty, string.Empty }; //whole, numerator, denominator

            //By default there will likely be nested SPAN tags from the original HTML so we need to go in and get the right content
            text = RemoveTag(text, "span");
            // RemoveTag strips only the first span wrapper before these checks.
            if (text.IndexOf("&frasl;") != -1)
            {
                int startSup = text.IndexOf("<sup>");
                if (startSup != -1)
                {
                    //Rough checks for whole numbers are to begin before the SUP marker.
                    if (startSup > 0)
                        output[0] = text.Substring(0, startSup).Trim();

                    // Any text before the first sup tag is taken as the whole number, trimmed, so
                    // the sup content must come first.
                    output[1] = GetValueFromTag(text, "sup");
                    if (output[1] != string.Empty)
                    {
                        output[2] = GetValueFromTag(text, "sub");
                        if (output[2] != string.Empty)
                        {
                            fractionText = string.Format("{0} {1}/{2}", output[0], output[1], output[2]).Trim();
                            extracted = true;
                        }
                    }
                }
            }

            log.Debug(string.Format("Source[{0}] Result[{1}]", text, fractionText));

            return extracted;
        }

        /// <summary>
        /// Returns the text between the first opening and the first closing tag, or empty when
        /// either is missing, they are out of order, or nothing lies between them.
        /// </summary>
        private static string GetValueFromTag(string source, string tag)
        {
            string target = string.Empty;

            int startTag = source.IndexOf(string.Format("<{0}>", tag));
            int endTag = source.IndexOf(string.Format("</{0}>", tag));
            if (startTag != -1 && startTag < endTag)
            {
                // Skips the "<", the tag name and the ">".
                int startText = startTag + tag.Length + 2;
                if (endTag > startText)
                {
                    target = source.Substring(startText, endTag - startText);
                }
            }

            return target;
        }

        /// <summary>
        /// Finds the first opening tag. If it is self-closing before the next "&lt;", returns the
        /// text after it; otherwise returns what lies between its "&gt;" and the first closing tag
        /// after it, or to the end when there is none. Example: "&lt;span a&gt;x&lt;/span&gt;"
        /// gives "x"; text without the tag comes back unchanged.
        /// </summary>
        private static string RemoveTag(string source, string tag)
        {
            string target = source;

            int startTag = source.IndexOf(string.Format("<{0}", tag));
            if (startTag != -1)
            {
                int startText = startTag + tag.Length + 1;
                int newTag = source.IndexOf("<", startText);
                int endNode = source.IndexOf(">", startText);
                int closeSelfNode = source.IndexOf("/>", startText);
                int endTag = source.IndexOf(string.Format("</{0}>", tag));

                if (closeSelfNode != -1 && closeSelfNode < newTag)
                {
                    target = source.Substring(closeSelfNode + 2);
                }
                else if (endNode != -1)
                {
                    // The closing tag is searched for again in the shortened text, since the index
                    // found earlier refers to the original string.
                    target = source.Substring(endNode + 1);
                    endTag = target.IndexOf(string.Format("</{0}>", tag));
                    if (endTag != -1)
                    {
                        target = target.Remove(endTag);
                    }
                }
            }

            return target;
        }
    }
}
