// Stand-in for the outside Starfish web services (SoftwareUpdateService.svc, ErrorReportingService.svc,
// UsageReportingService.svc, ActivationService.svc, RegistrationService.svc) and the standards
// database files beside them. It answers the SOAP 1.1 calls of the Desktop's BasicHttp WCF clients
// with the data contracts they read. Updates are served from a data folder; reports are kept as
// received; activation and registration are always refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace StarfishServicesStandIn
{
    /// <summary>One call as the stand-in received it: the operation and its parameters' values.</summary>
    public class ReceivedCall
    {
        public string Service { get; set; }
        public string Operation { get; set; }
        public Dictionary<string, string> Fields { get; set; }
    }

    public class StarfishServicesServer : IDisposable
    {
        private const string ContractNs = "http://schemas.garvino.com/starfish/starfishservicecore";
        private const string ResultNs = "http://schemas.garvino.com/cornerstone/servicemodel";
        // The activation and registration results are declared in this namespace.
        private const string LicenceResultNs = "http://schemas.garvino.example/cornerstone/servicemodel";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private const int ChunkSize = 64 * 1024;

        private readonly string dataFolder;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<Guid, string> downloads = new Dictionary<Guid, string>();
        private readonly List<ReceivedCall> received = new List<ReceivedCall>();
        private Thread thread;

        public event Action<ReceivedCall> Received;

        public StarfishServicesServer(string dataFolder, int port)
        {
            this.dataFolder = dataFolder;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
        }

        public string BaseUrl { get; private set; }

        /// <summary>Every call received so far, in order.</summary>
        public List<ReceivedCall> Calls
        {
            get { lock (received) return received.ToList(); }
        }

        public void Start()
        {
            Directory.CreateDirectory(dataFolder);
            listener.Start();
            thread = new Thread(Listen) { IsBackground = true, Name = "Starfish services" };
            thread.Start();
        }

        public void Dispose()
        {
            try { listener.Close(); } catch (Exception) { }
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod == "GET" && path.StartsWith("/StandardsDatabase/"))
                {
                    ServeFile(context, Path.Combine(dataFolder, "StandardsDatabase", Path.GetFileName(path)));
                }
                else if (context.Request.HttpMethod == "POST" && path.EndsWith(".svc"))
                {
                    ServeSoap(context);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }

        private static void ServeFile(HttpListenerContext context, string file)
        {
            if (!File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            byte[] bytes = File.ReadAllBytes(file);
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private void ServeSoap(HttpListenerContext context)
        {
            XDocument request;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                request = XDocument.Parse(reader.ReadToEnd());
            }
            XElement operation = request.Root.Element(Soap + "Body").Elements().First();
            string service = Path.GetFileNameWithoutExtension(context.Request.Url.AbsolutePath);
            ReceivedCall call = new ReceivedCall { Service = service, Operation = operation.Name.LocalName, Fields = new Dictionary<string, string>() };
            foreach (XElement parameter in operation.Elements())
            {
                if (parameter.HasElements)
                {
                    foreach (XElement field in parameter.Elements())
                    {
                        call.Fields[field.Name.LocalName] = field.Value;
                    }
                }
                else
                {
                    call.Fields[parameter.Name.LocalName] = parameter.Value;
                }
            }
            lock (received) received.Add(call);
            if (Received != null) Received(call);

            XElement result = Answer(call);
            if (result == null)
            {
                Write(context, 500, new XElement(Soap + "Fault",
                    new XElement("faultcode", "s:Client"),
                    new XElement("faultstring", "The stand-in does not serve " + service + "." + call.Operation)));
                return;
            }
            result.Add(new XAttribute(XNamespace.Xmlns + "i", Xsi));
            Write(context, 200, new XElement(XName.Get(call.Operation + "Response", ContractNs), result));
        }

        private XElement Answer(ReceivedCall call)
        {
            string op = call.Service + "." + call.Operation;
            XName name = XName.Get(call.Operation + "Result", ContractNs);
            switch (op)
            {
                case "SoftwareUpdateService.GetVersionInformation":
                    {
                        string release = NewestRelease(call.Fields["clientOS"], call.Fields["currentVersion"]);
                        return Result(name, true, string.Empty,
                            Member(ResultNs, "SoftwareVersion", release == null ? string.Empty : Path.GetFileNameWithoutExtension(release)),
                            Member(ResultNs, "StandardsVersion", NewestStandards() ?? string.Empty));
                    }
                case "SoftwareUpdateService.BeginDownloadDelta":
                    {
                        string release = NewestRelease(call.Fields["clientOS"], call.Fields["currentVersion"]);
                        Guid id = Guid.NewGuid();
                        int chunks = 0;
                        if (release != null)
                        {
                            lock (downloads) downloads[id] = release;
                            chunks = (int)Math.Max(1, (new FileInfo(release).Length + ChunkSize - 1) / ChunkSize);
                        }
                        return Result(name, release != null, release != null ? string.Empty : "No newer release",
                            Member(ResultNs, "Id", id.ToString()), Member(ResultNs, "NumChunks", chunks.ToString()));
                    }
                case "SoftwareUpdateService.DownloadDeltaChunk":
                    {
                        string release;
                        lock (downloads) downloads.TryGetValue(new Guid(call.Fields["downloadId"]), out release);
                        int number = int.Parse(call.Fields["chunkNumber"]);
                        byte[] chunk = new byte[0];
                        bool last = true;
                        if (release != null)
                        {
                            byte[] all = File.ReadAllBytes(release);
                            int start = Math.Min(all.Length, number * ChunkSize);
                            chunk = all.Skip(start).Take(ChunkSize).ToArray();
                            last = start + ChunkSize >= all.Length;
                        }
                        return Result(name, release != null, release != null ? string.Empty : "Unknown download",
                            Member(ResultNs, "ChunkData", Convert.ToBase64String(chunk)),
                            Member(ResultNs, "ChunkNumber", number.ToString()),
                            Member(ResultNs, "IsLastChunk", last ? "true" : "false"));
                    }
                case "ErrorReportingService.ReportError":
                case "UsageReportingService.ReportUsage":
                    return Result(name, true, string.Empty);
                case "ActivationService.ActivateSoftware":
                    return Result(name, false, "Activation refused",
                        Member(LicenceResultNs, "IsActivationCodeValid", "false"), Member(LicenceResultNs, "SignedLicenseFile", string.Empty));
                case "RegistrationService.RegisterProduct":
                    return Result(name, false, "Registration refused",
                        Member(LicenceResultNs, "ActivationCode", string.Empty), Member(LicenceResultNs, "IsLicenseValid", "false"));
                default:
                    return null;
            }
        }

        /// <summary>The newest FOLDER/Software/platform/*.zip whose file name is a version above current.</summary>
        private string NewestRelease(string platform, string current)
        {
            string folder = Path.Combine(dataFolder, "Software", platform ?? string.Empty);
            Version currentVersion;
            Version.TryParse(current, out currentVersion);
            string newest = null;
            Version newestVersion = currentVersion ?? new Version(0, 0);
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.zip"))
                {
                    Version v;
                    if (Version.TryParse(Path.GetFileNameWithoutExtension(file), out v) && v > newestVersion)
                    {
                        newest = file;
                        newestVersion = v;
                    }
                }
            }
            return newest;
        }

        /// <summary>The highest n of FOLDER/StandardsDatabase/StandardsV&lt;n&gt;.s3db.</summary>
        private string NewestStandards()
        {
            string folder = Path.Combine(dataFolder, "StandardsDatabase");
            if (!Directory.Exists(folder)) return null;
            return Directory.GetFiles(folder, "StandardsV*.s3db")
                .Select(f => Path.GetFileNameWithoutExtension(f).Substring("StandardsV".Length))
                .Where(v => v.All(char.IsDigit) && v.Length > 0)
                .OrderBy(v => long.Parse(v)).LastOrDefault();
        }

        // The ServiceResult members come first, then the derived result's, each in its contract's namespace.
        private static XElement Result(XName name, bool success, string message, params XElement[] members)
        {
            XElement result = new XElement(name,
                Member(ResultNs, "Message", message),
                Member(ResultNs, "Success", success ? "true" : "false"));
            result.Add(members);
            return result;
        }

        private static XElement Member(string ns, string name, string value)
        {
            return new XElement(XName.Get(name, ns), value);
        }

        private static void Write(HttpListenerContext context, int status, XElement body)
        {
            XDocument envelope = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", body)));
            byte[] bytes = new UTF8Encoding(false).GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
