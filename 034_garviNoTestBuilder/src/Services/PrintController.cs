/*
 * Builds a printable HTML report of a test definition on a background thread, then hands the
 * finished file to the platform print utility to print or preview. PrintAction and PreviewAction
 * store their inputs in static fields and call _startThread. Its worker thread creates a temp
 * .html file and walks each test model, writing one complete HTML document per model into that
 * same file, with each question as a styled block. GenerationFinishedHandler then closes the
 * writer and either reports an error or passes the file path on. Inputs, writer and path are all
 * static, so only one generation should run at a time: a new call overwrites what a running thread
 * reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Resources;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using FlowDomain;

namespace garviNo.TestBuilder.Services
{
    public class PrintController
    {
        private System.Action<FlowTestDefinition> finalCallback;
        /// <summary>
        /// Questions per printed page; zero or less means no forced page breaks.
        /// </summary>
        private static int _pageBreak;
        /// <summary>
        /// Image width as a percentage, written into each img tag.
        /// </summary>
        private static int _pictureSize;
        private static List<FlowTestModel> _testModels;
        private static FlowTestDefinition _testDefinition;
        /// <summary>
        /// Writer on the output file. The worker thread opens it and only GenerationFinishedHandler
        /// closes it; every Generate method writes through it, so it must be open before they run.
        /// </summary>
        private static TextWriter _textWriter;
        /// <summary>
        /// Path of the generated file, built by the worker and read by GenerationFinishedHandler to
        /// print or preview it.
        /// </summary>
        private static string _filePath;
        private static System.Action _actionEnd = null;
        static System.Threading.Thread _generateHtmlThread = null;
        /// <summary>
        /// Set by GenerateHtmlDocFromTestModels before each model is written; _generateEndHtmlDoc
        /// reads it to decide whether the document ends with a page break.
        /// </summary>
        bool _isLastModelToPrint = false;
        /// <summary>
        /// Localized labels are looked up by key in this resource set, using the worker thread's UI
        /// culture, which _startThread copies from the caller's culture.
        /// </summary>
        readonly static ResourceManager rm = new ResourceManager("garviNo.TestBuilder.Locale.lstrings", System.Reflection.Assembly.Load("TestBuilderBase"));
        private static string C_HTML_RED = "#EE4624";
        private static string C_HTML_DARK_GREEN = "#88D35B";
        private static string C_HTML_BLUE = "#3B97CF";
        private static string C_HTML_VIOLET = "#B181B8";
        private static string C_HTML_GREEN = "#A8D36B";
        /// <summary>
        /// Resolved when the class is first used, so the container must already hold an
        /// IMessageRouter by then; TBApplication resolves one before it constructs this controller.
        /// </summary>
        private static IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        /// <summary>
        /// Read by GenerationFinishedHandler to choose preview or print.
        /// </summary>
        private static bool _isPreview = false;

        public PrintController()
        {
        }
        /// <summary>
        /// Starts generation for printing. The arguments are stored for the worker, and callBack is
        /// invoked by _startThread right away, before generation begins.
        /// </summary>
        public void PrintAction(FlowTestDefinition testDefinition, List<FlowTestModel> testModels, int pageBreak, int pictureSize, System.Action callBack)
        {
            _pageBreak = pageBreak;
            _pictureSize = pictureSize;
            _testDefinition = testDefinition;
            _testModels = testModels;
            _actionEnd = callBack;
            _isPreview = false;
            _startThread();
        }
        /// <summary>
        /// Same as PrintAction, except that the finished file is previewed instead of printed.
        /// </summary>
        public void PreviewAction(FlowTestDefinition testDefinition, List<FlowTestModel> testModels, int pageBreak, int pictureSize, System.Action callBack)
        {
            _pageBreak = pageBreak;
            _pictureSize = pictureSize;
            _testDefinition = testDefinition;
            _testModels = testModels;
            _actionEnd = callBack;
            _isPreview = true;
            _startThread();
        }
        /// <summary>
        /// Runs the caller's callback first, then shows the loading mask and starts the worker. As
        /// a background thread it does not keep the process alive. It receives the caller's
        /// CurrentCulture in both of its culture settings, so numbers and resource lookups follow
        /// the UI language.
        /// </summary>
        public void _startThread()
        {
            _actionEnd();
            messageRouter.HandleMessage(new ShowLoadingMaskMessage());
            _generateHtmlThread = new System.Threading.Thread(GenerateHtmlDocFromTestModelsThread);
            _generateHtmlThread.IsBackground = true;
            _generateHtmlThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            _generateHtmlThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            _generateHtmlThread.Start();
        }
        /// <summary>
        /// Ends every run, on success or failure. Closing the writer flushes the file before the
        /// print utility gets it. The popup is then dismissed and, on success, the file is
        /// previewed or printed according to _isPreview.
        /// </summary>
        public static void GenerationFinishedHandler(bool failure)
        {
            if (_textWriter != null)
                _textWriter.Close();
            messageRouter.HandleMessage(new HidePopupMessage());
            if (failure)
            {
                messageRouter.HandleMessage(new ShowGenericErrorMessage(FlowErrorCodes.Exception));
            }
            else
            {
                if (_isPreview)
                {
                    ApplicationContainer.Instance.ResolveConcrete<IPrintUtils>().PreviewFile(_filePath);
                }
                else
                {
                    ApplicationContainer.Instance.ResolveConcrete<IPrintUtils>().PrintFile(_filePath);
                }
            }
        }
        /// <summary>
        /// Worker thread entry point. Any exception is caught, so the thread never ends unhandled,
        /// and the run then finishes with the failure flag set.
        /// </summary>
        public void GenerateHtmlDocFromTestModelsThread()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_filePath))
                {
                    // temp_folder ends with a directory separator, so the random name is appended
                    // directly.
                    _filePath = TBGlobalConfig.temp_folder + Path.GetRandomFileName();
                }
                _filePath += ".html";
                _textWriter = new StreamWriter(_filePath);
                GenerateHtmlDocFromTestModels(_testDefinition, _testModels, _pageBreak, _pictureSize);
                GenerationFinishedHandler(false);
            }
            catch (System.Exception ex)
            {
                messageRouter.HandleMessage(new ShowGenericErrorMessage(FlowErrorCodes.Exception));
                GenerationFinishedHandler(true);
            }
        }
        /// <summary>
        /// Writes one document per model, in list order, into the same file. The counter marks the
        /// last model: with three models, documents 1 and 2 end with a page break and document 3
        /// does not. With a null or empty list, the definition is written once in its own question
        /// order and without a test id line.
        /// </summary>
        public void GenerateHtmlDocFromTestModels(FlowTestDefinition testDefinition, List<FlowTestModel> testModels, int pageBreak, int pictureSize)
        {
            int c = 1;
            _isLastModelToPrint = false;
            if (testModels != null && testModels.Count > 0)
            {
                foreach (FlowTestModel testModel in testModels)
                {
                    if (c == testModels.Count) _isLastModelToPrint = true;
                    GenerateHtmlDocFromTestDefinition(testModel);
                    c++;
                }
            }
            else
            {
                _isLastModelToPrint = true;
                GenerateHtmlDocFromTestDefinition(null);
            }
        }
        /// <summary>
        /// Writes the document head and the header table: title, the test id when a model is given,
        /// the question count, and the total time from getTotalTestTime. Title and test name are
        /// HTML-encoded; resource strings are written as they are.
        /// </summary>
        private void _generateInitHtmlDoc(FlowTestModel currentTestModel)
        {
            _textWriter.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\"><HTML><head><title>" + WebUtility.HtmlEncode(_testDefinition.Title) + "</title><meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\" /></head>");
            _textWriter.WriteLine("<BODY style=\"margin:5px; padding:0px;border:0px;font-family: Arial;font-size: 12pt; max-width:595px\">");
            _textWriter.WriteLine("<table border=0 cellpadding=0 cellspacing=0 width='100%'>");
            _textWriter.WriteLine("<tr><td style=\"background:#FDC84A;\" colspan=4><FONT COLOR=\"#FFFFFF\" FONT FACE=\"Calibri, Verdana, sans-serif\" STYLE=\"font-size: 20pt\">" + WebUtility.HtmlEncode(_testDefinition.Title) + "</FONT></td></tr>");
            if (currentTestModel != null) _textWriter.WriteLine("<tr style=\"font-family:Calibri, Verdana, sans-serif; font-size:14px;\"><td>" + rm.GetString("printreport_l_test_id") + ": " + WebUtility.HtmlEncode(currentTestModel.TestName) + "</td></tr>");
            _textWriter.WriteLine("<tr style=\"font-family:Calibri, Verdana, sans-serif; font-size:14px;\"><td>" + rm.GetString("printreport_l_total_questions") + ": " + _testDefinition.QuestionDefinitions.Count + "</td></tr>");
            _textWriter.WriteLine("<tr style=\"font-family:Calibri, Verdana, sans-serif; font-size:14px;\"><td>" + rm.GetString("printreport_l_maxtime") + ": " + getTotalTestTime(_testDefinition) + "</td></tr>");
            _textWriter.WriteLine("</table><br><br>");
        }
        /// <summary>
        /// For every model but the last, a page-break div comes before the closing tags, so each
        /// model's copy starts on a new printed page.
        /// </summary>
        private void _generateEndHtmlDoc()
        {
            if (_isLastModelToPrint)
            {
                _textWriter.WriteLine("</body></html>");
            }
            else
            {
                _textWriter.WriteLine("<div style='page-break-after:always'></div></body></html>");
            }
        }
        /// <summary>
        /// Writes all questions of one document. Without a model they follow the definition's
        /// order; with a model, QuestionOrder supplies indexes into QuestionDefinitions, and each
        /// index must be in range. Every question block is flushed to the file as soon as it is
        /// written.
        /// </summary>
        private void GenerateHtmlDocFromTestDefinition(FlowTestModel currentTestModel)
        {
            string pageBreakType = "auto";
            int currentTotalQuestions = 0;
            _generateInitHtmlDoc(currentTestModel);
            if (currentTestModel == null)
            {
                foreach (FlowQuestionDefinition question in _testDefinition.QuestionDefinitions)
                {
                    if (_pageBreak > 0)
                    {
                        currentTotalQuestions++;
                        // Every _pageBreak-th question forces a break unless it is the last one.
                        // With _pageBreak 3 and 7 questions, breaks follow questions 3 and 6 but
                        // not 7, so no blank page is added at the end. The > 0 check also keeps
                        // the modulo from dividing by zero.
                        if (currentTotalQuestions % _pageBreak == 0 && currentTotalQuestions < _testDefinition.QuestionDefinitions.Count)
                        {
                            pageBreakType = "always";
                        }
                        else
                        {
                            pageBreakType = "auto";
                        }
                    }
                    _textWriter.Flush();
                    GenerateQuestionHtmlDoc(question, pageBreakType);
                }
            }
            else
            {
                foreach (int questionPosition in currentTestModel.QuestionOrder)
                {
                    // The model can list questions in its own order; each position picks the
                    // definition at that index.
                    FlowQuestionDefinition question = _testDefinition.QuestionDefinitions[questionPosition];
                    if (_pageBreak > 0)
                    {
                        currentTotalQuestions++;
                        if (currentTotalQuestions % _pageBreak == 0 && currentTotalQuestions < _testDefinition.QuestionDefinitions.Count)
                        {
                            pageBreakType = "always";
                        }
                        else
                        {
                            pageBreakType = "auto";
                        }
                    }
                    _textWriter.Flush();
                    GenerateQuestionHtmlDoc(question, pageBreakType);
                }
            }
            _generateEndHtmlDoc();
        }
        /// <summary>
        /// Writes one question block: a header bar with stem and description, a score line, the
        /// extended content and the main content. pageBreakType goes into the outer div, and
        /// page-break-inside:avoid keeps the block on one printed page where possible.
        /// </summary>
        private void GenerateQuestionHtmlDoc(FlowQuestionDefinition questionDefinition, string pageBreakType)
        {
            _textWriter.WriteLine("<br><div border=1 width='100%' style='page-break-after:" + pageBreakType + ";page-break-inside:avoid;background:#EEEEEE;'>");
            _textWriter.WriteLine("<div style='page-break-after:never;width:100%;height:20px;background:" + C_HTML_DARK_GREEN + ";'><FONT COLOR=\"#FFFFFF\" FONT FACE=\"Calibri, Verdana, sans-serif\" STYLE=\"font-size: 16pt\">" + WebUtility.HtmlEncode(questionDefinition.Stem) + " (" + WebUtility.HtmlEncode(questionDefinition.Description) + ")</FONT></div>");
            _textWriter.WriteLine("<div style='page-break-before:never;page-break-after:never;height:16px;'>");
            // Informative questions print no score line values. Constructed-response questions
            // print a value but no penalty. Any other type with value 2 and penalty 25 prints the
            // value label with 2, then the penalty label with 25%.
            if (questionDefinition.QuestionType != QuestionType.Informative)
            {
                _textWriter.WriteLine(rm.GetString("printreport_l_value") + ": " + questionDefinition.Value.ToString(Thread.CurrentThread.CurrentUICulture));
            }
            if (questionDefinition.QuestionType != QuestionType.Informative && questionDefinition.QuestionType != QuestionType.ConstructedResponse)
            {
                _textWriter.WriteLine(", ");
                _textWriter.WriteLine(rm.GetString("printreport_l_penalty") + ": " + questionDefinition.Penalty.ToString(Thread.CurrentThread.CurrentCulture) + "%");
            }
            _textWriter.WriteLine("<br><br></div>");

            // Only image, image URL, HTML URL and video URL extended content is written; any other
            // type adds nothing here. HTML and video URLs both come out as a plain link.
            switch (questionDefinition.QuestionExtContentType)
            {
                case FlowContentType.Image:
                    _textWriter.WriteLine(loadImg(questionDefinition.QuestionExtContent));
                    break;
                case FlowContentType.ImageURL:
                    _textWriter.WriteLine(loadImgUrl(questionDefinition.QuestionExtContent, _pictureSize));
                    break;
                case FlowContentType.HTMLURL:
                    _textWriter.WriteLine(loadUrl(questionDefinition.QuestionExtContent));
                    break;
                case FlowContentType.VideoURL:
                    _textWriter.WriteLine(loadUrl(questionDefinition.QuestionExtContent));
                    break;
            }

            // HTML content is inserted unencoded so its markup renders. Text is encoded and
            // wrapped in a pre block so its line breaks and spacing survive.
            switch (questionDefinition.QuestionContentType)
            {
                case FlowContentType.HTMLContent:
                    _textWriter.WriteLine(loadHTMLContent(questionDefinition.QuestionContent));
                    break;
                case FlowContentType.Text:
                    _textWriter.WriteLine(loadText(questionDefinition.QuestionContent));
                    break;
            }

            _textWriter.WriteLine("<br></div>");
            _textWriter.Flush();
        }
        private string loadHTML(string content)
        {
            return "<div align='left' style='page-break-before: never;'>" + content + "</div>";
        }
        /// <summary>
        /// Encodes the URL once and uses the result as both the href and the link text.
        /// </summary>
        private string loadUrl(string content)
        {
            string encoded = WebUtility.HtmlEncode(content);
            return "<div align='left' style='page-break-before: never;'><a href='" + encoded + "'>" + encoded + "</a></div>";
        }
        private string loadHTMLContent(string content)
        {
            return "<div align='left' style='page-break-before: never;'>" + content + "</div>";
        }
        private string loadText(string content)
        {
            return "<div align='left' style='page-break-before: never;'><pre>" + WebUtility.HtmlEncode(content) + "</pre></div>";
        }
        private string loadImg(string content)
        {
            int pizeSize = _pictureSize;
            content = ConvertExtendedASCII(WebUtility.HtmlEncode(content));
            String pictureHtml = "<div align='center' style='page-break-before: never;'><img src=\"file://" + content + "\" width='" + _pictureSize + "% !important'></div>";
            return pictureHtml;
        }
        private string loadImgUrl(string content, int pictureSize)
        {
            int pizeSize = _pictureSize;
            content = ConvertExtendedASCII(WebUtility.HtmlEncode(content));
            String pictureHtml = "<div align='center' style='page-break-before: never;'><img src=\"" + content + "\" width='" + pizeSize + "%'></div>";
            return pictureHtml;
        }
        /// <summary>
        /// Formats the total time as [h:]m:s from the TimeSpan components, without zero padding;
        /// hours appear only when above zero. For example, 1 h 5 min 3 s gives "1:5:3" and 4 min 30
        /// s gives "4:30".
        /// </summary>
        private string getTotalTestTime(FlowTestDefinition test)
        {
            TimeSpan testTime = test.GetTotalTime();
            string dateSTR = String.Empty;
            if (testTime.Hours > 0)
            {
                int hrStr = testTime.Hours;
                dateSTR = hrStr.ToString() + ":";
            }
            dateSTR = dateSTR + testTime.Minutes + ":" + testTime.Seconds;
            return dateSTR;
        }
        /// <summary>
        /// Replaces each char above 127 with a decimal entity and keeps the rest, so 'é' (233)
        /// becomes "&amp;#233;" and ASCII text is unchanged. Empty input returns an empty string.
        /// </summary>
        private String ConvertExtendedASCII(String html)
        {
            string htmlOutput = String.Empty;
            char[] html_chars = html.ToCharArray();

            foreach (char html_char in html_chars)
            {
                if (Convert.ToInt32(html_char) > 127)
                {
                    htmlOutput = htmlOutput + "&#" + Convert.ToInt32(html_char) + ";";
                }
                else
                {
                    htmlOutput = htmlOutput + html_char;
                }
            }
            return htmlOutput;
        }

    }
}
