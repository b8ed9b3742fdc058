/*
 * Answers one HTTP request on a socket that has already been accepted, by mapping the request path
 * to a file under a root folder and writing that file back. HandleConnection reads the request
 * once, checks for a GET line, splits out the directory and file name, falls back to the default
 * page when the path ends in a slash, and maps the extension to a MIME type. It then writes a
 * header and a body through SendHeader and SendToBrowser and closes the socket. Each instance
 * handles a single connection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.IO;


namespace garviNo.Flow.Services
{
    public class HTTPServer
    {
        private string sMyWebServerRoot;
        private Socket mySocket;

        private string _DefaultPage;
        private static Dictionary<string, int> jr;

        /// <summary>
        /// The root is normalized by stripping one trailing separator and appending one, so on
        /// Windows "C:\web\" and "C:\web" both become "C:\web\".
        /// </summary>
        public HTTPServer(Socket s, string Location, string DefaultPage)
        {
            mySocket = s;
            string ss = Location.Substring(Location.Length - 1);
            if (ss == Path.DirectorySeparatorChar.ToString())
                Location = Location.Substring(0, Location.Length - 1);

            sMyWebServerRoot = Location + Path.DirectorySeparatorChar;
            _DefaultPage = DefaultPage;

        }

        /// <summary>
        /// The extension is lowercased, so ".PNG" matches. Any extension not listed returns an
        /// empty string, and HandleConnection then closes the socket without sending a response.
        /// </summary>
        public string GetMimeType(string filename)
        {
            string ext = Path.GetExtension(filename);
            ext = ext.ToLower();

            switch (ext)
            {
                case ".htm":
                    return "text/html";
                case ".js":
                    return "text/html";
                case ".html":
                    return "text/html";
                case ".txt":
                    return "text/html";
                case ".jpg":
                    return "image/jpeg";
                case ".jpeg":
                    return "image/jpeg";
                case ".png":
                    return "image/png";
                case ".gif":
                    return "image/gif";
                case ".xml":
                    return "text/xml";
                default:
                    return String.Empty;
            }
        }

        public void HandleConnection()
        {
            int iStartPos = 0;
            string sRequest, sRequestedFile, sErrorMessage, sPhysicalFilePath;
            Byte[] bReceive = new Byte[1024];
            // The request line is looked for only within this single read of up to 1024 bytes.
            int i0 = mySocket.Receive(bReceive, bReceive.Length, 0);
            string sBuffer = Encoding.ASCII.GetString(bReceive);

            // The search starts at index 1 and looks for the version token, as in "GET /a/b.png
            // HTTP/1.1". If the token is absent, the method answers 500 and closes the socket.
            iStartPos = sBuffer.IndexOf("HTTP", 1);

            if (iStartPos == -1)
            {
                sErrorMessage = "<h2>Flow 2 local http server</h2>";
                sErrorMessage += "<br>No default page was found.";

                SendHeader("HTTP/1.1", String.Empty, sErrorMessage.Length, " 500 Bad request");
                SendToBrowser(sErrorMessage);

                mySocket.Close();
                return;
            }

            // Eight characters take the whole token, for example "HTTP/1.1".
            string sHttpVersion = sBuffer.Substring(iStartPos, 8);

            //only get is permited at the moment.
            if (sBuffer.ToLower().Substring(0, 3) != "get")
            {
                mySocket.Close();
                return;
            }

            // This takes the text before the space that precedes the version, giving "GET
            // /a/b.png".
            sRequest = sBuffer.Substring(0, iStartPos - 1);
            sRequest.Replace("\\\\", "/");

            // A path with no dot after position 0 is treated as a directory. For example, "GET
            // /docs" becomes "GET /docs/", which leaves the file name empty and leads to the
            // default page.
            if ((sRequest.IndexOf(".") < 1) && (!sRequest.EndsWith("/")))
                sRequest += "/";

            // The file name is everything after the last slash, so "GET /a/b.png" gives "b.png".
            iStartPos = sRequest.LastIndexOf("/") + 1;
            sRequestedFile = sRequest.Substring(iStartPos);

            // The directory starts at the first slash, index 4 after "GET ". A length of
            // LastIndexOf - 3 keeps the last slash: for "GET /a/b.png" that is 6 - 3 = 3
            // characters, giving "/a/".
            string sDirName = sRequest.Substring(sRequest.IndexOf("/"), sRequest.LastIndexOf("/") - 3);

            //see where is the root directory
            String sLocalDir = sMyWebServerRoot;

            // If the default page is missing at the root, the client gets a 404 with a setup hint.
            // In a subdirectory the method continues and reaches the general 404 check below.
            if (sRequestedFile.Length == 0)
            {
                sRequestedFile = _DefaultPage;
                sPhysicalFilePath = sLocalDir + sDirName + sRequestedFile;

                if (!File.Exists(sPhysicalFilePath))
                {
                    if (sDirName == String.Empty || sDirName == "/")
                    {
                        sErrorMessage = "<h2>Flow 2 local http server</h2>";
                        sErrorMessage += "<br>No default page was found.";
                        sErrorMessage += "<BR><BR>Edit Config.ini and setup the default web path and default page.</H2>";

                        SendHeader(sHttpVersion, String.Empty, sErrorMessage.Length, " 404 Not Found");
                        SendToBrowser(sErrorMessage);

                        mySocket.Close();
                        return;
                    }
                }
            }
            string sMimeType = GetMimeType(sRequestedFile);
            if (sMimeType == String.Empty)
            {
                mySocket.Close();
                return;
            }
            // The root ends in a separator and the directory begins with "/". The joined path is
            // compared only after Path.GetFullPath resolves it in IsUnderRoot.
            sPhysicalFilePath = sLocalDir + sDirName + sRequestedFile;

            // A path that resolves outside the root, for example through ".." segments, gets the
            // same 404 as a missing file.
            if (!IsUnderRoot(sPhysicalFilePath) || !File.Exists(sPhysicalFilePath))
            {
                sErrorMessage = "<H2>404 Error! File Does Not Exist...</H2>";

                SendHeader(sHttpVersion, String.Empty, sErrorMessage.Length, " 404 Not Found");
                SendToBrowser(sErrorMessage);
            }
            else
            {
                FileStream fs = new FileStream(sPhysicalFilePath, FileMode.Open,
                                               FileAccess.Read, FileShare.Read);
                BinaryReader reader = new BinaryReader(fs);
                Byte[] bytes;
                // The whole file is read into memory, and Int32.Parse limits files to under 2 GB.
                bytes = reader.ReadBytes(Int32.Parse(fs.Length.ToString()));

                // The Content-Length value is the file length, the same count as the bytes read
                // above.
                int total = int.Parse(fs.Length.ToString());
                reader.Close();
                fs.Close();

                SendHeader(sHttpVersion, sMimeType, total, " 200 OK");
                SendToBrowser(bytes);
            }

            mySocket.Close();
        }

        /// <summary>
        /// Both paths are made absolute and compared as a case-insensitive prefix. The root keeps
        /// its trailing separator, so "C:\web2\x" does not match "C:\web\". Any exception from
        /// GetFullPath counts as outside the root.
        /// </summary>
        private bool IsUnderRoot(string sPath)
        {
            try
            {
                string sRoot = Path.GetFullPath(sMyWebServerRoot);
                string sFull = Path.GetFullPath(sPath);
                return sFull.StartsWith(sRoot, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The status code is passed with a leading space, so "HTTP/1.1" + " 200 OK" forms the
        /// status line. Each header line ends in CRLF, and an extra CRLF ends the header block.
        /// </summary>
        private void SendHeader(string sHttpVersion, string sMIMEHeader, int iTotBytes, string sStatusCode)
        {

            // if Mime type is not provided set default to text/html
            string sBuffer = String.Empty;
            if (sMIMEHeader.Length == 0)
            {
                sMIMEHeader = "text/html";  // Default Mime Type is text/html
            }

            sBuffer = sBuffer + sHttpVersion + sStatusCode + "\r\n";
            sBuffer += "Server: VB.net WebServer\r\n";
            sBuffer = sBuffer + "Content-Type: " + sMIMEHeader + "\r\n";
            sBuffer += "Accept-Ranges: bytes\r\n";
            sBuffer = sBuffer + "Content-Length: " + iTotBytes + "\r\n\r\n";

            Byte[] bSendData = Encoding.ASCII.GetBytes(sBuffer);
            SendToBrowser(bSendData);

        }


        private void SendToBrowser(String sData)
        {
            SendToBrowser(Encoding.ASCII.GetBytes(sData));
        }

        /// <summary>
        /// Data is sent only while the socket reports it is connected, and send exceptions are
        /// swallowed. This lets HandleConnection still reach its Close call after a client drops.
        /// </summary>
        private void SendToBrowser(Byte[] bSendData)
        {
            try
            {
                if (mySocket.Connected)
                {
                    int i1 = mySocket.Send(bSendData, bSendData.Length, 0);
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
