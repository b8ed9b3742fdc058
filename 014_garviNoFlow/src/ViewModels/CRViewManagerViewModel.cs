/*
 * Drives a script-hosted panel of per-device viewers by turning each public call into a named
 * script function call through ExecuteScriptFunction, with the device id usually first. Shape data
 * arrives as XML text and is converted to JSON before it is passed on. Session state comes from
 * the SessionController in ApplicationContainer. RefreshControlBox fills CurrentQuestion on first
 * use, and AddTeacherComment reads it, so CurrentQuestion must be set before AddTeacherComment
 * runs.
 */
using System;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using Newtonsoft.Json;
using Spinnaker.Core;
using System.Xml;

namespace garviNo.Flow.ViewModels
{
    public class CRViewManagerViewModel : ViewModel
    {
        /// <summary>
        /// Static, so every instance shares one router, resolved when the type is first used; the
        /// container must already be set up by then.
        /// </summary>
        public static IMessageRouter MessageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        private string _backgroundImage;
        private bool _monitorMode = true;
        public FlowDomain.FlowQuestion CurrentQuestion;

        public CRViewManagerViewModel()
        {
            // Each new instance adds its own handler registration to the shared router.
            MessageRouter.AddHandler<QuestionUpdateTeacherCorrectAndStudentCommentMessage>(HandleQuestionUpdateTeacherCorrectAndStudentCommentMessage);
            this.TeacherCommentViewModel = new TeacherCommentViewModel() {Constructed = true}; 
        }

        public String BackgroundImage
        {
            get { return _backgroundImage; }
            set
            {
                _backgroundImage = value;
                RaisePropertyChanged(nameof(BackgroundImage));
            }
        }

        public TeacherCommentViewModel TeacherCommentViewModel { get; set; }

        public void HandleQuestionUpdateTeacherCorrectAndStudentCommentMessage(QuestionUpdateTeacherCorrectAndStudentCommentMessage msg)
        {
            if (string.IsNullOrEmpty(msg.DeviceId)==false)
            {
                
            }            
        }
         
        public void AddShape(string deviceId, string shape)
        {

            // Removes each non-overlapping pair of spaces, so four spaces become none and three
            // become one; spaces inside attribute values and text are affected too.
            shape = shape.Replace("  ", string.Empty); //remove double spaces from the XML.
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(shape);
            // Json.NET keeps the root element as a property and prefixes attributes with @, so <s
            // a="1"/> becomes {"s":{"@a":"1"}}.
            var strJson = JsonConvert.SerializeXmlNode(xmlDoc);

            this.ExecuteScriptFunction("crvm_addShape",deviceId, strJson);
        }

        public void AddShapes(string deviceId, string shapes)
        {
            // Same conversion as AddShape, but the XML holds several shapes and goes to
            // crvm_addShapes.
            shapes = shapes.Replace("  ", string.Empty); //remove double spaces from the XML.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(shapes);
            var strJson = JsonConvert.SerializeXmlNode(xmlDoc);

            this.ExecuteScriptFunction("crvm_addShapes", deviceId, strJson);
        }

        public void ShowLoading(string deviceId)
        {           
            this.ExecuteScriptFunction("crvm_showLoading", deviceId);
        }

        public void HideLoading(string deviceId)
        {
            this.ExecuteScriptFunction("crvm_hideLoading", deviceId);
        }

        public bool MonitorMode
        {
            get
            {
                return _monitorMode;
            }
            set 
            {
                _monitorMode = value;
                RaisePropertyChanged(nameof(MonitorMode));
            }
        }

        public void RemoveAllViewers()
        {
            // Commands that act on the whole panel take an empty string in place of a device id.
            this.ExecuteScriptFunction("crvm_removeAllViewers", string.Empty);
        }

        public Action<string> RequestRemoveViewerCallback { get; set; }

        /// <summary>
        /// Hands the request to whoever set the callback; does nothing when none is set.
        /// </summary>
        public void RequestRemoveViewer(string deviceId)
        {
            if (RequestRemoveViewerCallback != null)
            {
                RequestRemoveViewerCallback(deviceId);
            }
        }

        public void ResetViewer(string deviceId)
        {
            this.ExecuteScriptFunction("crvm_resetViewer", deviceId);
        }

        public void DoLayout()
        {
            this.ExecuteScriptFunction("crvm_doLayout", string.Empty);
        }

        public void SuspendLayout(bool suspend)
        {
            // The flag is passed to the script as a boolean, not as text.
            this.ExecuteScriptFunction("crvm_suspendLayout", suspend);
        }

        public void UndoShape(string deviceId)
        {
            this.ExecuteScriptFunction("crvm_undoShape",deviceId);
        }

        public void RemoveViewer(string deviceId)
        {
            this.ExecuteScriptFunction("crvm_removeViewer", deviceId);
        }

        public void AddViewer(string deviceId, string title, string errorMessage)
        {
            // True when the current session status is End or Locked, and false for any other
            // status.
            var isLastQuestion = (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status==FlowDomain.FlowSessionStatus.End||
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status == FlowDomain.FlowSessionStatus.End ||
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status == FlowDomain.FlowSessionStatus.Locked) ? true : false;

            this.ExecuteScriptFunction("crvm_addViewer", deviceId, title,
                isLastQuestion, errorMessage);
            // Runs after every added viewer, with no arguments.
            this.ExecuteScriptFunction("crvm_titleSize");
        }

        public void SetStudentAnswer(string deviceId, string studentComment, string score)
        {
            this.ExecuteScriptFunction("crvm_setStudentAnswer", deviceId, studentComment, score);
        }

        public void RefreshControlBox(string deviceId, string studentId)
        {
            // The array is passed as the whole argument list: device id, then the answer value.
            object[] param = new object[2];
            param[0] = deviceId;


            // Loads the session's last question only when none is cached; a cached question stays
            // until something reassigns it.
            if(CurrentQuestion == null)
            {
                CurrentQuestion = (FlowDomain.FlowQuestion)ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetLastQuestion();
            }

            var response = CurrentQuestion.GetResponseByDeviceId(deviceId);
            // A teacher-corrected response shows the teacher's value instead of the student's.
            if(response.CorrectResponseByTeacher)
            {
                param[1] = response.TeacherValue;
            }
            else
            {
                param[1] = response.Value;
            }            

            this.ExecuteScriptFunction("crvm_refrehControlBox", param);
        }

        public void AddTeacherComment(string deviceId, string studentId)
        {
            // Expects CurrentQuestion to be set already, either assigned from outside or loaded by
            // RefreshControlBox.
            this.ExecuteScriptFunction("crvm_addComment", deviceId, CurrentQuestion.GetResponseByDeviceId(deviceId).TeacherComment);
        }

        public void HandleChangeLanguageMessage(garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {
            // A language change always asks for a non-silent update.
            ChangeStringsLocalization(false);
        }

        public void ChangeStringsLocalization(bool silentChange = false)
        {
        }
    }
}
