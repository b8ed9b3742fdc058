// Part of the stand-in for the homework web server: answers the servlet calls the TestBuilder
// makes (PostHomeworkServlet?action=postHomeworkDefinition|postTestDefinition|postImages|
// uploadCompleted and GetImagesServlet?action=getImage) on 127.0.0.1. Every post is answered with
// <UploadResponse><status>..</status><homeworkId>..</homeworkId></UploadResponse>; status is "OK"
// when the data was stored, else one of the texts the TestBuilder knows: "MALFORMED XML",
// "INVALID HOMEWORK ID", "NO IMAGES", "INVALID PARAMS".
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace HomeworkServer
{
    public class HomeworkHttpServer : IDisposable
    {
        private readonly HomeworkStore _store;
        private readonly HttpListener _listener = new HttpListener();
        private Thread _thread;

        /// <summary>
        /// Port 0 takes a free port.
        /// </summary>
        public HomeworkHttpServer(string dataFolder, int port)
        {
            _store = new HomeworkStore(dataFolder);
            Port = port > 0 ? port : FreePort();
            _listener.Prefixes.Add(BaseUrl);
        }

        public int Port { get; private set; }

        /// <summary>
        /// The address the TestBuilder's homework setting takes, ending with "/".
        /// </summary>
        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public HomeworkStore Store
        {
            get { return _store; }
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "HomeworkServer" };
            _thread.Start();
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Request failed: " + e);
                    try
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            string action = context.Request.QueryString["action"];
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);

            if (path.EndsWith("/GetImagesServlet") && action == "getImage")
            {
                byte[] image = _store.LoadImage(context.Request.QueryString["homeworkId"], context.Request.QueryString["externalId"]);
                if (image == null)
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
                }
                context.Response.ContentType = "image/png";
                context.Response.Close(image, false);
                return;
            }
            if (path.EndsWith("/GetHomeworkSessionServlet") && context.Request.HttpMethod == "POST")
            {
                string reply = GetHomework(ReadForm(context), action);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.Close(Encoding.UTF8.GetBytes(reply), false);
                return;
            }
            if (!path.EndsWith("/PostHomeworkServlet") || context.Request.HttpMethod != "POST")
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }

            MultipartForm form = ReadForm(context);

            string status;
            string homeworkId = string.Empty;
            switch (action)
            {
                case "postHomeworkDefinition":
                    status = PostHomeworkDefinition(form, out homeworkId);
                    break;
                case "postTestDefinition":
                    status = PostTestDefinition(form, out homeworkId);
                    break;
                case "postImages":
                    status = PostImages(form, out homeworkId);
                    break;
                case "uploadCompleted":
                    homeworkId = Field(form, "homeworkId");
                    status = _store.Exists(homeworkId) ? "OK" : "INVALID HOMEWORK ID";
                    if (status == "OK")
                    {
                        _store.SaveText(homeworkId, "completed", DateTime.UtcNow.ToString("o"));
                    }
                    break;
                default:
                    status = "INVALID PARAMS";
                    break;
            }

            string answer = "<?xml version=\"1.0\" encoding=\"utf-8\"?><UploadResponse><status>" + SecurityElement.Escape(status)
                + "</status><homeworkId>" + SecurityElement.Escape(homeworkId ?? string.Empty) + "</homeworkId></UploadResponse>";
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.Close(Encoding.UTF8.GetBytes(answer), false);
        }

        private static MultipartForm ReadForm(HttpListenerContext context)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(buffer);
                return MultipartForm.Parse(buffer.ToArray(), context.Request.ContentType);
            }
        }

        /// <summary>
        /// The definition answer (status, teacher, class, description) or, for getHomeworkSession
        /// with the right password, the session; a refused request is answered with its status.
        /// </summary>
        private string GetHomework(MultipartForm form, string action)
        {
            bool session = action == "getHomeworkSession";
            XElement request = session || action == "getHomeworkDefinition" ? ParseXml(Field(form, session ? "GetHomeworkSession" : "GetHomeworkDefinition")) : null;
            XElement homework = null;
            string status = "OK";
            if (request == null)
            {
                status = action == null || !(session || action == "getHomeworkDefinition") ? "INVALID PARAMS" : "MALFORMED XML";
            }
            else if (!_store.Exists((string)request.Element("homeworkId")) || _store.LoadXml((string)request.Element("homeworkId"), "test.xml") == null)
            {
                status = "INVALID HOMEWORK ID";
            }
            else
            {
                string id = (string)request.Element("homeworkId");
                homework = _store.LoadXml(id, "homework.xml");
                if ((string)homework.Element("InstructorPassword") != (string)request.Element("password"))
                {
                    status = "WRONG PASSWORD";
                }
                else if (_store.Submissions(id).Count == 0)
                {
                    status = "NO PARTICIPANTS";
                }
                else if (session)
                {
                    return HomeworkSession.Build(id, homework, _store.LoadXml(id, "test.xml"), _store.Submissions(id)).ToString();
                }
            }
            XElement answer = new XElement(session ? "GetHomeworkSessionResponse" : "GetHomeworkDefinitionResponse", new XElement("status", status));
            if (status == "OK")
            {
                answer.Add(new XElement("teacherName", (string)homework.Element("InstructorName")),
                    new XElement("teacherEmail", (string)homework.Element("InstructorEmail")),
                    new XElement("className", (string)homework.Element("ClassName")),
                    new XElement("hwDescription", (string)homework.Element("Description")));
            }
            return new XDeclaration("1.0", "utf-8", null) + answer.ToString();
        }

        private string PostHomeworkDefinition(MultipartForm form, out string homeworkId)
        {
            homeworkId = string.Empty;
            XElement homework = ParseXml(Field(form, "HomeworkDefinition"));
            if (homework == null)
            {
                return "MALFORMED XML";
            }
            homeworkId = _store.CreateHomework((string)homework.Element("HomeworkIdPrefix"), homework.ToString());
            return "OK";
        }

        private string PostTestDefinition(MultipartForm form, out string homeworkId)
        {
            homeworkId = string.Empty;
            XElement post = ParseXml(Field(form, "postHomework"));
            XElement homework = post == null ? null : post.Element("FlowHomework");
            XElement test = post == null ? null : post.Element("FlowTestDefinition");
            if (homework == null || test == null)
            {
                return "MALFORMED XML";
            }
            homeworkId = (string)homework.Element("HomeworkId");
            if (!_store.Exists(homeworkId))
            {
                return "INVALID HOMEWORK ID";
            }
            _store.SaveText(homeworkId, "homework.xml", homework.ToString());
            _store.SaveText(homeworkId, "test.xml", test.ToString());
            return "OK";
        }

        private string PostImages(MultipartForm form, out string homeworkId)
        {
            homeworkId = string.Empty;
            XElement images = ParseXml(Field(form, "postImages"));
            if (images == null)
            {
                return "MALFORMED XML";
            }
            homeworkId = (string)images.Element("HomeworkId");
            if (!_store.Exists(homeworkId))
            {
                return "INVALID HOMEWORK ID";
            }
            XElement list = images.Element("Images");
            foreach (XElement image in list == null ? Enumerable.Empty<XElement>() : list.Elements("Image"))
            {
                string reference = (string)image.Element("reqReference");
                if (string.IsNullOrEmpty(reference) || !form.Files.ContainsKey(reference))
                {
                    return "NO IMAGES";
                }
                _store.SaveImage(homeworkId, reference, form.Files[reference].Value);
            }
            _store.SaveText(homeworkId, "images.xml", images.ToString());
            return "OK";
        }

        private static string Field(MultipartForm form, string name)
        {
            string value;
            return form.Fields.TryGetValue(name, out value) ? value : null;
        }

        private static XElement ParseXml(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                return XDocument.Parse(text).Root;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
