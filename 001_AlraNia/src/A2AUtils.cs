/*
 * Sends HTTP GET and multipart/form-data POST requests and returns the response body as a string.
 * The GET helpers read the body line by line and join the lines with no separators. The POST
 * helpers frame each form field and file as a part between delimiters built from a tick-based
 * boundary. HttpUploadFile writes its parts straight to the request stream. WebReqPostNVC and
 * WebReqPostFiles instead build the whole body in a MemoryStream through addNVCToStream and
 * addFileToStream, copy it out with getStreamBytes, set ContentLength and send it with
 * writeBytesReqStream.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Util;
using AlraNia.model;

namespace AlraNia
{
    public static class A2AUtils
    {
        /// <summary>
        /// Line-break pieces used to frame headers and delimiters in the in-memory POST helpers;
        /// they are mutable, so reassigning one changes every body built afterwards.
        /// </summary>
        public static String vbCr = "\r";
        public static String vbLf = "\n";
        public static String vbCrLf = "\r\n";


        #region "vars"

        /// <summary>
        /// Resolved from the application container when the class is first used; only
        /// HttpUploadFile writes to it.
        /// </summary>
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>()
                                                                                          .GetLogger(typeof(A2AUtils));
        public static String STATUS_OK
        {
            get { return "OK"; }
        }

        /// <summary>
        /// WebReqPostNVC and WebReqPostFiles return these fixed texts in place of a server
        /// response, so callers tell outcomes apart by comparing against them.
        /// </summary>
        public static String STATUS_INVALID_PARAMETERS
        {
            get { return "Invalid parameters"; }
        }

        public static String STATUS_UNABLE_TO_CONNECT
        {
            get { return "Unable to connect"; }
        }

        #endregion

        #region "functions"

        /// <summary>
        /// Fetches baseURL with GET and returns the body with its line breaks removed, since
        /// ReadLine strips them and nothing adds them back; any failure returns the exception
        /// message instead.
        /// </summary>
        public static string getURLContent(string baseURL)
        {
            string sb = String.Empty;
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertficate;
                var webClient = new WebClient();
                Stream strm = webClient.OpenRead(baseURL);
                StreamReader sr = new StreamReader(strm);

                String line = String.Empty;
                // The first line is read before the loop; on an empty body it is null, and
                // appending null to a string adds nothing, so the result is empty.
                line = sr.ReadLine();
                do
                {
                    sb += line;
                    line = sr.ReadLine();
                } while (line != null);
                sr.Close();

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return sb;
        }

        /// <summary>
        /// Asks the version-check service for the latest version and returns its body joined
        /// without line breaks. referenceUrl defaults to the base address and, like the other
        /// arguments, is concatenated into the query string as given. On any error it returns
        /// whatever text was accumulated, which is empty unless the failure came mid-read.
        /// </summary>
        public static string GetLastVersion(string product, string version, string hostId, string referenceUrl = null)
        {
            string sb = string.Empty;
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertficate;
                const string baseUrl = "http://versioncheck.example/updates/";
                if (referenceUrl == null)
                    referenceUrl = baseUrl;
                var url = baseUrl + "checkVersion.jsp?c=" + referenceUrl + "&p=" + product + "&v=" + version + "&h=" + hostId;

                var webClient = new WebClient();
                Stream stream = webClient.OpenRead(url);
                if (stream != null)
                {
                    var sr = new StreamReader(stream);
                    string line = string.Empty;
                    line = sr.ReadLine();
                    do
                    {
                        sb += line;
                        line = sr.ReadLine();
                    } while (line != null);
                }
            }
            catch (Exception)
            {
                return sb;
            }
            return sb;
        }

        /// <summary>
        /// Posts the fields in nvc and optionally one file as multipart/form-data, writing straight
        /// to the request stream without a ContentLength. nvc must not be null; file may be null to
        /// send fields only. Errors while opening the request stream or the file reach the caller,
        /// while errors getting or reading the response are logged and yield an empty string.
        /// </summary>
        public static string HttpUploadFile(string url, string file, string remoteFilename, string paramName,
                                            string contentType, NameValueCollection nvc)
        {
            ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertficate;
            string result = string.Empty;
            // Sets the process-wide encoder used by System.Web utilities back to the default one.
            HttpEncoder.Current = HttpEncoder.Default;
            log.Debug(string.Format("Uploading {0} to {1}", file, url));
            // Boundary text is dashes plus the current tick count in hexadecimal; it must not
            // occur inside any part's content.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            // Each delimiter starts with CRLF, which ends the preceding part's content; before the
            // first part it only adds a preamble line.
            byte[] boundarybytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(url);
            wr.ContentType = "multipart/form-data; boundary=" + boundary;
            wr.Method = "POST";
            wr.KeepAlive = true;
            wr.Credentials = CredentialCache.DefaultCredentials;

            Stream rs = wr.GetRequestStream();

            const string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
            foreach (string key in nvc.Keys)
            {
                rs.Write(boundarybytes, 0, boundarybytes.Length);
                string formitem = string.Format(formdataTemplate, key, nvc[key]);
                byte[] formitembytes = Encoding.UTF8.GetBytes(formitem);
                rs.Write(formitembytes, 0, formitembytes.Length);
            }
            log.Debug("Uploading file...");
            if (file != null)
            {
                rs.Write(boundarybytes, 0, boundarybytes.Length);

                const string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
                string header = string.Format(headerTemplate, paramName, remoteFilename, contentType);
                byte[] headerbytes = Encoding.UTF8.GetBytes(header);
                rs.Write(headerbytes, 0, headerbytes.Length);
                log.Debug("Opening " + file);
                FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
                // File bytes are copied in reads of up to 4095 bytes; a Read returning 0 marks the
                // end of the file.
                byte[] buffer = new byte[4095];
                int bytesRead = 0;
                bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                while (bytesRead != 0)
                {
                    rs.Write(buffer, 0, bytesRead);
                    bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                }
                fileStream.Close();
            }
            
            // The closing delimiter carries the trailing double dash that ends the body and is
            // written even when there are no fields and no file.
            byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            rs.Write(trailer, 0, trailer.Length);
            rs.Close();

            log.Debug("Handling response...");
            WebResponse wresp = null;
            try
            {
                wresp = wr.GetResponse();
                Stream stream2 = wresp.GetResponseStream();
                StreamReader reader2 = new StreamReader(stream2);
                result = reader2.ReadToEnd();
                wresp.Close();
                log.Debug(string.Format("File uploaded, server response is: {0}", result));
            }
            catch (Exception ex)
            {
                log.Debug("Error uploading file", ex);
                if (wresp != null)
                {
                    wresp.Close();
                    wresp = null;
                }
            }
            finally
            {
                wr = null;
            }
            return result;
        }

        /// <summary>
        /// Assigns value to target and returns it, so addFileToStream can store the read count and
        /// test it in one while condition.
        /// </summary>
        public static T InlineAssignHelper<T>(ref T target, T value)
        {
            target = value;
            return value;
        }

        /// <summary>
        /// Posts the fields in nvc as multipart/form-data and returns the response body. An empty
        /// serverToRequest or a null or empty nvc returns STATUS_INVALID_PARAMETERS; any exception
        /// is printed to the console and returns STATUS_UNABLE_TO_CONNECT.
        /// </summary>
        public static String WebReqPostNVC(String serverToRequest, NameValueCollection nvc)
        {
            String result = STATUS_UNABLE_TO_CONNECT;

            String boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            var encoding = new UTF8Encoding();
            String contentType = "multipart/form-data; boundary=" + boundary;
            // boundarybytes opens each part and lastboundarybytes, with its trailing double dash,
            // ends the body.
            Byte[] boundarybytes = encoding.GetBytes(vbCrLf + "--" + boundary + vbCrLf);
            Byte[] lastboundarybytes = encoding.GetBytes(vbCrLf + "--" + boundary + "--" + vbCrLf);

            if (!String.IsNullOrEmpty(serverToRequest))
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertficate;
                    HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(serverToRequest);
                    wr.Method = "POST";
                    wr.KeepAlive = true;
                    wr.Credentials = CredentialCache.DefaultCredentials;
                    wr.ContentType = contentType;

                    Stream rs = new MemoryStream();
                    if (nvc != null && nvc.Count > 0)
                    {
                        // true appends the closing delimiter right after the last field, since no
                        // file parts follow here.
                        addNVCToStream(ref rs, nvc, boundarybytes, lastboundarybytes, true);
                    }
                    else
                    {
                        return STATUS_INVALID_PARAMETERS;
                    }
                    // getStreamBytes closes the MemoryStream, so nothing can be written to rs
                    // after this.
                    Byte[] bStream = getStreamBytes(ref rs);
                    wr.ContentLength = bStream.Length;

                    Stream requestStream = wr.GetRequestStream();
                    wr.AllowWriteStreamBuffering = false;
                    // A chunk size of 0 makes writeBytesReqStream fall back to 10000 bytes.
                    writeBytesReqStream(ref requestStream, bStream, 0);
                    requestStream.Close();

                    // The inner catch handles response errors, including HTTP error statuses that
                    // GetResponse raises as exceptions; the outer one handles building and sending
                    // the request.
                    try
                    {
                        WebResponse response = wr.GetResponse();
                        requestStream = response.GetResponseStream();
                        var reader2 = new StreamReader(requestStream);
                        String responseFromServer = reader2.ReadToEnd();
                        reader2.Close();
                        requestStream.Close();
                        response.Close();
                        result = responseFromServer;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        result = STATUS_UNABLE_TO_CONNECT;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    result = STATUS_UNABLE_TO_CONNECT;
                }
            }
            else
            {
                result = STATUS_INVALID_PARAMETERS;
            }
            return result;
        }

        /// <summary>
        /// Accepts the server certificate only when SslPolicyErrors reports no problem, so a name
        /// mismatch or chain error rejects the connection.
        /// </summary>
        private static Boolean ValidateServerCertficate(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslpolicyerrors)
        {
            return sslpolicyerrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Posts optional fields and any number of files as one multipart/form-data body and
        /// returns the response text or the same status strings as WebReqPostNVC. Unlike that
        /// method, an empty nvc is allowed, and fields are written without the closing delimiter
        /// because file parts may follow.
        /// </summary>
        public static String WebReqPostFiles(String serverToRequest, NameValueCollection nvc, List<WebFileItem> fileItems)
        {
            String result = STATUS_UNABLE_TO_CONNECT;

            String boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            var encoding = new UTF8Encoding();
            String contentType = "multipart/form-data; boundary=" + boundary;
            Byte[] boundarybytes = encoding.GetBytes(vbCrLf + "--" + boundary + vbCrLf);
            Byte[] lastboundarybytes = encoding.GetBytes(vbCrLf + "--" + boundary + "--" + vbCrLf);

            if (!String.IsNullOrEmpty(serverToRequest))
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertficate;
                    HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(serverToRequest);
                    wr.Method = "POST";
                    wr.KeepAlive = true;
                    wr.Credentials = CredentialCache.DefaultCredentials;
                    wr.ContentType = contentType;
                    

                    Stream rs = new MemoryStream();
                    if (nvc != null && nvc.Count > 0)
                    {
                        addNVCToStream(ref rs, nvc, boundarybytes, null, false);
                    }

                    if (fileItems != null && fileItems.Count > 0)
                    {
                        foreach (WebFileItem fileItem in fileItems)
                        {
                            // Null entries are skipped; a missing or unreadable file throws, which
                            // turns the whole call into STATUS_UNABLE_TO_CONNECT.
                            if (fileItem != null)
                            {
                                // false leaves out the closing delimiter so the next file part can
                                // follow; it is written once after the loop.
                                addFileToStream(ref rs, fileItem.filePath, fileItem.fileName, fileItem.fileParamName, fileItem.fileContentType, boundarybytes, lastboundarybytes, false);
                            }
                        }
                        //add the end
                        rs.Write(lastboundarybytes, 0, lastboundarybytes.Length);
                    }
                    else
                    {
                        // With no files the body still needs its closing delimiter; if there are
                        // no fields either, that delimiter is the whole body.
                        rs.Write(lastboundarybytes, 0, lastboundarybytes.Length);
                    }
                    Byte[] bStream = getStreamBytes(ref rs);
                    wr.ContentLength = bStream.Length;

                    Stream requestStream = wr.GetRequestStream();
                    wr.AllowWriteStreamBuffering = false;
                    writeBytesReqStream(ref requestStream, bStream, 0);
                    requestStream.Close();

                    try
                    {
                        WebResponse response = wr.GetResponse();
                        requestStream = response.GetResponseStream();
                        var reader2 = new StreamReader(requestStream);
                        String responseFromServer = reader2.ReadToEnd();
                        reader2.Close();
                        requestStream.Close();
                        response.Close();
                        result = responseFromServer;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        result = STATUS_UNABLE_TO_CONNECT;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    result = STATUS_UNABLE_TO_CONNECT;
                }
            }
            else
            {
                result = STATUS_INVALID_PARAMETERS;
            }

            return result;
        }

        /// <summary>
        /// Writes streamBytes in chunks of eChunk bytes, or 10000 when eChunk is zero or negative.
        /// A full chunk is written only while more than a chunk would remain after it, so the last
        /// write takes the rest, up to two chunks. Example with 10000 and 25000 bytes: 10000 at
        /// offset 0, then 15000 at offset 10000. With 20000 bytes, one write of 20000; an empty
        /// array gives one zero-length write.
        /// </summary>
        private static void writeBytesReqStream(ref Stream requestStream, Byte[] streamBytes, Int32 eChunk)
        {
            var chunkSize = 10000;
            if (eChunk > 0)
            {
                chunkSize = eChunk;
            }
            int currChunk = 0;
            int maxBytes = streamBytes.Length;
            int toWrite;

            Boolean doAtLeastOnce = true;
            int totalBytesWrite = 0;
            do
            {
                doAtLeastOnce = false;
                if ((currChunk + 2) * chunkSize < maxBytes)
                {
                    toWrite = chunkSize;
                }
                else
                {
                    //last one write rest of the bytes
                    toWrite = maxBytes - currChunk * chunkSize;
                }
                requestStream.Write(streamBytes, currChunk * chunkSize, toWrite);
                totalBytesWrite += toWrite;
                currChunk++;
            } while ((currChunk + 1) * chunkSize < maxBytes || doAtLeastOnce);
        }

        /// <summary>
        /// Copies the whole stream from position 0 into an array sized by Length and closes it; on
        /// a MemoryStream one Read returns every byte.
        /// </summary>
        private static Byte[] getStreamBytes(ref Stream rs)
        {
            var bStream = new Byte[rs.Length];
            rs.Position = 0;
            rs.Read(bStream, 0, bStream.Length);
            rs.Close();
            return bStream;
        }

        /// <summary>
        /// Writes one part per key, each preceded by boundarybytes, and appends lastboundarybytes
        /// only when addLastBoundary is true, so it may be null otherwise. A key with several
        /// values gets them comma-joined by the NameValueCollection indexer.
        /// </summary>
        private static void addNVCToStream(ref Stream rs, NameValueCollection nvc, Byte[] boundarybytes, Byte[] lastboundarybytes, Boolean addLastBoundary)
        {
            String formdataTemplate = "Content-Disposition: form-data; name=\"{0}\";" + vbCrLf + vbCrLf + "{1}";
            if (nvc != null && nvc.Count > 0)
            {
                foreach (String key in nvc)
                {
                    rs.Write(boundarybytes, 0, boundarybytes.Length);
                    String formitem = String.Format(formdataTemplate, key, nvc[key]);
                    var formitembytes = Encoding.UTF8.GetBytes(formitem);
                    rs.Write(formitembytes, 0, formitembytes.Length);
                }
            }
            if (addLastBoundary)
            {
                rs.Write(lastboundarybytes, 0, lastboundarybytes.Length);
            }
        }

        /// <summary>
        /// Appends one file part: delimiter, a header with the field name, sent file name and
        /// content type, then the file read from its path. The closing delimiter is added only when
        /// addLastBoundary is true.
        /// </summary>
        private static void addFileToStream(ref Stream rs, String file, String fileName, String paramName, String contentType, Byte[] boundarybytes, Byte[] lastboundarybytes, Boolean addLastBoundary)
        {
            rs.Write(boundarybytes, 0, boundarybytes.Length);
            String headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\";" + vbCr + vbLf + "Content-Type: {2}" + vbCr + vbLf + vbCr + vbLf;
            String header = string.Format(headerTemplate, paramName, fileName, contentType);
            Byte[] headerbytes = Encoding.UTF8.GetBytes(header);
            rs.Write(headerbytes, 0, headerbytes.Length);
            var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
            var buffer = new Byte[4095];
            int bytesRead = 0;
            while (InlineAssignHelper(ref bytesRead, fileStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                rs.Write(buffer, 0, bytesRead);
            }
            fileStream.Close();
            if (addLastBoundary)
            {
                rs.Write(lastboundarybytes, 0, lastboundarybytes.Length);
            }
        }
        #endregion
    }
}
