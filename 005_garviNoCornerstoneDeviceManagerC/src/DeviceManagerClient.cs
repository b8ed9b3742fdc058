/*
 * Talks to a device service on the local machine through a TCP client, sending XML request strings
 * and turning the XML replies into application messages. Connect probes the service with a
 * service-list request and then subscribes to read the receiver capabilities. It then starts a
 * background thread that polls for joins and votes every two seconds, and registers router
 * handlers that turn session, test and question events into class, test and voting requests. Every
 * request goes through SendDmMessage, which holds one lock around a single lazily created client,
 * so no two exchanges overlap. The isConnected flag is shared with the polling thread and is the
 * thread's only stop signal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop.SRS;
using Srs.Core;
using SteamPunkMessaging;

namespace garviNo.Cornerstone.DeviceManagerClient
{
    public class DeviceManagerClient
    {
        /// <summary>
        /// Resolved once, when the class is first used, so the container must already have a log
        /// manager registered by then.
        /// </summary>
        private static readonly ILog log = Configuration.ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof (DeviceManagerClient));

        private const string LoopbackIP = "127.0.0.1";
        /// <summary>
        /// Fixed port used for every connection; nothing in this class changes the port or the
        /// host.
        /// </summary>
        private const int DESIREDPORT = 64211;

        /// <summary>
        /// Off unless a caller sets it; when on, the full request and reply text of every exchange
        /// is written at debug level.
        /// </summary>
        public bool LogDmTraffic { get; set; }

        public DeviceManagerClient()
        {
            LogDmTraffic = false;
        }

        /// <summary>
        /// Sends one request and returns the parsed reply. A failed upload is logged and the
        /// request abandoned, so a service that is down does not block the caller. Returns null
        /// when the upload fails or the reply cannot be parsed, which the callers
        /// then meet as a null reference inside their own try blocks.
        /// </summary>
        public virtual XmlDocument SendDmMessage(string payload)
        {
            XmlDocument doc = null;
            string response = null;

            try
            {
                // The lock makes the poller thread and handler-driven sends take turns on the one
                // shared client, so a request and its reply are never interleaved with another
                // exchange.
                lock (webClientLock)
                {
                    // The client is created on first use inside the lock and then kept for every
                    // later call, including calls after Disconnect.
                    if (webClient == null)
                    {
                        webClient = new TcpWebClient(LoopbackIP, DESIREDPORT);
                    }
                    if (LogDmTraffic)
                    {
                        log.Debug("Sending DM request [" + payload + "]");
                    }

                    // Stop trying if call throws
                    while (response == null)
                    {
                        try
                        {
                            // The loop repeats only while the upload returns null; any exception
                            // logs a warning and returns null at once without parsing.
                            response = webClient.UploadString("xmlmsg=" + payload);
                        }
                        catch (Exception ex)
                        {
                            log.Warn("Web error while communicating with DeviceManager - request abandoned", ex);
                            return null;
                        }
                    }

                    if (LogDmTraffic)
                    {
                        log.Debug("Got DM response [" + response + "]");
                    }

                    // doc is assigned before Load, so if Load throws, the method returns this
                    // empty document rather than null; callers then find no /srs or /ERROR root.
                    doc = new XmlDocument();
                    // With no resolver, parsing the reply does not fetch any external resource,
                    // such as a referenced DTD.
                    doc.XmlResolver = null;
                    doc.Load(new StringReader(response));
                }
            }
            catch(Exception ex)
            {
                // The raw reply is logged as well when it was received but could not be parsed,
                // which shows the text that failed.
                log.Error("Error sending message to DM", ex);
                if (response != null)
                {
                    log.Error("From response:" + response);
                }
            }

            return doc;
        }

        private Thread dmInputThread;
        private bool isConnected = false;
        private TcpWebClient webClient;
        private readonly object webClientLock = new object();

        /// <summary>
        /// Clearing isConnected lets the poller loop exit after its current sleep and poll. The
        /// end-class request is sent before waiting, while the client is still usable.
        /// </summary>
        public void Disconnect()
        {
            log.Debug("Disconnecting from DeviceManager...");
            
            // Ask input thread to stop
            isConnected = false;

            SendEndClassToDm();

            // Wait for it
            if (dmInputThread != null)
            {
                // Join returns after at most two seconds whether or not the thread has finished;
                // the reference is dropped either way, and the thread is a background thread.
                dmInputThread.Join(2 * 1000);
                dmInputThread = null;
            }

            log.Debug("Disconnected");
        }

        public bool Connect()
        {
            // Reset first, so any path that does not reach a recognised reply returns false.
            isConnected = false;

            log.Debug("Connecting to DM...");

            // First, contact the port to see if it is alive
            const string payload = "<request-servicelist class=\"garvino.dm.deviceapi.xml.messages.RequestServiceListMessage\" serviceid=\"0\"/>";
            try
            {
                // A null reply makes SelectSingleNode throw here, and the catch below turns that
                // into a failed connect instead of an exception for the caller.
                XmlDocument doc = SendDmMessage(payload);
                
                // The root element decides the outcome: /ERROR is a refusal, /srs is success, and
                // anything else, including the empty document from a parse failure, counts as
                // unrecognised.
                if (doc.SelectSingleNode("/ERROR") != null)
                {
                    log.Warn("Received error response from DM");
                }
                else if (doc.SelectSingleNode("/srs") != null)
                {
                    log.Debug("Connected to DM");
                    isConnected = true;
                }
                else
                {
                    log.Warn("Unrecognized response from DM [" + doc + "]");
                }
            }
            catch (Exception ex)
            {
                log.Warn("Failed to connect to DM: " + ex.Message);
            }

            if(isConnected)
            {
                const string subscribePayload = "<subscribe class=\"garvino.dm.deviceapi.xml.messages.SubscribeMessage\" serviceid=\"0\"/>";
                // Sent outside the try, but a null reply only fails on the first SelectSingleNode
                // inside it, so it still lands in the catch that returns false.
                XmlDocument doc = SendDmMessage(subscribePayload);
                try
                {
                    // Each flag is true only for the exact text "true"; "True" or "1" read as
                    // false, and a missing node throws and aborts the connect.
                    bool isSupported = doc.SelectSingleNode("/srs/SrsCapabilities/receiverCaps/isNumericSupported").InnerText == "true";
                    bool isSmaSupported = doc.SelectSingleNode("/srs/SrsCapabilities/receiverCaps/isSmaSupported").InnerText == "true";
                    bool isShortAnswerSupported = doc.SelectSingleNode("/srs/SrsCapabilities/receiverCaps/isShortAnswerSupported").InnerText == "true";

                    // Notify app of the receiver capabilities
                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new SrsCapabilitiesChangedMessage
                    {
                        Capabilities = new SrsCapabilities
                        {
                            SupportsMultiSelect = true,
                            SupportsNumeric = isSupported,
                            SupportsShortAnswer = isShortAnswerSupported,
                            SupportsSma = isSmaSupported
                        }
                    });

                    // Make sure the input thread isn't running
                    if (dmInputThread != null)
                    {
                        // Clearing the flag briefly lets an earlier poller end before a new one
                        // starts; Join waits at most two seconds, and the flag is set again
                        // whether or not it has ended.
                        isConnected = false;
                        dmInputThread.Join(2 * 1000);
                        isConnected = true;
                    }

                    // The loop reads isConnected once per pass, so it stops within roughly one
                    // sleep and one poll of the flag being cleared.
                    dmInputThread = new Thread(() =>
                        {
                            while (isConnected)
                            {
                                // The sleep comes before the first poll, so the first joins and
                                // votes are requested about two seconds after connecting.
                                Thread.Sleep(2000);

                                try
                                {
                                    // Joins are polled before votes on each pass; a failure in
                                    // either is logged and the loop keeps going.
                                    RequestJoinsFromDm();
                                    RequestVotesFromDm();
                                }
                                catch (Exception ex)
                                {
                                    log.Error("Error handling DeviceManager input", ex);
                                }
                            }
                        })
                        {
                            IsBackground = true,
                            Name = "DeviceManager Input",
                        };
                    dmInputThread.Start();
                }
                catch (Exception ex)
                {
                    log.Warn("Unrecognized response from DM [" + doc + "]", ex);
                    isConnected = false;
                    return isConnected;
                }
            }

            // Handlers are added only after the poller has started, so a failed subscribe leaves
            // the router untouched.
            if (isConnected)
            {
                // Register for messages
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<ShuttingdownMessage>(HandleShuttingDown);
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<SelfPacedTestStateChangeMessage>(HandleSelfPacedTestStateChangeMessage);
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<TeachingSessionMessage>(HandleTeachingSessionMessage);
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<PowerDownMessage>(HandlePowerDownDevices);

                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<StartVerbalQuestionMessage>(HandleStartVerbalQuestionMessage);
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<EndVerbalQuestionMessage>(HandleEndVerbalQuestionMessage);
            }

            return isConnected;
        }

        private void HandleStartVerbalQuestionMessage(StartVerbalQuestionMessage msg)
        {
            log.Debug("Starting DM question");
            StartQuestion(msg.CurrentVerbalQuestion);
        }

        private void HandleEndVerbalQuestionMessage(EndVerbalQuestionMessage msg)
        {
            log.Debug("Ending DM question");
            EndQuestion();
        }

        private void HandleShuttingDown(ShuttingdownMessage msg)
        {
            Disconnect();
        }

        private void HandleTeachingSessionMessage(TeachingSessionMessage msg)
        {
            // Only a start event acts; a message with IsStarted false sends nothing.
            if (msg.IsStarted)
            {
                // end class first if one is already started
                SendEndClassToDm();

                SendStartClassToDm();
            }
        }

        private void HandlePowerDownDevices(PowerDownMessage msg)
        {
        }

        private void HandleSelfPacedTestStateChangeMessage(SelfPacedTestStateChangeMessage msg)
        {
            // Any state other than Start, Resume or Pause, including values added later, falls
            // through to EndTest.
            if (msg.State == SelfPacedTestStateChangeMessage.SessionState.Start)
            {
                var dm = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
                StartTest(dm.TeachingSessionQuestions);
            }
            else if (msg.State == SelfPacedTestStateChangeMessage.SessionState.Resume)
            {
                ResumeTest();
            }
            else if (msg.State == SelfPacedTestStateChangeMessage.SessionState.Pause)
            {
                PauseTest();
            }
            else
            {
                EndTest();
            }
        }

        /// <summary>
        /// Builds one element with a class attribute plus name=value attributes, and attaches it
        /// under parent, or as the document root when parent is null.
        /// </summary>
        private XmlElement AddDmElement(XmlDocument doc, XmlNode parent, string name, string clazz, params string[] attributes)
        {
            XmlElement child = doc.CreateElement(name);

            XmlAttribute attClass = doc.CreateAttribute("class");
            attClass.Value = clazz;
            child.Attributes.Append(attClass);

            if (attributes != null)
            {
                for (int i = 0; i < attributes.Length; i++)
                {
                    // The split is at the first '=', so "qstem=" gives an empty value and
                    // "ans=a=b" gives name "ans" with value "a=b".
                    int idx = attributes[i].IndexOf("=", StringComparison.Ordinal);
                    if (idx < 0)
                    {
                        // Thrown before the element is attached, so the partly built element never
                        // joins the document.
                        throw new ArgumentException("Attributes must be name-value pairs with the format name=value");
                    }
                    string attName = attributes[i].Substring(0, idx);
                    string attVal = attributes[i].Substring(idx+1);
                    XmlAttribute att = doc.CreateAttribute(attName);
                    att.Value = attVal;
                    child.Attributes.Append(att);
                }
            }

            if (parent == null)
            {
                // An XmlDocument holds only one root element, so each request document must pass
                // null as the parent exactly once.
                doc.AppendChild(child);
            }
            else
            {
                parent.AppendChild(child);
            }

            return child;
        }

        /// <summary>
        /// Builds a single-question start-voting request with an empty tests list and one choice
        /// element per response choice, then sends it without using the reply.
        /// </summary>
        public void StartQuestion(ITeachingSessionQuestion question)
        {
            var doc = new XmlDocument();
            XmlElement startVoting = AddDmElement(doc, null, "start-voting", "garvino.dm.deviceapi.xml.messages.StartVotingMessage", "serviceid=0", "cache=false");

            AddDmElement(doc, startVoting, "tests", "java.util.ArrayList");

            // Other question types throw before anything is sent, so the service sees no partial
            // request.
            if (question.Question.QuestionType == QuestionType.MultipleChoice || question.Question.QuestionType == QuestionType.YesNo)
            {
                // The choice count comes from ResponseChoices.Count; four choices give
                // choices="4".
                XmlElement choices = AddDmElement(doc, startVoting, "question", "Question",
                    "choices=" + question.Question.ResponseChoices.Count,
                    "fmt=ALPHA",
                    "type=MULTIPLE_CHOICE",
                    "ans=" + question.Question.AnswerString,
                    "qstem=",
                    "id=" + question.Question.Order,
                    "timeAllowed=999",
                    "timeRemaining=999",
                    "allRequiredForCorrect=true",
                    "isTemporary=true");
                var qchoices = AddDmElement(doc, choices, "qchoices", "java.util.ArrayList");
                foreach(var choiceBase in question.Question.ResponseChoices)
                {
                    // Each choice is cast to ResponseChoice, so any other IResponseChoice-style
                    // implementation would throw an InvalidCastException here.
                    var choice = (ResponseChoice) choiceBase;
                    AddDmElement(doc, qchoices, "IQuestionChoice", "Choice",
                        "credit=0.0",
                        "stem=",
                        "order=" + choice.Order,
                        "sequenceOrder=" + choice.Order);
                }
            }
            else
            {
                // This exception reaches the caller, which is the router handler for
                // StartVerbalQuestionMessage.
                throw new NotImplementedException("Other question types not yet implemented in DmClient - add them now if you need them");
            }

            SendDmMessage(doc);
        }

        public void EndQuestion()
        {
            var doc = new XmlDocument();
            AddDmElement(doc, null, "end-voting", "garvino.dm.deviceapi.xml.messages.EndVotingMessage", "serviceid=0");

            SendDmMessage(doc);
        }

        /// <summary>
        /// Unlike StartQuestion, questions of other types are skipped silently rather than failing
        /// the whole request.
        /// </summary>
        private void StartTest(ICollection<ITeachingSessionQuestion> questions)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement tests = AddDmElement(doc, null, "buildTestsMessage", "garvino.dm.deviceapi.xml.messages.BuildTestsMessage", "serviceid=0", "index=0", "newTest=true");

            foreach (var tsq in questions)
            {
                if (tsq.Question.QuestionType == QuestionType.MultipleChoice || tsq.Question.QuestionType == QuestionType.YesNo)
                {
                    int choices = tsq.Question.ResponseChoices.Count;
                    string fmt;
                    if (tsq.Question.AnswerFormat == Cornerstone.Domain.Entities.AnswerFormat.NUMERIC)
                    {
                        fmt = "NUMERIC";
                    }
                    else
                    {
                        fmt = "ALPHA";
                    }
                    // Questions without a correct answer are sent with an empty ans attribute
                    // rather than leaving the attribute out.
                    var ans = "";
                    if (tsq.Question.HasCorrectAnswer)
                    {
                        ans = tsq.Question.AnswerString;
                    }
                    AddDmElement(doc, tests, "IQuestion", "Question",
                        "choices=" + choices,
                        "fmt=" + fmt,
                        "ans=" + ans,
                        "qstem=Q",
                        "id=" + tsq.Question.Order,
                        "timeAllowed=-1.0",
                        "timeRemaining=-1.0",
                        "allRequiredForCorrect=true",
                        "isTemporary=false");
                }
            }
            // Sent even when no question qualified, in which case the buildTestsMessage element
            // has no children.
            SendDmMessage(doc);
        }

        private void ResumeTest()
        {
        }

        private void PauseTest()
        {
        }

        private void EndTest()
        {
        }

        /// <summary>
        /// The reply to this overload is the same document, empty document or null that the string
        /// overload returns.
        /// </summary>
        public XmlDocument SendDmMessage(XmlDocument doc)
        {
            XmlDocument response = null;
            var stringBuilder = new StringBuilder();
            // StringWriter reports UTF-16 by default; this writer reports UTF-8, so any encoding
            // declared while saving reads UTF-8 even though the text stays in the StringBuilder.
            using (var stringWriter = new ExtendedStringWriter(stringBuilder, Encoding.UTF8))
            {
                doc.Save(stringWriter);
                var payload = stringBuilder.ToString();
                response = SendDmMessage(payload);
            }
            return response;
        }

        private void SendRosterToDm()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement roster = AddDmElement(doc, null, "buildRosterMessage", "garvino.dm.deviceapi.xml.messages.BuildRosterMessage", "serviceid=0", "type=K12", "newRoster=true");
            foreach (var student in ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().TeachingSessionStudents)
            {
                AddDmElement(doc, roster, "IResponder", "Responder", 
                    "id=" + student.PadId, 
                    "remote=" + Guid.NewGuid().ToString("N"));

            }
            SendDmMessage(doc);
        }

        private void SendEndClassToDm()
        {
            var doc = new XmlDocument();
            AddDmElement(doc, null, "end-class", "garvino.dm.deviceapi.xml.messages.EndClassMessage", "serviceid=0");
            SendDmMessage(doc);
        }

        /// <summary>
        /// Builds a start-class request holding a one-entry roster with fixed values and a session
        /// configuration, and sends it without reading the reply.
        /// </summary>
        private void SendStartClassToDm()
        {
            // A missing current session makes session null, and the selfPaced attribute below then
            // throws before anything is sent.
            ITeachingSession session = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().CurrentTeachingSession;
            var doc = new XmlDocument();
            XmlElement startClassElement = AddDmElement(doc, null, "start-class", "garvino.dm.deviceapi.xml.messages.StartClassWithSessionConfigMessage", "serviceid=0");
            XmlElement roster = AddDmElement(doc, startClassElement, "roster", "garvino.dm.deviceapi.xml.Roster", "type=K12");
            AddDmElement(doc, roster, "IResponder", "Responder", "fname=1", "lname=1", "clickerid=", "cornerstoneId=","id=500");
            // bool.ToString gives "True" or "False", so ToLower is what turns it into "true" or
            // "false".
            AddDmElement(doc, startClassElement, "config", "garvino.dm.deviceapi.xml.SessionConfiguration", "closedSession=false", 
                                                           "selfPaced=" + session.IsSelfPaced.ToString().ToLower(),
                                                           "broadcast=Flow",
                                                           "classId=Flow",
                                                           "ping=true");

            SendDmMessage(doc);
        }

        /// <summary>
        /// Drops the first two characters only when the string is longer than two: "AB1234" becomes
        /// "1234", while "AB", "" and null come back unchanged.
        /// </summary>
        private string MungeSerial(string serial)
        {
            if (serial != null && serial.Length > 2)
            {
                serial = serial.Substring(2);
            }
            return serial;
        }

        /// <summary>
        /// Called from the poller thread every pass; the votes from one reply are gathered into a
        /// single ValidVotesMessage.
        /// </summary>
        virtual public void RequestVotesFromDm()
        {
            XmlDocument doc = new XmlDocument();

            AddDmElement(doc, null, "request-responses", "garvino.dm.deviceapi.xml.messages.RequestResponsesMessage", "serviceid=0");

            XmlDocument response = SendDmMessage(doc);
            try
            {
                XmlNode root = response.SelectSingleNode("/srs");
                // The empty document returned after a parse failure has no /srs root, so it is
                // rejected here; a null reply throws on the line above instead.
                if (root == null)
                {
                    throw new InvalidDataException();
                }

                ValidVotesMessage msg = new ValidVotesMessage();
                msg.ValidVotes = new List<IVote>();
                foreach (XmlNode respNode in response.SelectNodes("/srs/Response"))
                {
                    // A Response element without any one of these four attributes throws, and the
                    // whole batch is dropped because the message is only sent after the loop.
                    string serial = MungeSerial(respNode.Attributes["serial"].Value);
                    string padId = respNode.Attributes["padID"].Value;
                    string qNum = respNode.Attributes["qNum"].Value;
                    string vote = respNode.Attributes["vote"].Value;
               

                    int padIdInt;
                    // The TryParse results are ignored, so a pad ID or question number that does
                    // not parse becomes 0 instead of skipping the vote.
                    int.TryParse(padId, out padIdInt);
                    int qNumInt;
                    int.TryParse(qNum, out qNumInt);

                    msg.ValidVotes.Add(new Vote
                    {
                        PadId = padIdInt, 
                        QuestionNumber = qNumInt, 
                        Answer = vote, 
                        DeviceId = serial
                    });
                }

                // Also sent when the reply holds no Response elements, so handlers can receive an
                // empty vote list.
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(msg);
            }
            catch (Exception ex)
            {
                log.Warn("Unexpected response from DeviceManager", ex);
            }
        }

        /// <summary>
        /// Called from the poller thread before RequestVotesFromDm on each pass; each join is
        /// passed to the session controller as soon as it is read.
        /// </summary>
        virtual public void RequestJoinsFromDm()
        {
            XmlDocument doc = new XmlDocument();

            AddDmElement(doc, null, "request-joins", "garvino.dm.deviceapi.xml.messages.RequestJoinsMessage", "serviceid=0");

            XmlDocument response = SendDmMessage(doc);
            try
            {
                XmlNode root = response.SelectSingleNode("/srs");
                if (root == null)
                {
                    throw new InvalidDataException();
                }

                // Joins are delivered one at a time, so if a later Join element fails, the earlier
                // ones in the same reply have already been passed on.
                foreach (XmlNode joinNode in response.SelectNodes("/srs/Join"))
                {
                    string serial = MungeSerial(joinNode.Attributes["serial"].Value);
                    if (serial != null)
                    {
                        // Tell the app...
                        ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().JoinSession(new DeviceManagerJoin
                        {
                            JoinId = serial
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Unexpected response from DeviceManager", ex);
            }
        }
    }

    /// <summary>
    /// RequestJoinsFromDm fills only JoinId, from the shortened serial, and leaves Name null.
    /// </summary>
    public class DeviceManagerJoin : IJoin
    {
        public string JoinId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Reports a caller-chosen encoding; the written text itself still goes into the StringBuilder
    /// as a .NET string.
    /// </summary>
    public class ExtendedStringWriter : StringWriter
    {
        private readonly Encoding stringWriterEncoding;

        public ExtendedStringWriter(StringBuilder builder, Encoding desiredEncoding) : base(builder)
        {
            stringWriterEncoding = desiredEncoding;
        }

        public override Encoding Encoding
        {
            get { return stringWriterEncoding; }
        }
    }
}
