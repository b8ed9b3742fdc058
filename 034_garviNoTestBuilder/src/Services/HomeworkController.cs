/*
 * Uploads a homework and its test definition to a homework server on a background thread, driven
 * by router messages. The constructor registers the instance and subscribes to start and stop
 * messages. The start handler copies the message data into fields and runs UploadControl.
 * UploadControl calls the service methods in a fixed order: homework definition, then test
 * definition, then images when any were collected, then confirmation. Steps one to three each post
 * a progress message first, and the run reports its outcome with an
 * UploadHomeworkProcessResponseMessage. The server address lives in a static field that every URL
 * builder reads.
 */
using System;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using FlowDomain;
using garviNo.TestBuilder.Messages;
using AlraNia;
using System.Collections.Specialized;
using garviNo.FlowUtils.Services;
using System.Threading;
using System.Collections.Generic;
using AlraNia.model;
using System.Xml;
using FlowDomainDTO;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.TestBuilder.Services
{
	public class HomeworkController
	{

        /// <summary>
        /// Step codes sent in progress messages (1 to 3) and as the MessageCode of the final
        /// response (4 on success, 5 on error).
        /// </summary>
        public const int HWSTATUS_CANCELLEDBYUSER = 0;
        public const int HWSTATUS_ST1_RETRIEVEHWID = 1;
        public const int HWSTATUS_ST2_UPLOADTDEF = 2;
        public const int HWSTATUS_ST3_UPLOADIMAGES = 3;
        public const int HWSTATUS_ST4_FINISHED = 4;
        public const int HWSTATUS_ERROR = 5;

        /// <summary>
        /// Static, so every instance shares the router resolved by the most recently constructed
        /// controller.
        /// </summary>
        private static IMessageRouter messageRouter;
        private Thread uploadThread;
        private FlowHomework _homework;
        private FlowTestDefinition _testDefinition;
        /// <summary>
        /// Static because the static URL builders read it. Each start message overwrites it, and a
        /// null or empty value selects the default server.
        /// </summary>
        private static String _urlToConnect;

        #region Controller Methods

        public HomeworkController()
        {
            // Registering as a singleton lets other code resolve this same controller from the
            // container.
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<HomeworkController>(this);
            messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.AddHandler<StartUploadHomeworkMessage>(this.StartUploadHomeworkMessageHandler);
            messageRouter.AddHandler<StopUploadHomeworkMessage>(this.StopUploadHomeworkMessageHandler);
        }

        /// <summary>
        /// The fields set here are read later by UploadControl on the worker thread; a new start
        /// message replaces them.
        /// </summary>
        private void StartUploadHomeworkMessageHandler(StartUploadHomeworkMessage message)
        {
            _homework = message.Homework;
            _testDefinition = message.TestDefinition;
            _urlToConnect = String.Empty;
            _urlToConnect = message.UrlToConnect;
            uploadThread = new Thread(
                delegate()
                {
                    this.UploadControl();
                }
            );

            // The worker copies the caller's cultures because the request URLs embed
            // Thread.CurrentThread.CurrentCulture as the locale parameter.
            uploadThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            uploadThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // A background thread does not keep the process alive when the application closes.
            uploadThread.IsBackground = true;
            uploadThread.Start();
        }

        /// <summary>
        /// Assumes a start message was handled first, since uploadThread is only assigned there. It
        /// aborts the worker and spins until the thread has ended. It then publishes a response
        /// with StatusCode -1, MessageCode 0 and an empty text.
        /// </summary>
        private void StopUploadHomeworkMessageHandler(StopUploadHomeworkMessage message)
        {
            uploadThread.Abort();
            while (uploadThread.IsAlive)
            {

            }

            if (!uploadThread.IsAlive)
            {
                messageRouter.HandleMessage(new UploadHomeworkProcessResponseMessage(-1, 0, String.Empty));
            }
        }

        /// <summary>
        /// Runs on the worker thread. Each step must return a Status of exactly "OK". A null, empty
        /// or other status publishes a response of (1, HWSTATUS_ERROR, status) and ends the run, so
        /// no later step runs after a failure.
        /// </summary>
        private void UploadControl()
        {
            // HWSTATUS_ST1_RETRIEVEHWID
            FlowDomainDTO.FlowHWServerUploadResponseDTO response;
            UploadHomeworkStatusProgressMessage statusMessage = new UploadHomeworkStatusProgressMessage(HWSTATUS_ST1_RETRIEVEHWID);
            messageRouter.HandleMessage(statusMessage);
            response = UploadHomeworkDefinition();

            if (String.IsNullOrEmpty(response.Status) || response.Status.CompareTo("OK") != 0)
            {
                UploadHomeworkProcessResponseMessage imessage = new UploadHomeworkProcessResponseMessage(1, HWSTATUS_ERROR, response.Status);                
                messageRouter.HandleMessage(imessage);
                return;
            }

            // HWSTATUS_ST2_UPLOADTDEF
            statusMessage = new UploadHomeworkStatusProgressMessage(HWSTATUS_ST2_UPLOADTDEF);
            messageRouter.HandleMessage(statusMessage);
            // The server-issued id must be stored before PrepareHWTestDefinition runs, because
            // that method embeds the id in image file names and image URLs.
            _homework.HomeWorkId = response.HomeworkId;
            PrepareHWTestDefinition();
            response = UploadLessonDefinition();

            if (String.IsNullOrEmpty(response.Status) || response.Status.CompareTo("OK") != 0)
            {
                UploadHomeworkProcessResponseMessage imessage = new UploadHomeworkProcessResponseMessage(1, HWSTATUS_ERROR, response.Status);
                messageRouter.HandleMessage(imessage);
                return;
            }

            // HWSTATUS_ST3_UPLOADIMAGES
            if (_fileItems != null && _fileItems.Count > 0)
            {
                // PrepareHWTestDefinition fills _fileItems with one entry per image question; only
                // in that case are images uploaded before confirmation.
                statusMessage = new UploadHomeworkStatusProgressMessage(HWSTATUS_ST3_UPLOADIMAGES);
                messageRouter.HandleMessage(statusMessage);

                response = UploadImages();

                if (String.IsNullOrEmpty(response.Status) || response.Status.CompareTo("OK") != 0)
                {
                    UploadHomeworkProcessResponseMessage imessage = new UploadHomeworkProcessResponseMessage(1, HWSTATUS_ERROR, response.Status);
                    messageRouter.HandleMessage(imessage);
                    return;
                }

                response = UploadConfirmation();
                if (String.IsNullOrEmpty(response.Status) || response.Status.CompareTo("OK") != 0)
                {
                    UploadHomeworkProcessResponseMessage imessage = new UploadHomeworkProcessResponseMessage(1, HWSTATUS_ERROR, response.Status);
                    messageRouter.HandleMessage(imessage);
                    return;
                }

                // On success the homework id travels in CustomMessage, with StatusCode 0 and
                // MessageCode HWSTATUS_ST4_FINISHED.
                UploadHomeworkProcessResponseMessage fmessage = new UploadHomeworkProcessResponseMessage(0, HWSTATUS_ST4_FINISHED, _homework.HomeWorkId);
                messageRouter.HandleMessage(fmessage);
            }
            else
            {
                // Without image questions the upload goes straight to confirmation and ends with
                // the same success message.
                response = UploadConfirmation();
                if (String.IsNullOrEmpty(response.Status) || response.Status.CompareTo("OK") != 0)
                {
                    UploadHomeworkProcessResponseMessage imessage = new UploadHomeworkProcessResponseMessage(1, HWSTATUS_ERROR, response.Status);
                    messageRouter.HandleMessage(imessage);
                    return;
                }

                UploadHomeworkProcessResponseMessage fmessage = new UploadHomeworkProcessResponseMessage(0, HWSTATUS_ST4_FINISHED, _homework.HomeWorkId);
                messageRouter.HandleMessage(fmessage);
            }
            

        }

        #endregion

        #region Service Methods

        /// <summary>
        /// These paths are appended to the server address from GetHomeworkServerUrl; the action
        /// parameter selects the server operation.
        /// </summary>
        private static String RequestPostHomeworkPath = "PostHomeworkServlet?action=postHomeworkDefinition";
        private static String RequestPostLDPath = "PostHomeworkServlet?action=postTestDefinition";
        private static String RequestUploadFilesPath = "PostHomeworkServlet?action=postImages";
        private static String RequestUploadCompleted = "PostHomeworkServlet?action=uploadCompleted";
        /// <summary>
        /// The two parts bracket the homework id, and the file parameter name follows part2,
        /// forming the image address built in PrepareHWTestDefinition.
        /// </summary>
        private static String RequestGetImagesPath_part1 = "GetImagesServlet?action=getImage&homeworkId=";
        private static String RequestGetImagesPath_part2 = "&externalId=";

        /// <summary>
        /// Serializes the homework to XML and posts it as the form field HomeworkDefinition.
        /// Connection and parameter failures come back as A2AUtils status strings, which are placed
        /// in Status so that UploadControl reports them. Any other reply is parsed as a response
        /// DTO.
        /// </summary>
        private FlowHWServerUploadResponseDTO UploadHomeworkDefinition(){
            FlowHWServerUploadResponseDTO response = new FlowHWServerUploadResponseDTO();
            FlowHomeworkTranslator HWtrans = new FlowHomeworkTranslator();
            FlowHomeworkDTO dto = HWtrans.StoreEntity(_homework);
            String strDto = dto.ToXML(dto);
            
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("HomeworkDefinition", strDto);
            
            var result = A2AUtils.WebReqPostNVC(GetRequestPostHomeworkURL(), nvc);

            if (result == A2AUtils.STATUS_INVALID_PARAMETERS || result == A2AUtils.STATUS_UNABLE_TO_CONNECT)
            {
                response.Status = result;                
                return response;
            }

            response = FlowBaseDTO.XMLToFlowEntity<FlowHWServerUploadResponseDTO>(result);
            return response;
        }

        private FlowHWServerUploadResponseDTO UploadLessonDefinition()
        {
            FlowHWServerUploadResponseDTO response = new FlowHWServerUploadResponseDTO();
            FlowHomeworkTranslator HWtrans = new FlowHomeworkTranslator();
            FlowHomeworkDTO dto = HWtrans.StoreEntity(_homework);

            FlowTestDefinitionTranslator TDTrans = new FlowTestDefinitionTranslator();
            FlowTestDefinitionDTO dtoTD = TDTrans.StoreEntity(_HWtestDefinition);

            // Builds one PostHomework document that holds the homework XML followed by the test
            // definition XML.
            String stringDTO = "<?xml version='1.0' encoding='UTF-8'?>" +
                 "<PostHomework xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:noNamespaceSchemaLocation='PostHomework.xsd'>";

            String hwDto = dto.ToXML(dto);
            // Each fragment's own XML declaration is removed, in either of two forms, because a
            // declaration may only appear at the very start of the combined document.
            hwDto = hwDto.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", String.Empty);
            hwDto = hwDto.Replace("<?xml version=\"1.0\"?>", String.Empty);
            stringDTO += hwDto;

            hwDto = dtoTD.ToXML(dtoTD);
            hwDto = hwDto.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", String.Empty);
            hwDto = hwDto.Replace("<?xml version=\"1.0\"?>", String.Empty);
            stringDTO += hwDto;

            stringDTO += "</PostHomework>";

            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("postHomework", stringDTO);

            var result = A2AUtils.WebReqPostNVC(GetRequestPostLDURL(), nvc);

            if (result == A2AUtils.STATUS_INVALID_PARAMETERS || result == A2AUtils.STATUS_UNABLE_TO_CONNECT)
            {
                response.Status = result;
                return response;
            }

            XmlDocument orderResponseXml = new XmlDocument();
            // With no resolver set, loading the reply does not fetch external resources such as
            // DTDs.
            orderResponseXml.XmlResolver = null;
            orderResponseXml.LoadXml(result);
            XmlNode statusNode = orderResponseXml.GetElementsByTagName("status").Item(0);
            String GlobalStatus = statusNode.InnerText;
            // The status check here is case-insensitive and only logs. UploadControl makes the
            // decision to stop from the parsed DTO, where only an exact "OK" passes.
            if (GlobalStatus.ToUpper().CompareTo("OK") != 0)
            {
                ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(HomeworkController)).Error("Homework Failure: Status value:"+GlobalStatus);
            }

            response = FlowBaseDTO.XMLToFlowEntity<FlowHWServerUploadResponseDTO>(result);
            return response;
        }

        /// <summary>
        /// Builds an XML manifest keyed by the homework id, with one entry per collected file. Each
        /// entry pairs ExternalId with the file name and reqReference with the file's parameter
        /// name. The manifest is posted as the field postImages together with the files.
        /// </summary>
        private FlowHWServerUploadResponseDTO UploadImages()
        {
            FlowHWServerUploadResponseDTO response = new FlowHWServerUploadResponseDTO();
            FlowHomeworkTranslator HWtrans = new FlowHomeworkTranslator();
            FlowHomeworkDTO dto = HWtrans.StoreEntity(_homework);

            TBPostImagesDTO imgsDTO = new TBPostImagesDTO();
            TBImageDefinitionDTO imgDto;
            String imgStr="";
            imgsDTO.HomeworkId = dto.HomeworkId;

            foreach (WebFileItem fileItem in this._fileItems)
            {
                imgDto = new TBImageDefinitionDTO();
                imgDto.ExternalId = fileItem.fileName;
                imgDto.reqReference = fileItem.fileParamName;
                imgsDTO.Images.Add(imgDto);
            }

            imgStr = imgsDTO.ToXML(imgsDTO);
            
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("postImages", imgStr);

            var result = A2AUtils.WebReqPostFiles(GetRequestUploadFilesURL(), nvc, this._fileItems);

            if (result == A2AUtils.STATUS_INVALID_PARAMETERS || result == A2AUtils.STATUS_UNABLE_TO_CONNECT)
            {
                response.Status = result;
                return response;
            }
            response = FlowBaseDTO.XMLToFlowEntity<FlowHWServerUploadResponseDTO>(result);
            return response;
        }

        /// <summary>
        /// Tells the server that the upload is complete by posting only the homework id.
        /// </summary>
        private FlowHWServerUploadResponseDTO UploadConfirmation()
        {
            FlowHWServerUploadResponseDTO response = new FlowHWServerUploadResponseDTO();
            
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("homeworkId", _homework.HomeWorkId);

            var result = A2AUtils.WebReqPostNVC(GetRequestPostConfirmationURL(), nvc);

            if (result == A2AUtils.STATUS_INVALID_PARAMETERS || result == A2AUtils.STATUS_UNABLE_TO_CONNECT)
            {
                response.Status = result;
                return response;
            }

            response = FlowBaseDTO.XMLToFlowEntity<FlowHWServerUploadResponseDTO>(result);
            return response;
        }

        #endregion

    #region Method Helpers
        /// <summary>
        /// PrepareHWTestDefinition rebuilds both fields, and the upload steps that follow it read
        /// them.
        /// </summary>
        private FlowTestDefinition _HWtestDefinition;
        private List<WebFileItem> _fileItems;

        /// <summary>
        /// Builds the test definition that is actually sent. Header fields come from
        /// _testDefinition, and each question is copied via Copy into a fresh
        /// FlowQuestionDefinition before its fields are rewritten. Both _testDefinition and
        /// _homework, including the homework's server id, must be set first.
        /// </summary>
        public void PrepareHWTestDefinition()
        {
            _HWtestDefinition = new FlowTestDefinition();
            _HWtestDefinition.TestVersion = _testDefinition.TestVersion;
            _HWtestDefinition.Source = _testDefinition.Source;
            _HWtestDefinition.TestId = _testDefinition.TestId;
            _HWtestDefinition.ExternalTestId = _testDefinition.ExternalTestId;
            _HWtestDefinition.Description = _testDefinition.Description;
            _HWtestDefinition.Title = _testDefinition.Title;
            _HWtestDefinition.Author = _testDefinition.Author;
            _HWtestDefinition.ShuffleQuestions = _testDefinition.ShuffleQuestions;
            _HWtestDefinition.Time = _testDefinition.Time;

            List<FlowQuestionDefinition> lstQ = _testDefinition.QuestionDefinitions;
            _fileItems = new List<WebFileItem>();
            foreach (FlowQuestionDefinition q in lstQ)
            {
                FlowQuestionDefinition destQ = new FlowQuestionDefinition();
                q.Copy(q, ref destQ);
                // An image question's local file is queued for upload, and the question is
                // switched to ImageURL. For example, with server address S, homework id H7 and
                // InternalId 3, the file is named img_3 and posted as H7_img_3. The question then
                // points to S +
                // GetImagesServlet?action=getImage&homeworkId=H7&externalId=H7_img_3.
                if (destQ.QuestionExtContentType == FlowContentType.Image)
                {
                    WebFileItem item = new WebFileItem();
                    String id = "img_"+destQ.InternalId;
                    item.fileContentType = "image/png";
                    item.fileName = id;
                    item.fileParamName = _homework.HomeWorkId+"_"+id;
                    // At this point the question's external content holds the local file path;
                    // below, it is replaced by the server address.
                    item.filePath = destQ.QuestionExtContent;
                    _fileItems.Add(item);

                    destQ.questionEmbedded = null;
                    destQ.QuestionExtContent = GetHomeworkServerUrl() + RequestGetImagesPath_part1 + _homework.HomeWorkId + RequestGetImagesPath_part2
                        + item.fileParamName;
                    destQ.QuestionExtContentType = FlowContentType.ImageURL;
                }

                // This encoding applies to every question, image or not, after any content
                // rewrite.
                destQ.QuestionContent = URLUtils.EncodeForVpad(destQ.QuestionContent);
                destQ.Stem = URLUtils.EncodeForVpad(destQ.Stem);
                _HWtestDefinition.addQuestion(destQ);
            }
        }
        #endregion

    /// <summary>
    /// Uses the address from the start message when one was given; otherwise it uses the #pub entry
    /// of URLUtils.UrlHomeworkConnetions.
    /// </summary>
    private static string GetHomeworkServerUrl()
        {
            return String.IsNullOrEmpty(HomeworkController._urlToConnect) ? URLUtils.UrlHomeworkConnetions["#pub"] : HomeworkController._urlToConnect;
        }

        /// <summary>
        /// Adds the locale and the time zone offset: with culture es-ES and offset +01:00, the URL
        /// ends in &amp;locale=es-ES&amp;tzoffset=+0100.
        /// </summary>
        public static string GetRequestPostHomeworkURL()
        {
            String tzOffset = getTimeZoneOffset();
            return GetHomeworkServerUrl() + RequestPostHomeworkPath
                 + "&locale=" + Thread.CurrentThread.CurrentCulture
                 + "&tzoffset=" + tzOffset;
        }

        /// <summary>
        /// Sends the locale but no time zone offset.
        /// </summary>
        public static string GetRequestPostLDURL()
        {
            return GetHomeworkServerUrl() + RequestPostLDPath +
                    "&locale=" + Thread.CurrentThread.CurrentCulture ;
        }

        public static string GetRequestUploadFilesURL()
        {
            return GetHomeworkServerUrl() + RequestUploadFilesPath;
        }

        public static string GetRequestPostConfirmationURL()
        {
            return GetHomeworkServerUrl() + RequestUploadCompleted;
        }

        /// <summary>
        /// Reads the offset from the zzz part of the formatted local time. It takes the text from
        /// the first plus sign, or else from the first minus sign, and drops the colon, so +01:00
        /// gives +0100 and -05:00 gives -0500. Any exception is logged, and the default 0000 is
        /// returned.
        /// </summary>
        private static String getTimeZoneOffset()
        {
            String tzOffset = "0000";
            try
            {
                DateTime now = DateTime.Now;
                String dateText = now.ToString("yyyy/MM/dd HH:mm:ss zzz");
                int pos = dateText.IndexOf("+");
                pos = (pos > 1) ? pos : dateText.IndexOf("-");
                tzOffset = dateText.Substring(pos);
                tzOffset = tzOffset.Replace(":", String.Empty);
            }
            catch (Exception ex)
            {
                ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(HomeworkController)).Error("getTimeZoneOffset Exception" + ex.ToString());
            }

            return tzOffset;
        }

        


    }
    
}
