/*
 * Runs a small HTTP server on port 65010 that gives students a generated class page, ExamView test
 * pages, static files, and a polling message channel. Start subscribes to test messages once and
 * builds the class page from an embedded template once. It then replaces any running listener with
 * a background thread that answers requests by path. A student asks /Guid for an id, which is
 * registered in connectedStudents, then polls /GetMessages with that id and posts to /PutMessage,
 * which hands messages to the web clicker manager. Outbound messages are queued per student
 * through SendMessageToStudent and SendMessageToAllStudents. While an ExamView test runs, its
 * generated files are served ahead of the embedded resources.
 */
using System;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using ServiceStack.Text;
using garviNo.ExamViewContent;
using garviNo.Cornerstone.Messaging;
using SteamPunkMessaging;
using garviNo.Cornerstone.Configuration;
using garviNo.Desktop.WebClicker;
using System.Text;
using System.Text.RegularExpressions;
using garviNo.Desktop.WebClicker.SelfHostWeb;
using System.Reflection;
using System.Globalization;
using garviNo.Cornerstone.Utility;

namespace garviNo.Desktop
{
    /// <summary>
    /// Requests are handled one at a time on a single server thread. Message sends and test
    /// handlers run on other threads and share connectedStudents and the ExamView path fields with
    /// it.
    /// </summary>
    public class WebSelfHost : IWebSelfHost
    {
        private HttpListener httpListener;
        private Thread serverThread;
        /// <summary>
        /// Cleared by Stop before the listener is stopped, so the server thread treats the
        /// resulting GetContext exception as shutdown rather than a failure.
        /// </summary>
        private bool continueRunning;

        /// <summary>
        /// Path of the Class.html that BuildContent writes into the default data folder.
        /// </summary>
        private string contentFilename;
        /// <summary>
        /// UTF-8 bytes of the generated page served at /Class. It is null until the first Start
        /// builds it, and later restarts reuse it.
        /// </summary>
        private byte[] content;
        private IWebClickerManager webClickerManager;
        /// <summary>
        /// JSON for an empty message list, serialized once. It is returned to polls that have
        /// nothing queued or carry an unknown id.
        /// </summary>
        private string emptyMessagesPayload;

        /// <summary>
        /// Keyed by the ids handed out at /Guid. Every access locks the dictionary itself because
        /// the server thread and message senders use it concurrently.
        /// </summary>
        private Dictionary<string, SelfHostStudent> connectedStudents = new Dictionary<string, SelfHostStudent>();
        
        /// <summary>
        /// Non-null only while an ExamView test is active; /ExamView answers with this file's text.
        /// </summary>
        private string examViewContentRootFilename;
        /// <summary>
        /// Directory of the generated ExamView files. When it is non-null, resource requests look
        /// here before the embedded resources.
        /// </summary>
        private string examViewContentPath;
        /// <summary>
        /// Separator as a string, used to turn URL slashes into file path separators.
        /// </summary>
        private string directorySeparatorString;

        /// <summary>
        /// Keeps repeated Start calls from adding the message router handlers twice.
        /// </summary>
        private bool isSubscribed;

        public WebSelfHost()
        {
            // Hands the manager a reference to this host so it can reach the student send methods.
            webClickerManager = ApplicationContainer.Instance.ResolveConcrete<IWebClickerManager>();
            webClickerManager.WebSelfHost = this;

            emptyMessagesPayload = JsonSerializer.SerializeToString(new List<WebMessage>());
            directorySeparatorString = "" + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Created once when the type is first used, so the container must already be set up at
        /// that point.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(WebSelfHost));

        /// <summary>
        /// The string overloads encode as UTF-8. The overloads without a mime type send
        /// application/octet-stream.
        /// </summary>
        private void Respond(HttpListenerContext context, string r, HttpStatusCode statusCode, string mimeType)
        {
            Respond(context, Encoding.UTF8.GetBytes(r), statusCode, mimeType);
        }

        private void Respond(HttpListenerContext context, string r, HttpStatusCode statusCode)
        {
            Respond(context, Encoding.UTF8.GetBytes(r), statusCode);
        }

        private void Respond(HttpListenerContext context, byte[] buffer, HttpStatusCode statusCode)
        {
            Respond(context, buffer, statusCode, "application/octet-stream");
        }

        /// <summary>
        /// Content-Length is set before writing, and closing the output stream completes the
        /// response. Each request branch in the server loop calls Respond once.
        /// </summary>
        private void Respond(HttpListenerContext context, byte[] buffer, HttpStatusCode statusCode, string mimeType)
        {
            HttpListenerResponse response = context.Response;
            response.ContentType = mimeType;
            response.StatusCode = (int)statusCode;
            response.ContentLength64 = buffer.Length;
            Stream stream = response.OutputStream;
            stream.Write(buffer, 0, buffer.Length);
            stream.Close();
        }

        /// <summary>
        /// Matches the extension anywhere in the path, not only at the end. For example,
        /// "/img/logo.png" and "/a.pngx" both count as binary. Binary paths are read as bytes and
        /// all others as text.
        /// </summary>
        private bool IsBinaryResponse(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath;

            return path.Contains(".png") ||
                path.Contains(".gif") ||
                path.Contains(".ico") ||
                path.Contains(".woff") ||
                path.Contains(".ttf");
        }

        /// <summary>
        /// The lookup runs under the lock, but the send runs outside it, so a slow send does not
        /// block the server thread. An unknown id is silently ignored.
        /// </summary>
        public void SendMessageToStudent(string connectionId, WebMessage msg)
        {
            SelfHostStudent student = null;
            lock (connectedStudents)
            {
                connectedStudents.TryGetValue(connectionId, out student);
            }

            if (student != null)
            {
                student.SendMessage(msg);
            }
        }

        /// <summary>
        /// The lock is held for the whole loop so that /Guid or /Detach cannot change the
        /// dictionary during enumeration.
        /// </summary>
        public void SendMessageToAllStudents(WebMessage msg)
        {
            lock (connectedStudents)
            {
                foreach (SelfHostStudent student in connectedStudents.Values)
                {
                    student.SendMessage(msg);
                }
            }
        }

        /// <summary>
        /// Only ExamView tests are handled. The temp paths are set, old files in the content folder
        /// are deleted, and the exam file is converted into HTML at the root filename using the web
        /// template. Every student is then told to load /ExamView.
        /// </summary>
        private void HandleSelfPacedTestStarted(StartSelfPacedTestResultMessage testMsg)
        {
            if (testMsg.TestType == SelfPacedTestType.ExamView)
            {
                examViewContentRootFilename = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().ExamViewTempContentFilename;
                examViewContentPath = Path.GetDirectoryName(examViewContentRootFilename);
                ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().RecurseDeleteFiles(Path.GetDirectoryName(examViewContentRootFilename), false);

                ExamViewContentContainer examViewContent = ExamViewFile.Load(testMsg.ExamViewFilePath);
                garviNo.ExamViewHTMLConverter.EVHTMLConverter converter = new garviNo.ExamViewHTMLConverter.EVHTMLConverter();
                converter.Convert(examViewContent, examViewContentRootFilename, false, "ExamViewPageWebAccessTemplate.html");

                ExamViewContentWebMessage msg = new ExamViewContentWebMessage();
                msg.Url = "/ExamView";
                SendMessageToAllStudents(msg);
            }
        }

        /// <summary>
        /// Acts only on completion, and only if ExamView content was set up. Students receive an
        /// empty Url, and both paths are nulled so /ExamView returns 404 and file requests fall
        /// back to embedded resources. The files stay on disk until the next ExamView start deletes
        /// them.
        /// </summary>
        private void HandleSelfPacedTestStateChange(SelfPacedTestStateChangeMessage testMsg)
        {
            if (testMsg.State == SelfPacedTestStateChangeMessage.SessionState.Completed &&
                examViewContentPath != null)
            {
                ExamViewContentWebMessage msg = new ExamViewContentWebMessage();
                msg.Url = "";
                SendMessageToAllStudents(msg);

                examViewContentRootFilename = examViewContentPath = null;
            }
        }

        /// <summary>
        /// Can be called again to restart. Subscription and page building happen once, and Stop
        /// ends any earlier thread first. Any exception, for example from HttpListener.Start, is
        /// logged and Start returns without a running server.
        /// </summary>
        public void Start()
        {
            try
            {
                if (!isSubscribed)
                {
                    IMessageRouter msgRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                    msgRouter.AddHandler<StartSelfPacedTestResultMessage>(HandleSelfPacedTestStarted);
                    msgRouter.AddHandler<SelfPacedTestStateChangeMessage>(HandleSelfPacedTestStateChange);
                    isSubscribed = true;
                }

                if (content == null)
                {
                    BuildContent();
                }

                // Stops a previous listener and thread so the new listener can take the same
                // prefix.
                Stop();

                continueRunning = true;
                httpListener = new HttpListener();
                // The "+" wildcard binds every host name on port 65010.
                httpListener.Prefixes.Add("http://+:" + 65010 + "/");
                httpListener.Start();

                // GetContext blocks until a request arrives. Each request is answered
                // synchronously before the next is accepted.
                serverThread = new Thread(() =>
                    {
                        while (continueRunning)
                        {
                            HttpListenerContext context;
                            try
                            {
                                // The exception filter only matches after Stop has cleared
                                // continueRunning. Exceptions at any other time are not caught
                                // here.
                                context = httpListener.GetContext();
                            }
                            catch (Exception) when (!continueRunning)
                            {
                                // Stop closed the listener.
                                break;
                            }
                            HttpListenerRequest request = context.Request;

                            // Default html page
                            if (request.Url.AbsolutePath == "/Class")
                            {
                                Respond(context, content, HttpStatusCode.OK, "text/html");
                            }

                            // One-off request to retrieve exam view content.
                            else if (request.Url.AbsolutePath == "/ExamView")
                            {
                                // Copied to a local so that a completion arriving between the null
                                // check and the read cannot pass null to ReadAllText.
                                string rootFilename = examViewContentRootFilename;
                                if (rootFilename != null)
                                {
                                    Respond(context, File.ReadAllText(rootFilename), HttpStatusCode.OK, "text/html");
                                }
                                else
                                {
                                    Respond(context, "<html><body>Not found</body></html>", HttpStatusCode.NotFound);
                                }
                            }

                            // Ignore attach requests as we don't need to explicitly detach students.
                            // This allows us to try-connect to see if the server is running.
                            else if (request.Url.AbsolutePath == "/Attach")
                            {
                                Respond(context, String.Empty, HttpStatusCode.OK);
                            }

                            // Students can push this messages to explicitly remove themselves from self host server.
                            // Otherwise the self host server will just rely on shutdown to clean this up.
                            else if (request.Url.AbsolutePath == "/Detach")
                            {
                                // A missing or unknown id still gets 200 with an empty body.
                                string connectionId = request.QueryString["id"];
                                lock (connectedStudents)
                                {
                                    SelfHostStudent selfHostStudent = null;
                                    if (connectionId != null && connectedStudents.TryGetValue(connectionId, out selfHostStudent))
                                    {
                                        connectedStudents.Remove(connectionId);
                                        log.Debug("Detached student");
                                    }
                                }
                                Respond(context, String.Empty, HttpStatusCode.OK);
                            }

                            // This is the main server pull method.
                            // This retrieves messages that are designed for the requesting student.
                            else if (request.Url.AbsolutePath == "/GetMessages")
                            {
                                // An unknown or missing id gets an empty list rather than an
                                // error, so polling keeps working for clients that are not
                                // registered.
                                string connectionId = request.QueryString["id"];

                                SelfHostStudent selfHostStudent = null;
                                lock (connectedStudents)
                                {
                                    if (connectionId != null)
                                    {
                                        connectedStudents.TryGetValue(connectionId, out selfHostStudent);
                                    }
                                }

                                if (selfHostStudent == null)
                                {
                                    Respond(context, emptyMessagesPayload, HttpStatusCode.OK);
                                }
                                else
                                {
                                    // Any messages returned are sent as one JSON array. A null or
                                    // empty result falls back to the shared empty payload.
                                    var msgs = selfHostStudent.PopOutboundMessages();
                                    if (msgs != null && msgs.Count > 0)
                                    {
                                        string payload = JsonSerializer.SerializeToString(msgs);
                                        Respond(context, payload, HttpStatusCode.OK);
                                    }
                                    else
                                    {
                                        Respond(context, emptyMessagesPayload, HttpStatusCode.OK);
                                    }
                                }
                            }

                            // This is the message send method.
                            else if (request.Url.AbsolutePath == "/PutMessage")
                            {
                                string message = null;

                                // The whole body is read before parsing, and it is expected to
                                // hold a single JSON WebMessage.
                                using (StreamReader readStream = new StreamReader(request.InputStream))
                                {
                                    message = readStream.ReadToEnd();
                                }

                                // Parse or handler failures are only logged; the client gets 200
                                // with an empty body either way.
                                try
                                {
                                    WebMessage msg = JsonSerializer.DeserializeFromString<WebMessage>(message);
                                    webClickerManager.HandleWebMessageReceived(msg);
                                }
                                catch (Exception e)
                                {
                                    log.Error("Error handling message from student", e);
                                }
                                Respond(context, String.Empty, HttpStatusCode.OK);
                            }

                            // This method returns a guid. When the student connects, they send this guid back.
                            // This allows a particular student to communicate with the instructor (or teacher) 
                            // with a particular student.
                            else if (request.Url.AbsolutePath == "/Guid")
                            {
                                // Format "N" gives 32 hex digits without hyphens. The student is
                                // registered before the reply is sent, so the first poll with this
                                // id finds it.
                                string id = Guid.NewGuid().ToString("N");
                                SelfHostStudent newStudent = new SelfHostStudent(id);
                                lock (connectedStudents)
                                {
                                    connectedStudents[id] = newStudent;
                                }
                                
                                GuidWebMessage msg = new GuidWebMessage();
                                msg.NakedGuid = id;
                                string resp = JsonSerializer.SerializeToString(msg);
                                Respond(context, resp, HttpStatusCode.OK);
                            }

                            // Otherwise, it's an actual resource request (html, js, css, etc).
                            // This supports:
                            // - internal html, js, css content/resources
                            // - external web content and user content (images, files, etc)
                            else if (IsBinaryResponse(request))
                            {
                                // The mime type is chosen by the first extension found, in the
                                // same order IsBinaryResponse checks them. A null buffer means
                                // neither the content folder nor the manifest had the file.
                                byte[] resourceBuffer = ReadRequestedBinaryResource(request.Url.AbsolutePath);
                                if (resourceBuffer != null)
                                {
                                    if (request.Url.AbsolutePath.Contains(".png"))
                                    {
                                        Respond(context, resourceBuffer, HttpStatusCode.OK, "image/png");
                                    }
                                    else if (request.Url.AbsolutePath.Contains(".gif"))
                                    {
                                        Respond(context, resourceBuffer, HttpStatusCode.OK, "image/gif");
                                    }
                                    else if (request.Url.AbsolutePath.Contains(".ico"))
                                    {
                                        Respond(context, resourceBuffer, HttpStatusCode.OK, "image/ico");
                                    }
                                    else if (request.Url.AbsolutePath.Contains(".woff"))
                                    {
                                        Respond(context, resourceBuffer, HttpStatusCode.OK, "application/x-font-woff");
                                    }
                                    else if (request.Url.AbsolutePath.Contains(".ttf"))
                                    {
                                        Respond(context, resourceBuffer, HttpStatusCode.OK, "application/x-font-ttf");
                                    }
                                    else
                                    {
                                        Respond(context, resourceBuffer, HttpStatusCode.OK);
                                    }
                                }
                                else
                                {
                                    Respond(context, "<html><body>Not found</body></html>", HttpStatusCode.NotFound);
                                }
                            }
                            else
                            {
                                // ".js" is a substring test, so "/data.json" is also sent as
                                // application/javascript. Paths matching neither .js nor .css go
                                // out as octet-stream.
                                string resource = ReadRequestedResource(request.Url.AbsolutePath);
                                if (resource != null)
                                {
                                    if (request.Url.AbsolutePath.Contains(".js"))
                                    {
                                        Respond(context, resource, HttpStatusCode.OK, "application/javascript");
                                    }
                                    else if (request.Url.AbsolutePath.Contains(".css"))
                                    {
                                        Respond(context, resource, HttpStatusCode.OK, "text/css");
                                    }
                                    else
                                    {
                                        Respond(context, resource, HttpStatusCode.OK);
                                    }
                                }
                                else
                                {
                                    Respond(context, "<html><body>Not found</body></html>", HttpStatusCode.NotFound);
                                }
                            }
                        }
                    });
                serverThread.IsBackground = true;
                serverThread.Name = "HttpSelfHostServer";
                serverThread.Start();
            }
            catch (Exception ex)
            {
                log.Error("Unable to start web self host service", ex);
            }
        }

        /// <summary>
        /// Does nothing unless a server thread exists. Stopping the listener unblocks GetContext.
        /// The join waits at most 5000 ms, and the thread reference is dropped whether or not it
        /// has ended.
        /// </summary>
        public void Stop()
        {
            if (serverThread != null)
            {
                continueRunning = false;
                if (httpListener != null)
                {
                    httpListener.Stop();
                }

                serverThread.Join(5000);
                serverThread = null;
            }
        }

        /// <summary>
        /// Resolves a URL path to bytes, trying the active ExamView folder first and then the
        /// assembly's embedded resources. It returns null if neither has the file.
        /// </summary>
        private byte[] ReadRequestedBinaryResource(string requestedPath)
        {
            byte[] buffer = null;

            bool needsReadingFromManifest = true;

            string contentPath = examViewContentPath;
            if (contentPath != null)
            {
                string resPath = requestedPath;
                if (resPath.StartsWith("/"))
                {
                    // For example, "/images/a.png" becomes "images\a.png" when the separator is a
                    // backslash, so it can be combined with the folder.
                    resPath = resPath.Substring(1).Replace("/", directorySeparatorString);
                }

                // Only files inside the content folder are served; a rooted or climbing path leaves it.
                string resourcePath = Path.GetFullPath(Path.Combine(contentPath, resPath));
                // For example, with folder C:\T, "/../x.png" resolves to C:\x.png. That fails the
                // prefix test, and lookup falls through to the manifest.
                if (resourcePath.StartsWith(Path.GetFullPath(contentPath) + directorySeparatorString, StringComparison.Ordinal) && File.Exists(resourcePath))
                {
                    buffer = File.ReadAllBytes(resourcePath);
                    needsReadingFromManifest = false;
                }
            }

            if (needsReadingFromManifest)
            {
                // The resource name is the namespace prefix plus the path with slashes as dots, so
                // "/img/a.png" looks up "garviNo.Desktop.WebClicker.SelfHostWeb.img.a.png".
                using (Stream downloadedStream = GetType().Assembly.GetManifestResourceStream("garviNo.Desktop.WebClicker.SelfHostWeb" + requestedPath.Replace("/", ".")))
                {
                    if (downloadedStream != null)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // The stream is copied into memory because its length is not needed up
                            // front.
                            downloadedStream.CopyTo(ms);
                            buffer = ms.ToArray();
                        }
                    }
                }
            }

            return buffer;
        }

        /// <summary>
        /// Same lookup order and path rules as the binary reader. Files are decoded as text, by
        /// File.ReadAllText or a StreamReader with default encoding detection.
        /// </summary>
        private string ReadRequestedResource(string requestedPath)
        {
            string resource = null;

            bool needsReadingFromManifest = true;

            string contentPath = examViewContentPath;
            if (contentPath != null)
            {
                string resPath = requestedPath;
                if (resPath.StartsWith("/"))
                {
                    resPath = resPath.Substring(1).Replace("/", directorySeparatorString);
                }

                // Only files inside the content folder are served; a rooted or climbing path leaves it.
                string resourcePath = Path.GetFullPath(Path.Combine(contentPath, resPath));
                if (resourcePath.StartsWith(Path.GetFullPath(contentPath) + directorySeparatorString, StringComparison.Ordinal) && File.Exists(resourcePath))
                {
                    resource = File.ReadAllText(resourcePath);
                    needsReadingFromManifest = false;
                }
            }

            if (needsReadingFromManifest)
            {
                using (Stream downloadedStream = GetType().Assembly.GetManifestResourceStream("garviNo.Desktop.WebClicker.SelfHostWeb" + requestedPath.Replace("/", ".")))
                {
                    if (downloadedStream != null)
                    {
                        using (StreamReader reader = new StreamReader(downloadedStream))
                        {
                            resource = reader.ReadToEnd();
                        }
                    }
                }
            }
            return resource;
        }

        private void BuildContent()
        {
            // ResourceManager.GetString without a culture uses the UI culture. Setting it to the
            // current culture makes the looked-up strings follow the regional setting.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
            contentFilename = Path.Combine(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().DefaultDataPath, "Class.html");
            // File.OpenWrite does not truncate an existing file, so deleting first keeps a longer
            // old page from leaving trailing bytes.
            if (File.Exists(contentFilename))
            {
                File.Delete(contentFilename);
            }

            // Matches a quoted @Html.Raw call. The greedy ".*" runs to the last `)"` on the line.
            Regex rawRegex = new Regex(@"""\@Html\.Raw\(.*\)\""");
            // Matches @Href( up to the last `")` on the line.
            Regex hrefRegex = new Regex(@"\@Href\(.*""\)");

            using (FileStream fileStream = File.OpenWrite(contentFilename))
            {
                using (StreamWriter writer = new StreamWriter(fileStream))
                {
                    using (Stream manifestStream = GetType().Assembly.GetManifestResourceStream("garviNo.Desktop.WebClicker.SelfHostWeb.Class.cshtml"))
                    {
                        using (StreamReader reader = new StreamReader(manifestStream))
                        {
                            string line = null;
                            while ((line = reader.ReadLine()) != null)
                            {
                                // Only the marker lines themselves are dropped, so the text
                                // between a pair of markers stays in the page. Lines that
                                // reference the SignalR hubs script are removed.
                                if (!line.Contains("<!--Standalone") &&
                                    !line.Contains("Standalone-->") &&
                                    !line.Contains("/* Standalone") &&
                                    !line.Contains("Standlone */") &&
                                    !line.Contains("~/signalr/hubs"))
                                {
                                    if (rawRegex.IsMatch(line))
                                    {
                                        Match m = rawRegex.Match(line);
                                        string htmlRawCode = m.Value;
                                        // For `"@Html.Raw(WebClickerStrings.Title)"`, the text
                                        // after the last dot is `Title)"`, and removing two
                                        // characters leaves the key `Title`.
                                        string key = htmlRawCode.Substring(htmlRawCode.LastIndexOf(".") + 1);
                                        key = key.Substring(0, key.Length - 2);
                                        // The looked-up string is wrapped in quotes so the
                                        // JavaScript or HTML around it keeps its quoted literal.
                                        string replacement = "\"" + WebClickerStrings.ResourceManager.GetString(key) + "\"";
                                        line = line.Replace(htmlRawCode, replacement);
                                    }

                                    if (hrefRegex.IsMatch(line))
                                    {
                                        Match m = hrefRegex.Match(line);
                                        string hrefCode = m.Value;
                                        // For `@Href("~/Content/site.css")`, removing "~/Content"
                                        // gives `@Href("/site.css")`. Stripping "@Href(", ")" and
                                        // quotes leaves `/site.css`, which the server loop
                                        // resolves as a resource.
                                        string link = hrefCode.Replace("~/Content", String.Empty);
                                        link = link.Replace("@Href(", String.Empty).Replace(")", String.Empty).Replace("\"", String.Empty);
                                        line = line.Replace(hrefCode, link);
                                    }

                                    writer.WriteLine(line);
                                }
                            }
                        }
                    }
                }
            }

            // The page is read back from disk after the writer is closed, so content matches the
            // file exactly.
            content = Encoding.UTF8.GetBytes(File.ReadAllText(contentFilename));
        }
    }
}
