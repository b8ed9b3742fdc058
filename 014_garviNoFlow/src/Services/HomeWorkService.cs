/*
 * Fetches homework definitions and sessions from a homework server by HTTP POST on background
 * threads, and reports the results through callbacks the caller supplies. A definition request
 * also picks the server: a '#tag' suffix on the homework ID selects an entry in
 * URLUtils.UrlHomeworkConnetions, and an ID without a tag uses '#pub'. Each public method stores
 * its callback in an instance field and records the worker's managed thread id. A
 * CancelProcessMessage from the message router resets both ids, so results still in flight become
 * failures. Callbacks run on the worker thread, not the caller's.
 */
using System.Resources;
using garviNo.FlowUtils.Services;
using System.Collections.Specialized;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using System.Xml;
using System.IO;
using garviNo.Flow.Messages;
using System.Reflection;
using System;
using System.Threading;
using System.Text;
namespace garviNo.Flow.Services
{
    public class HomeWorkService
    {
        /// <summary>
        /// Each instance registers its own cancel handler on the shared static router, so every
        /// constructed service reacts to every CancelProcessMessage.
        /// </summary>
        public HomeWorkService()
        {
            HomeWorkService.messageRouter.AddHandler<CancelProcessMessage>(HandleCancelProcessMessage);
        }

        public static ResourceManager rm = new ResourceManager("garviNo.Flow.Locale.lstrings", Assembly.Load("FlowBase"));
        /// <summary>
        /// Shared by all instances and resolved once from the application container when the type
        /// is first used.
        /// </summary>
        public static IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        public static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(Spinnaker.Core.ViewModel));
        #region Urls
        /// <summary>
        /// Both endpoints are rebuilt on each access from FlowBaseConfig.SelectedHomeWorkServerUrl,
        /// so they follow the server picked in GetHomeworkDefinition. The servlet path is appended
        /// with no separator added.
        /// </summary>
        private static string urlRequestGetHWSession
        {
            get
            {
                return FlowBaseConfig.SelectedHomeWorkServerUrl + "GetHomeworkSessionServlet?action=getHomeworkSession";
            }
        }

        private static string urlRequestGetHWDefinition
        {
            get
            {
                return FlowBaseConfig.SelectedHomeWorkServerUrl + "GetHomeworkSessionServlet?action=getHomeworkDefinition";
            }
        }
        #endregion
        #region Properties of consts
        /// <summary>
        /// Each operation holds only one pending callback and thread id, so a new request
        /// overwrites the previous ones and the earlier worker then fails the id check.
        /// </summary>
        private Action<string, bool> _callBackGetHomeWorkDefinition;
        private Action<bool, MemoryStream> _callBackGetHomeWork;
        private int getHomeWorkDefinitionId;
        private int getHomeWorkId;
        #endregion
        #region Cancel Process
        /// <summary>
        /// Handles the Messages from Download Homework Window to cancel the process.
        /// </summary>
        /// <param name="msg"></param>
        private void HandleCancelProcessMessage(CancelProcessMessage msg)
        {
            // Managed thread ids are positive, so -1 matches no worker, and any worker still
            // running fails its ownership check.
            getHomeWorkId = -1;
            getHomeWorkDefinitionId = -1;
        }
        #endregion
        #region GetHomeworkDefinition
        /// <summary>
        /// Sends Homework Definition Message in the new thread using threadID.
        /// </summary>
        /// <param name="HomeworkId"></param>
        /// <param name="HWPassword"></param>
        /// <param name="callBack"></param>
        public void GetHomeworkDefinitionMessage(string HomeworkId, string HWPassword, Action<string, bool> callBack)
        {
            _callBackGetHomeWorkDefinition = callBack;

            Thread t = new Thread(() => GetHomeworkDefinition(HomeworkId, HWPassword));
            // Copy culture info to new thread
            t.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            t.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            t.Start();
            getHomeWorkDefinitionId = t.ManagedThreadId;
        }
        /// <summary>
        /// Sends Homework Definition Message.
        /// </summary>
        /// <param name="HomeworkId"></param>
        /// <param name="HWPassword"></param>
        private void GetHomeworkDefinition(string HomeworkId, string HWPassword)
        {
            try
            {
                // For example, '4711 #abc' gives hashTag '#abc' (everything from the first '#'),
                // selects that entry's URL, and trims the ID to '4711'.
                if (HomeworkId.Contains("#"))
                {
                    string hashTag = HomeworkId.Substring(HomeworkId.IndexOf("#"));
                    try
                    {
                        FlowBaseConfig.SelectedHomeWorkServerUrl = URLUtils.UrlHomeworkConnetions[hashTag];
                        HomeworkId = HomeworkId.Replace(hashTag, string.Empty).Trim();
                    }
                    catch (Exception)
                    {
                        // An unknown tag, or any other failure in the lookup, is reported as an
                        // invalid homework ID before any request is sent.
                        _callBackGetHomeWorkDefinition(rm.GetString("hw_validation_id"), false);
                        return;
                    }
                }
                else
                {
                    // An ID without a tag always goes to the '#pub' server and overwrites any
                    // earlier selection.
                    FlowBaseConfig.SelectedHomeWorkServerUrl = URLUtils.UrlHomeworkConnetions["#pub"];
                }
                // The request body is built by plain text replacement of placeholders in the
                // configured template. The ID and password are XML-escaped before insertion.
                string XmlStringFinal = FlowBaseConfig.HomeworkDownloadRequestXml;
                XmlStringFinal = XmlStringFinal.Replace("homeworkIdValue", System.Security.SecurityElement.Escape(HomeworkId));
                XmlStringFinal = XmlStringFinal.Replace("passwordValue", System.Security.SecurityElement.Escape(HWPassword));

                var bodyParams = new NameValueCollection();
                bodyParams.Add("GetHomeworkDefinition", XmlStringFinal);

                // The filled-in template is posted as a single form field named
                // GetHomeworkDefinition.
                string strResult = AlraNia.A2AUtils.WebReqPostNVC(urlRequestGetHWDefinition, bodyParams);
                // These two sentinel strings from the web helper mean there is no usable response.
                // They are reported as a server error without the cancellation check.
                if (strResult == AlraNia.A2AUtils.STATUS_INVALID_PARAMETERS || strResult == AlraNia.A2AUtils.STATUS_UNABLE_TO_CONNECT)
                {
                    _callBackGetHomeWorkDefinition(rm.GetString("homework_server_error_message"), false);
                    return;
                }
                XmlDocument responseDoc = new XmlDocument();
                responseDoc.LoadXml(strResult.Trim());
                // Only the first status element is read. If there is none, Item(0) is null, and
                // the exception that follows is handled by the outer catch.
                string status = responseDoc.GetElementsByTagName("status").Item(0).InnerText;

                // Results are delivered only if no cancel or newer request has replaced this
                // thread's id; otherwise the caller gets a generic validation error.
                if (getHomeWorkDefinitionId == Thread.CurrentThread.ManagedThreadId && _callBackGetHomeWorkDefinition != null)
                {
                    switch (status)
                    {
                        case "OK":
                            // On success the callback gets the whole trimmed response XML, not
                            // just the status.
                            _callBackGetHomeWorkDefinition(strResult.Trim(), true);
                            break;
                        case "ERROR":
                            _callBackGetHomeWorkDefinition(rm.GetString("hw_validation_error"), false);
                            break;
                        case "MALFORMED XML":
                            _callBackGetHomeWorkDefinition(rm.GetString("hw_validation_pass_user"), false);
                            break;
                        case "INVALID PARAMS":
                            _callBackGetHomeWorkDefinition(rm.GetString("hw_validation_pass_user"), false);
                            break;
                        case "INVALID HOMEWORK ID":
                            _callBackGetHomeWorkDefinition(rm.GetString("hw_validation_id"), false);
                            break;
                        case "NO PARTICIPANTS":
                            // A definition with no participants still reports true, together with
                            // an explanatory message.
                            _callBackGetHomeWorkDefinition(rm.GetString("hw_validation_no_part"), true);
                            break;
                        case "WRONG PASSWORD":
                            _callBackGetHomeWorkDefinition(rm.GetString("hw_validation_pass"), false);
                            break;
                        default:
                            _callBackGetHomeWorkDefinition(rm.GetString("hw_validation_pass_user"), false);
                            break;
                    }
                }
                else
                {
                    _callBackGetHomeWorkDefinition(rm.GetString("hw_validation_error"), false);
                }
            }
            catch (Exception e)
            {
                // Exceptions from a cancelled or superseded worker are dropped without any
                // callback; otherwise the exception message is passed on with false.
                if (getHomeWorkDefinitionId == Thread.CurrentThread.ManagedThreadId && _callBackGetHomeWorkDefinition != null)
                {
                    _callBackGetHomeWorkDefinition(e.Message, false);
                }
            }
        }
        #endregion
        #region GetHomeworkSession
        /// <summary>
        /// Sends Homework Session Message.
        /// </summary>
        /// <param name="HomeworkId"></param>
        /// <param name="HWPassword"></param>
        /// <param name="callBack"></param>
        public void GetHomeworkSession(string HomeworkId, string HWPassword, Action<bool, MemoryStream> callBack)
        {
            _callBackGetHomeWork = callBack;

            // The page-window message is sent on the calling thread before the worker starts.
            messageRouter.HandleMessage(new GotoPageWindowsSendingMessage { LoadHomework = true });

            Thread t = new Thread(() => GetHomeworkSessionThread(HomeworkId, HWPassword));
            // Copy culture info to new thread
            t.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            t.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            t.Start();
            getHomeWorkId = t.ManagedThreadId;
        }
        /// <summary>
        /// Sends Homework Session Message.
        /// </summary>
        /// <param name="HomeworkId"></param>
        /// <param name="HWPassword"></param>
        private void GetHomeworkSessionThread(string HomeworkId, string HWPassword)
        {
            try
            {
                // The tag is stripped but not used here. The request goes to whatever
                // SelectedHomeWorkServerUrl currently holds, and within this class only
                // GetHomeworkDefinition sets that.
                if (HomeworkId.Contains("#"))
                {
                    string hashTag = HomeworkId.Substring(HomeworkId.IndexOf("#"));
                    HomeworkId = HomeworkId.Replace(hashTag, string.Empty).Trim();
                }

                string XmlStringFinal = FlowBaseConfig.HomeworkDownloadRequestXml;
                XmlStringFinal = XmlStringFinal.Replace("homeworkIdValue", System.Security.SecurityElement.Escape(HomeworkId));
                XmlStringFinal = XmlStringFinal.Replace("passwordValue", System.Security.SecurityElement.Escape(HWPassword));
                var bodyParams = new NameValueCollection();
                // The same template as the definition request, posted under the field name
                // GetHomeworkSession.
                bodyParams.Add("GetHomeworkSession", XmlStringFinal);

                String strResult = AlraNia.A2AUtils.WebReqPostNVC(urlRequestGetHWSession, bodyParams);
                if (strResult == AlraNia.A2AUtils.STATUS_INVALID_PARAMETERS || strResult == AlraNia.A2AUtils.STATUS_UNABLE_TO_CONNECT)
                {
                    // In this callback the flag is true for failure. A connection failure passes
                    // the localized error text as a UTF-8 stream instead of null.
                    MemoryStream stream1 = new MemoryStream(Encoding.UTF8.GetBytes(rm.GetString("homework_server_error_message")));
                    _callBackGetHomeWork(true, stream1);
                    return;
                }
                byte[] byteArray = Encoding.UTF8.GetBytes(strResult);
                MemoryStream stream = new MemoryStream(byteArray);

                // Success is reported as false plus a stream over the raw response in UTF-8. A
                // cancelled or superseded worker reports true with a null stream.
                if (getHomeWorkId == Thread.CurrentThread.ManagedThreadId && _callBackGetHomeWork != null)
                {
                    _callBackGetHomeWork(false, stream);
                }
                else
                {
                    _callBackGetHomeWork(true, null);
                }
            }
            catch (Exception)
            {
                // Unlike the definition path, exceptions are reported even when this worker has
                // been cancelled.
                _callBackGetHomeWork(true, null);
            }
        }
        #endregion
    }
}
