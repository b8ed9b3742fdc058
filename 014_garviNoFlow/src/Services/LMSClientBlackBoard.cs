/*
 * Acts as the Flow client's HTTP link to a Blackboard-hosted plugin: it logs in with a form post,
 * fetches courses, groups and users, and uploads session grades, HTML reports and participant
 * device mappings. Every request shares one CookieContainer, so cookies set by the login reply
 * travel with all later calls, and login has to run before the fetch and upload methods. All
 * endpoint URLs come from getBaseURL, which finds the plugin's web path from the server's root
 * page once per server URL and caches it. Uploads turn the session into XML strings, post them in
 * fixed-size chunks, and reduce the plain-text reply to 0, -1 or -2 by searching it for marker
 * substrings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow.Services;
using garviNo.FlowUtils.Services;
using FlowDomain;

namespace garviNo.Flow.Services
{
    /// <summary>
    /// Blackboard implementation of ILMSClient. Five members (getLMSClasspacks,
    /// allowsParticipantDeviceUpdate, getGroups, getClassPacks and getLMSCourses) throw
    /// NotSupportedException, so callers that work with several LMS clients must not call them on
    /// this one.
    /// </summary>
    public class LMSClientBlackBoard : ILMSClient
    {
        /// <summary>
        /// Set only from the constructor argument and returned by getserverType; getServerType
        /// ignores it and returns a fixed value.
        /// </summary>
        private LMSClientType serverType;
        private CookieCollection _cookies;
        /// <summary>
        /// Created once, when the type is first used, from the Flow.lstrings resources of the
        /// assembly loaded by the name Flow. If that load fails, the type initializer throws and
        /// every later use of the class fails with it. Only getSimpleHTMLReport reads these
        /// strings.
        /// </summary>
        private static System.Resources.ResourceManager rm = new System.Resources.ResourceManager("Flow.lstrings", System.Reflection.Assembly.Load("Flow"));
        /// <summary>
        /// Line-break pieces used to assemble multipart boundaries, part headers and trailers; the
        /// multipart methods here join them as CR followed by LF.
        /// </summary>
        public static string vbCr = "\r";
        public static string vbLf = "\n";
        public static string vbCrLf = "\r\n";
        private List<LMSCourse> _courses;
        private List<LMSGroup> _groups;
        /// <summary>
        /// Replaced by loadCourses after each successful course fetch; class packs are parsed from
        /// the same reply as the courses.
        /// </summary>
        private List<LMSClassPack> _classpacks;
        public override System.Collections.Generic.List<LMSCourse> Courses { get; set; }
        public override System.Collections.Generic.List<LMSGroup> Groups { get; set; }
        public override System.Collections.Generic.List<LMSClassPack> ClassPacks { get; set; }
        /// <summary>
        /// Hold the course and group ids of the most recent getLMSUsers call.
        /// </summary>
        private string currentCourseId;
        private string currentGroupId;
        /// <summary>
        /// Result of the last getLMSUsers call, which getLMSUser searches. It becomes null when
        /// that load fails, and getLMSUser then finds nothing.
        /// </summary>
        private List<LMSUser> _users;
        public override List<LMSUser> Users { get; set; }
        /// <summary>
        /// Assigned at the start of login, before any request, so it holds the last attempted name
        /// even when that login fails.
        /// </summary>
        private string _loggedUserName;
        public override string ServerURL { get; set; }
        /// <summary>
        /// Root URL that plugin discovery and every endpoint URL start from. getLMSBaseUrl and
        /// setLMSBaseUrl read and write this field, not the ServerURL property above.
        /// </summary>
        private string serverURL = "http://localhost:8080/";
        /// <summary>
        /// Cache for getBaseURL: lastBBURL holds the plugin path found for lastServerURL, and a
        /// serverURL that differs from lastServerURL causes a new lookup.
        /// </summary>
        private string lastServerURL;
        private string lastBBURL;
        /// <summary>
        /// One container for all requests, so cookies stored from the login reply are sent again
        /// with every fetch and upload that follows.
        /// </summary>
        private CookieContainer _cookiesContainer = new CookieContainer();
        /// <summary>
        /// True only after a login that neither threw nor got a response-error marker; failed
        /// logins and disconnect set it back to false.
        /// </summary>
        private bool _isConnected;

        public LMSClientBlackBoard(int serverType)
        {
            // The integer is cast to the enum with no range check, so any value is accepted and
            // getserverType returns it as is.
            this.serverType = (LMSClientType)serverType;
        }

        /// <summary>
        /// Endpoint getters append a page name to the discovered base URL. They are typed object,
        /// so callers use ToString or string concatenation to get the URL.
        /// </summary>
        public object getCoursesURL()
        {
            return getBaseURL() + @"extcourses.jsp";
        }

        public object getUsersURL()
        {
            return getBaseURL() + @"extstudents.jsp";
        }

        public object getGroupsURL()
        {
            return getBaseURL() + @"extgroups.jsp";
        }

        /// <summary>
        /// Resolves the plugin's web path. When serverURL changes, it starts from a default path
        /// and searches the text returned by getURLContent(serverURL) for the plugin prefix, taking
        /// everything up to the next quote followed by a comma. Example: a page containing
        /// "/webapps/eI-flow-X", yields /webapps/eI-flow-X/. A match at index 0, or no quote-comma
        /// pair after the match, keeps the default. The result is reused until serverURL changes.
        /// </summary>
        public string getBaseURL()
        {
            if (serverURL != lastServerURL)
            {
                // Default path, kept whenever the page text gives no usable match.
                lastBBURL = @"/webapps/eI-flow-BBLEARN/";
                string sContent = AlraNia.A2AUtils.getURLContent(serverURL);
                int pos = sContent.IndexOf("/webapps/eI-flow-");
                if (pos > 0)
                {
                    // The search for the closing quote-comma starts at the match, so the captured
                    // path cannot begin before the prefix.
                    int endpos = sContent.IndexOf("\",", pos);
                    if (endpos > pos)
                    {
                        lastBBURL = sContent.Substring(pos, endpos - pos) + "/";
                    }
                }

                // Recorded only after the lookup finishes. If getURLContent throws, this line is
                // skipped, the exception reaches the caller of the URL getter, and the next call
                // tries the lookup again.
                lastServerURL = serverURL;
            }

            // The two parts are joined with no separator added or removed.
            return serverURL + lastBBURL;
        }

        public LMSClientType getserverType()
        {
            return serverType;
        }

        private LMSClientType LmsClientType()
        {
            return getserverType();
        }

        /// <summary>
        /// Clears the connection flag and the current session's LMS course through the session
        /// controller. The cookie container keeps its cookies.
        /// </summary>
        public override void disconnect()
        {
            _isConnected = false;
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse = null;
        }

        public override string getLoggedUserName()
        {
            return _loggedUserName;
        }

        public override List<LMSClassPack> getLMSClasspacks()
        {
            throw new NotSupportedException();
        }

        public override bool isConnected()
        {
            return _isConnected;
        }

        public override bool allowsParticipantDeviceUpdate()
        {
            throw new NotSupportedException();
        }

        public override string getLMSBaseUrl()
        {
            return serverURL;
        }

        public override void setLMSBaseUrl(string serverUrl)
        {
            serverURL = serverUrl;
        }

        /// <summary>
        /// Posts the user name and password as a UTF-8 form body to the extauth page. It returns
        /// false if the reply text contains response-error or if any step throws, in which case the
        /// message is logged. Otherwise it logs the status, the reply and each cookie's attributes
        /// and returns true. Because the request uses the shared container, cookies from the reply
        /// are stored there for later requests.
        /// </summary>
        public override bool login(string userName, string passWord)
        {
            Encoding encoding = Encoding.UTF8;
            _loggedUserName = userName;
            try
            {
                HttpWebRequest webRequest = null;
                // getLoginURL can trigger base-path discovery, so on the first login against a
                // server this makes an extra request before the login post.
                webRequest = (HttpWebRequest)WebRequest.Create(getLoginURL());
                webRequest.CookieContainer = _cookiesContainer;
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
                // Both values go through escapeForURI, so an ampersand or equals sign inside them
                // is percent-encoded and cannot split the form fields.
                string loginData = "un=" + escapeForURI(userName) + "&ps=" + escapeForURI(passWord);
                byte[] loginBuffer = System.Text.Encoding.UTF8.GetBytes(loginData);
                webRequest.ContentLength = loginBuffer.Length;
                using (Stream loginStream = webRequest.GetRequestStream())
                {
                    loginStream.Write(loginBuffer, 0, loginBuffer.Length);
                }

                var webResponse = (HttpWebResponse)webRequest.GetResponse();
                var respStream = new StreamReader(webResponse.GetResponseStream(), encoding);
                string sResponse = respStream.ReadToEnd();
                sResponse = sResponse.Trim();
                // A failed login is detected from the body text, not the status. The test is > -1,
                // so the marker counts anywhere in the reply, including at its start.
                if (sResponse.IndexOf("response-error") > -1)
                {
                    webResponse.Close();
                    _isConnected = false;
                    return false;
                }

                AlraNia.LogMgr.log(GetType().ToString(), "Login: " + webResponse.StatusCode + sResponse);
                foreach (Cookie cook in webResponse.Cookies)
                {
                    AlraNia.LogMgr.log(GetType().ToString(), "Cookie:");
                    // The cookie value is written as *** here and in the String line below, so the
                    // log holds only the cookie's name and metadata.
                    AlraNia.LogMgr.log(GetType().ToString(), string.Format("{0} = {1}", cook.Name, "***"));
                    AlraNia.LogMgr.log(GetType().ToString(), string.Format("Domain: {0}", cook.Domain));
                    AlraNia.LogMgr.log(GetType().ToString(), string.Format("Path: {0}", cook.Path));
                    AlraNia.LogMgr.log(GetType().ToString(), string.Format("Port: {0}", cook.Port));
                    AlraNia.LogMgr.log(GetType().ToString(), string.Format("Secure: {0}", cook.Secure));
                    AlraNia.LogMgr.log(GetType().ToString(), string.Format("When issued: {0}", cook.TimeStamp));
                    AlraNia.LogMgr.log(GetType().ToString(), string.Format("Expires: {0} (expired? {1})", cook.Expires, cook.Expired));
                    AlraNia.LogMgr.log(GetType().ToString(), string.Format("Don't save: {0}", cook.Discard));
                    AlraNia.LogMgr.log(GetType().ToString(), string.Format("Comment: {0}", cook.Comment));
                    AlraNia.LogMgr.log(GetType().ToString(), string.Format("Uri for comments: {0}", cook.CommentUri));
                    AlraNia.LogMgr.log(GetType().ToString(), string.Format("Version: RFC {0}", cook.Version == 1 ? "2109" : "2965"));
                    AlraNia.LogMgr.log(GetType().ToString(), string.Format("String: {0}={1}", cook.Name, "***"));
                }

                webResponse.Close();
                respStream.Close();
            }
            catch (Exception ex)
            {
                // HTTP error statuses surface as exceptions from GetResponse and end here along
                // with network and stream failures. They are reported only through the log and the
                // false result.
                AlraNia.LogMgr.log(GetType().ToString(), ex.Message);
                _isConnected = false;
                return false;
            }

            // Reached only when the reply had no error marker and nothing threw.
            _isConnected = true;
            return true;
        }

        /// <summary>
        /// GETs the course page with the session cookies and parses both courses and class packs
        /// from that one reply. On any exception it logs the message and returns null, unlike
        /// loadGroups, which returns an empty list, so callers of getCourses need a null check.
        /// </summary>
        private List<LMSCourse> loadCourses()
        {
            Encoding encoding = Encoding.UTF8;
            var courses = new List<LMSCourse>();
            var classpacks = new List<LMSClassPack>();
            try
            {
                HttpWebRequest webRequest = null;
                webRequest = (HttpWebRequest)WebRequest.Create(getCoursesURL().ToString());
                webRequest.CookieContainer = _cookiesContainer;
                var webResponse = (HttpWebResponse)webRequest.GetResponse();
                // Replaces the response's cookie collection with the cookies the container holds
                // for this URI; the container itself is not changed.
                webResponse.Cookies = webRequest.CookieContainer.GetCookies(webRequest.RequestUri);
                var respStream = new StreamReader(webResponse.GetResponseStream(), encoding);
                string sResponse = respStream.ReadToEnd();
                sResponse = sResponse.Trim();
                webResponse.Close();
                respStream.Close();
                courses.AddRange(LMSCourse.parseCourses(sResponse, serverURL));
                classpacks.AddRange(LMSClassPack.parseClasspacks(sResponse));
                // Assigned only after both parses succeed, so a failed fetch or parse leaves the
                // previous class packs in place.
                _classpacks = classpacks;
            }
            catch (Exception ex)
            {
                AlraNia.LogMgr.log(GetType().ToString(), ex.Message);
                return null;
            }

            return courses;
        }

        /// <summary>
        /// Fetches a course's users, optionally narrowed to one group, and returns null on any
        /// failure.
        /// </summary>
        private List<LMSUser> loadUsers(string idCourse, string idGroup)
        {
            Encoding encoding = Encoding.UTF8;
            var users = new List<LMSUser>();
            try
            {
                HttpWebRequest webRequest = null;
                string url = null;
                // With a group, its id is sent both as idg and as cpid; without one, idg is still
                // sent, with an empty value. Example: course C1 and group G2 give
                // ?idc=C1&idg=G2&cpid=G2, while course C1 alone gives ?idc=C1&idg=.
                if (!string.IsNullOrEmpty(idGroup))
                {
                    url = getUsersURL() + "?idc=" + idCourse + "&idg=" + idGroup + "&cpid=" + idGroup;
                }
                else
                {
                    url = getUsersURL() + "?idc=" + idCourse + "&idg=" + idGroup;
                }

                webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.CookieContainer = _cookiesContainer;
                var webResponse = (HttpWebResponse)webRequest.GetResponse();
                webResponse.Cookies = webRequest.CookieContainer.GetCookies(webRequest.RequestUri);
                var respStream = new StreamReader(webResponse.GetResponseStream(), encoding);
                string sResponse = respStream.ReadToEnd();
                sResponse = sResponse.Trim();
                webResponse.Close();
                respStream.Close();
                users.AddRange(LMSUser.parseUsers(sResponse.Trim()));
            }
            catch (Exception ex)
            {
                AlraNia.LogMgr.log(GetType().ToString(), ex.Message);
                return null;
            }

            return users;
        }

        /// <summary>
        /// GETs and parses the groups page using the session cookies. On failure it logs the
        /// message and returns the list as it stands, which is empty because the AddRange is never
        /// reached, so this method does not return null.
        /// </summary>
        public override List<LMSGroup> loadGroups(string idCourse)
        {
            Encoding encoding = Encoding.UTF8;
            var groups = new List<LMSGroup>();
            try
            {
                HttpWebRequest webRequest = null;
                webRequest = (HttpWebRequest)WebRequest.Create(getGroupsURL().ToString());
                webRequest.CookieContainer = _cookiesContainer;
                var webResponse = (HttpWebResponse)webRequest.GetResponse();
                webResponse.Cookies = webRequest.CookieContainer.GetCookies(webRequest.RequestUri);
                var respStream = new StreamReader(webResponse.GetResponseStream(), encoding);
                string sResponse = respStream.ReadToEnd();
                sResponse = sResponse.Trim();
                webResponse.Close();
                respStream.Close();
                groups.AddRange(LMSGroup.ParseGroups(sResponse.Trim(), serverURL));
            }
            catch (Exception ex)
            {
                AlraNia.LogMgr.log(GetType().ToString(), ex.Message);
            }

            return groups;
        }

        /// <summary>
        /// Loads users and keeps them for getLMSUser. The course and group ids are recorded even
        /// when the load fails and _users becomes null.
        /// </summary>
        public override List<LMSUser> getLMSUsers(string idCourse, string idGroup)
        {
            _users = loadUsers(idCourse, idGroup);
            currentCourseId = idCourse;
            currentGroupId = idGroup;
            return _users;
        }

        /// <summary>
        /// Always reports BlackBoard, whatever integer the constructor received; getserverType
        /// returns that integer's value instead.
        /// </summary>
        public override LMSClientType getServerType()
        {
            return LMSClientType.BlackBoard;
        }

        /// <summary>
        /// Linear search over the users kept by the last getLMSUsers call, comparing Id with exact,
        /// case-sensitive string equality. It returns null when nothing is loaded or no id matches,
        /// and the first match when several share an id.
        /// </summary>
        public override object getLMSUser(string studentId)
        {
            if (_users == null)
                return null;
            foreach (LMSUser o in _users)
            {
                if (o.Id == studentId)
                    return o;
            }

            return null;
        }

        /// <summary>
        /// Posts the GetEduCloudXMLGrades document as a single xmlGrades form field, writing the
        /// body in 10000-byte chunks and reporting progress through uu. The reply is classified
        /// with the same ordered marker checks as the other uploads and passed to ue, and the
        /// method returns true only for code 0. An exception is logged, skips ue and yields false.
        /// </summary>
        private bool uploadLMSGrades_Educloud(FlowDomain.FlowSession liteSession, string courseId, string description, bool saveToGradeBook, ILMSClient.UploadStart us = null, ILMSClient.UploadUpdate uu = null, ILMSClient.UploadEnd ue = null)
        {
            Encoding encoding = Encoding.UTF8;
            bool ok = false;
            try
            {
                string boundaryheader = "----------------------------";
                string boundary = boundaryheader + DateTime.Now.Ticks.ToString("x");
                var boundarybytes = System.Text.Encoding.ASCII.GetBytes(vbLf + "--" + boundary + vbLf);
                HttpWebRequest webRequest = null;
                webRequest = (HttpWebRequest)WebRequest.Create(getUploadURL());
                webRequest.CookieContainer = _cookiesContainer;
                webRequest.Method = "POST";
                webRequest.KeepAlive = true;
                webRequest.ContentType = "application/x-www-form-urlencoded";
                var sb = new StringBuilder();
                sb.Append("xmlGrades=");
                sb.Append(GetEduCloudXMLGrades(courseId, description, liteSession));
                string postData = sb.ToString();
                byte[] reqbuffer = System.Text.Encoding.UTF8.GetBytes(postData);
                // Sets the body length before the request stream is opened, which HttpWebRequest
                // requires.
                webRequest.ContentLength = reqbuffer.Length;
                webRequest.ContentLength = reqbuffer.Length;
                AlraNia.LogMgr.log(GetType().ToString(), "UploadLMSGrades -> requestLength:" + reqbuffer.Length);
                var postDataStream = webRequest.GetRequestStream();
                var chunkSize = 10000;
                var chunkNumber = 0;
                var length = reqbuffer.Length;
                var chunkLength = 0;
                var maxLength = 0;
                webRequest.AllowWriteStreamBuffering = false;
                var first = true;
                // The start callback fires once, before the first chunk is written.
                if (us != null)
                    us.Invoke();
                // Writes reqbuffer in chunks. The first flag forces one pass even for an empty or
                // short buffer, and the final chunk takes all remaining bytes, so it can be up to
                // twice chunkSize. Example: a length of 25000 writes 10000 bytes at offset 0, then
                // 15000 at offset 10000, and stops because 30000 is not below 25000.
                while ((chunkNumber + 1) * chunkSize < length | first == true)
                {
                    first = false;
                    // A full chunk is taken only while more than two chunks' worth of bytes remain
                    // from the current offset; otherwise the rest of the buffer goes out in one
                    // write.
                    if ((chunkNumber + 2) * chunkSize < length)
                    {
                        chunkLength = chunkSize;
                    }
                    else
                    {
                        chunkLength = length - chunkNumber * chunkSize;
                    }

                    postDataStream.Write(reqbuffer, chunkNumber * chunkSize, chunkLength);
                    maxLength += chunkLength;
                    chunkNumber++;
                    if (uu != null)
                    {
                        // Bodies shorter than one chunk report 100 at once. Longer ones report 100
                        // times the chunks written, divided by the whole chunks in the length,
                        // using integer division. Example: 25000 bytes has 2 whole chunks, so it
                        // reports 50 and then 100.
                        if (length < chunkSize)
                            uu.Invoke(100);
                        else
                            uu.Invoke(100 * chunkNumber / (length / chunkSize));
                    }
                }

                postDataStream.Close();
                var webResponse = (HttpWebResponse)webRequest.GetResponse();
                webResponse.Cookies = webRequest.CookieContainer.GetCookies(webRequest.RequestUri);
                var respRead = new StreamReader(webResponse.GetResponseStream(), encoding);
                string line = respRead.ReadToEnd();
                line = line.Trim();
                AlraNia.LogMgr.log(GetType().ToString(), "Uploadgrades (" + DateTime.Now + "): " + webResponse.StatusCode + line);
                int lRet = -1;
                // The code starts at -1. rs-ok or the text 200 sets it to 0, and rs-error then
                // overrides it: -2 if the reply also mentions username, otherwise -1. Because the
                // checks run in this order, a reply holding both rs-ok and rs-error ends as an
                // error. Matching uses the lower-cased reply with > 0, so a marker at index 0 is
                // not counted.
                if (!string.IsNullOrEmpty(line) & line.ToLower().IndexOf("rs-ok") > 0)
                    lRet = 0;
                if (!string.IsNullOrEmpty(line) & line.ToLower().IndexOf("200") > 0)
                    lRet = 0;
                if (!string.IsNullOrEmpty(line) & line.ToLower().IndexOf("rs-error") > 0)
                {
                    if (line.ToLower().IndexOf("username") > 0)
                        lRet = -2;
                    else
                    {
                        lRet = -1;
                    }
                }

                if (ue != null)
                    ue.Invoke(lRet, line);
                webResponse.Close();
                respRead.Close();
                ok = lRet == 0 ? true : false;
            }
            catch (Exception ex)
            {
                AlraNia.LogMgr.log(GetType().ToString(), ex.Message);
            }

            return ok;
        }

        /// <summary>
        /// Builds a multipart body in memory, with fields xmlgrades and courseId plus an HTML
        /// session report as the file part userfile, then posts it in 10000-byte chunks. The XML
        /// comes from getXMLMoodleGrades. The report is first written to a randomly named .html
        /// file in the temp folder and then read back. us fires twice, before assembly and again
        /// before sending. uu gets file progress from 10 to 90, followed by send progress. Returns
        /// true only when the reply classifies as 0.
        /// </summary>
        private bool uploadLMSGrades_Blackboard(FlowDomain.FlowSession liteSession, string courseId, string description, bool saveToGradeBook, ILMSClient.UploadStart us = null, ILMSClient.UploadUpdate uu = null, ILMSClient.UploadEnd ue = null, bool personalReports = true, bool images = true)
        {
            Encoding encoding = Encoding.UTF8;
            bool success = false;
            var rand = new Random();
            string sessionId;
            // A random number from 1000000 up to, but not including, 99999999, passed as the last
            // argument of getXMLMoodleGrades, whose parameter there is frKy; string.Empty goes in
            // as its sessionId.
            sessionId = rand.Next(1000000, 99999999).ToString();
            try
            {
                string fileContent = getXMLMoodleGrades(liteSession, courseId, string.Empty, description, sessionId);
                var nvc = new System.Collections.Specialized.NameValueCollection();
                nvc.Add("xmlgrades", fileContent);
                nvc.Add("courseId", courseId);

                // Guardar HTML de resultados en un fichero temporal
                string tempName = Path.Combine(FlowBaseConfig.temp_folder, Path.GetRandomFileName()) + ".html";
                var tempFileWriter = new StreamWriter(tempName, true);
                // The report embeds its images in the file and uses the jQuery menu. The
                // personalReports and images flags are passed straight through to the report
                // builder.
                tempFileWriter.Write(ExportManager.GetSessionHtmlReport(liteSession, ExportManager.HTMLType.FILE_EMBEDDED_IMAGES, ExportManager.HTMLMenuType.JQUERY, string.Empty, courseId, personalReports, images));
                tempFileWriter.Flush();
                tempFileWriter.Close();
                string pageResponse = string.Empty;
                string pageUrl = getUploadURL();
                string SrvResponse = string.Empty;
                string file = tempName;
                string fileparam = "userfile";
                string contentType = "text/html";
                string filename = description + ".html";
                string boundaryheader = "---------------------------";
                // The boundary is a run of dashes followed by the current tick count in
                // hexadecimal, so it changes from one call to the next.
                string boundary = boundaryheader + DateTime.Now.Ticks.ToString("x");
                // CRLF, two dashes, the boundary and CRLF. The same bytes open each field part and
                // the file part.
                var boundarybytes = System.Text.Encoding.ASCII.GetBytes(vbCr + vbLf + "--" + boundary + vbCr + vbLf);
                var webRequest = (HttpWebRequest)WebRequest.Create(pageUrl);
                webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                webRequest.Method = "POST";
                webRequest.KeepAlive = true;
                webRequest.Credentials = CredentialCache.DefaultCredentials;
                webRequest.CookieContainer = _cookiesContainer;
                // The body is built in memory first so its exact size can be set as ContentLength
                // before sending.
                Stream requestStream = new MemoryStream();
                if (us != null)
                    us.Invoke();
                string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"" + vbCr + vbLf + vbCr + vbLf + "{1}";
                // Each field part is the opening boundary, a form-data header naming the key, a
                // blank line and the value encoded as UTF-8.
                foreach (string key in nvc.Keys)
                {
                    requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                    string formitem = string.Format(formdataTemplate, key, nvc[key]);
                    byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                    requestStream.Write(formitembytes, 0, formitembytes.Length);
                }

                if (file != null)
                {
                    requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                    // The file part declares text/html with a UTF-8 charset and uses the
                    // description plus .html as its file name.
                    string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + vbCr + vbLf + "Content-Type: {2}; charset=UTF-8" + vbCr + vbLf + vbCr + vbLf;
                    string header = string.Format(headerTemplate, fileparam, filename, contentType);
                    byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                    requestStream.Write(headerbytes, 0, headerbytes.Length);
                    var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
                    byte[] buffer = new byte[4096];
                    int bytesRead = 0;
                    // totalChunkFile is the number of whole 4096-byte blocks plus one, and
                    // progress is 10 + 80 * reads / total. Example: a 10000-byte file gives a
                    // total of 3 and reads of 4096, 4096 and 1808 bytes, which report 36, 63 and
                    // 90.
                    var totalChunkFile = (int)(1 + fileStream.Length / 4096L);
                    int ichunk = 0;
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        requestStream.Write(buffer, 0, bytesRead);
                        ichunk++;
                        if (uu != null)
                            uu.Invoke(10 + 80 * ichunk / totalChunkFile);
                    }

                    fileStream.Close();
                }

                // The closing boundary, with two trailing dashes, ends the multipart body.
                byte[] trailer = System.Text.Encoding.ASCII.GetBytes(vbCr + vbLf + "--" + boundary + "--" + vbCr + vbLf);
                requestStream.Write(trailer, 0, trailer.Length);
                WebResponse webResponse = null;
                try
                {
                    // Copies the whole memory stream into an array after rewinding it; that
                    // array's length becomes ContentLength.
                    byte[] buffer2 = new byte[requestStream.Length];
                    requestStream.Position = 0L;
                    requestStream.Read(buffer2, 0, buffer2.Length);
                    requestStream.Close();
                    webRequest.ContentLength = buffer2.Length;
                    AlraNia.LogMgr.log(GetType().ToString(), "UploadLMSGrades -> requestLength:" + buffer2.Length);
                    Stream postDataStream = webRequest.GetRequestStream();
                    var chunkSize = 10000;
                    var chunkNumber = 0;
                    var length = buffer2.Length;
                    var chunkLength = 0;
                    var maxLength = 0;
                    webRequest.AllowWriteStreamBuffering = false;
                    var first = true;
                    if (us != null)
                        us.Invoke();
                    // Uses the same chunk sizing as the Educloud upload, written as a do-while so
                    // at least one write happens. Bodies no longer than one chunk report 90;
                    // longer ones report 100 times the chunks written, divided by the whole chunks
                    // in the length.
                    do
                    {
                        first = false;
                        if ((chunkNumber + 2) * chunkSize < length)
                        {
                            chunkLength = chunkSize;
                        }
                        else
                        {
                            chunkLength = length - chunkNumber * chunkSize;
                        }

                        postDataStream.Write(buffer2, chunkNumber * chunkSize, chunkLength);
                        maxLength += chunkLength;
                        chunkNumber++;
                        if (uu != null)
                        {
                            if (length > chunkSize)
                                uu.Invoke(100 * chunkNumber / (length / chunkSize));
                            else
                            {
                                uu.Invoke(90);
                            }
                        }
                    }
                    while ((chunkNumber + 1) * chunkSize < length | first == true);
                    postDataStream.Close();
                    var webResponse2 = (HttpWebResponse)webRequest.GetResponse();
                    webResponse2.Cookies = webRequest.CookieContainer.GetCookies(webRequest.RequestUri);
                    var respRead = new StreamReader(webResponse2.GetResponseStream(), encoding);
                    SrvResponse = respRead.ReadToEnd();
                    SrvResponse = SrvResponse.Trim();
                }
                catch (Exception ex)
                {
                    if (webResponse != null)
                    {
                        webResponse.Close();
                        webResponse = null;
                    }
                }
                finally
                {
                    webRequest = null;
                }

                pageResponse = SrvResponse;
                AlraNia.LogMgr.log(GetType().ToString(), "Uploadgrades (" + DateTime.Now + "): " + pageResponse);
                // Same ordered marker checks as the Educloud upload: rs-ok or 200 gives 0, and
                // rs-error overrides with -2 or -1.
                int lRet = -1;
                if (!string.IsNullOrEmpty(pageResponse) & pageResponse.ToLower().IndexOf("rs-ok") > 0)
                    lRet = 0;
                if (!string.IsNullOrEmpty(pageResponse) & pageResponse.ToLower().IndexOf("200") > 0)
                    lRet = 0;
                if (!string.IsNullOrEmpty(pageResponse) & pageResponse.ToLower().IndexOf("rs-error") > 0)
                {
                    if (pageResponse.ToLower().IndexOf("username") > 0)
                        lRet = -2;
                    else
                    {
                        lRet = -1;
                    }
                }

                if (ue != null)
                    ue.Invoke(lRet, pageResponse);
                success = lRet == 0 ? true : false;
            }
            catch (Exception ex)
            {
                AlraNia.LogMgr.log(GetType().ToString(), ex.Message);
            }

            return success;
        }

        /// <summary>
        /// Public entry point that uploadResults uses; it always takes the multipart Blackboard
        /// path.
        /// </summary>
        public bool uploadLMSGrades(FlowDomain.FlowSession liteSession, string courseId, string description, bool saveToGradeBook, ILMSClient.UploadStart us = null, ILMSClient.UploadUpdate uu = null, ILMSClient.UploadEnd ue = null, bool personalReports = true, bool images = true)
        {
            return uploadLMSGrades_Blackboard(liteSession, courseId, description, saveToGradeBook, us, uu, ue, personalReports, images);
        }

        /// <summary>
        /// Sends each participant's LMS user id paired with its device id. On success it returns
        /// how many pairs were sent. It returns 0, without any request, when no participant has an
        /// LMS user id; -2 for an rs-error reply mentioning username; and -1 for any other reply or
        /// failure. Example: three participants, two of them with LMS ids, give a count of 2 and
        /// return 2 after an rs-ok reply.
        /// </summary>
        public override int updateParticipantDevice(string courseId, List<FlowDomain.FlowParticipant> users)
        {
            var count = 0;
            string xmlContent = "<ecws-update-devices>";
            xmlContent += "<rosterid>" + courseId + "</rosterid>";
            xmlContent += "<devices>";
            foreach (FlowDomain.FlowParticipant fp in users)
            {
                // Participants without an LMS user id are left out of both the XML and the count.
                if (!string.IsNullOrEmpty(fp.getStudent().LmsUserId))
                {
                    xmlContent += "<device>";
                    xmlContent += "<uid>" + fp.getStudent().LmsUserId + "</uid>";
                    xmlContent += "<did>" + fp.getStudent().DeviceId + "</did>";
                    xmlContent += "</device>";
                    count += 1;
                }
            }

            xmlContent += "</devices></ecws-update-devices>";
            // The XML is fully built before this check, but nothing is sent when it holds no
            // device entries.
            if (count == 0)
                return 0;
            Encoding encoding = Encoding.UTF8;
            int ok = -1;
            try
            {
                HttpWebRequest webRequest = null;
                webRequest = (HttpWebRequest)WebRequest.Create(getUpdateDevicesURL());
                webRequest.CookieContainer = _cookiesContainer;
                webRequest.Method = "POST";
                webRequest.KeepAlive = true;
                webRequest.ContentType = "application/x-www-form-urlencoded";
                var sb = new StringBuilder();
                sb.Append("xmlContent=");
                sb.Append(xmlContent);
                string postData = sb.ToString();
                byte[] reqbuffer = System.Text.Encoding.UTF8.GetBytes(postData);
                webRequest.ContentLength = reqbuffer.Length;
                Stream postDataStream = webRequest.GetRequestStream();
                // Same chunk loop as the uploads, with 15240-byte chunks and no progress
                // callbacks.
                var chunkSize = 15240;
                var chunkNumber = 0;
                var length = reqbuffer.Length;
                var chunkLength = 0;
                var maxLength = 0;
                webRequest.AllowWriteStreamBuffering = false;
                var first = true;
                while ((chunkNumber + 1) * chunkSize < length | first == true)
                {
                    first = false;
                    if ((chunkNumber + 2) * chunkSize < length)
                    {
                        chunkLength = chunkSize;
                    }
                    else
                    {
                        chunkLength = length - chunkNumber * chunkSize;
                    }

                    postDataStream.Write(reqbuffer, chunkNumber * chunkSize, chunkLength);
                    maxLength += chunkLength;
                    chunkNumber++;
                }

                postDataStream.Close();
                var webResponse = (HttpWebResponse)webRequest.GetResponse();
                webResponse.Cookies = webRequest.CookieContainer.GetCookies(webRequest.RequestUri);
                var respRead = new StreamReader(webResponse.GetResponseStream(), encoding);
                string line = respRead.ReadToEnd();
                line = line.Trim();
                AlraNia.LogMgr.log(GetType().ToString(), "Update devices (" + DateTime.Now + "): " + webResponse.StatusCode + line);
                // Same ordered marker checks as the uploads; the resulting code becomes the return
                // value unless it is 0.
                int lRet = -1;
                if (!string.IsNullOrEmpty(line) & line.ToLower().IndexOf("rs-ok") > 0)
                    lRet = 0;
                if (!string.IsNullOrEmpty(line) & line.ToLower().IndexOf("200") > 0)
                    lRet = 0;
                if (!string.IsNullOrEmpty(line) & line.ToLower().IndexOf("rs-error") > 0)
                {
                    if (line.ToLower().IndexOf("username") > 0)
                        lRet = -2;
                    else
                    {
                        lRet = -1;
                    }
                }

                webResponse.Close();
                respRead.Close();
                ok = lRet;
            }
            catch (Exception ex)
            {
                AlraNia.LogMgr.log(GetType().ToString(), ex.Message);
                ok = -1;
            }

            // A success code of 0 is replaced by the number of devices sent, so callers can tell
            // how many were updated.
            if (ok == 0)
                ok = count;
            return ok;
        }

        /// <summary>
        /// Builds the epsws grade document. It holds the course id, the encoded session info, the
        /// session max score, an empty session report and the host hardware id. After that comes
        /// one grade element per participant with an LMS user id, holding the membership id, device
        /// id, total grade and a per-student HTML report. Numbers use the invariant culture with
        /// two decimals, so 7.5 is written as 7.50 whatever the machine's locale.
        /// </summary>
        public string getXMLMoodleGrades(FlowDomain.FlowSession session, string idCourse, string sessionId, string sessionInfo, string frKy)
        {
            string fileContent = "<epsws><sessiongrades>";
            // The session average is computed once and passed to every per-student report.
            double avgGrade = ExportManager.getSessionAverageGrade(session);
            fileContent += "<courseid>" + idCourse + "</courseid>";
            fileContent += "<sinfo><![CDATA[" + VPadManager.EncodeForVpad(sessionInfo) + "]]></sinfo>";
            fileContent += "<maxgrade>" + session.GetSessionMaxScore().ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "</maxgrade>";
            fileContent += "<sreport><![CDATA[]]></sreport>";
            fileContent += "<clientid>" + FlowBaseConfig.HostHardwareId + "</clientid>";
            foreach (FlowDomain.FlowParticipant fp in session.Participants)
            {
                // Participants with no LMS user id get no grade element.
                if (!string.IsNullOrEmpty(fp.getStudent().LmsUserId))
                {
                    fileContent += "<grade><userid>" + fp.getStudent().LmsUserId + "</userid>";
                    fileContent += "<mid>" + fp.getStudent().LmsCourseMembershipId + "</mid>";
                    fileContent += "<rid>" + fp.FlowDevice.DeviceId + "</rid>";
                    fileContent += "<ugrade>" + session.GetUserTotalGrade(fp).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "</ugrade>";
                    // The report HTML goes through EncodeForVpad before it is placed inside CDATA.
                    fileContent += "<ureport><![CDATA[" + VPadManager.EncodeForVpad(ExportManager.GetStudentHTMLReport(session, fp, avgGrade)) + "]]></ureport></grade>";
                }
            }

            fileContent += "</sessiongrades></epsws>";
            return fileContent;
        }

        /// <summary>
        /// Builds an HTML summary made of a title bar with the current time, a link that opens the
        /// full report on the server for the given key, session and course, and a summary table.
        /// Then, for each question, it adds a details table, an image block from ExportManager and
        /// a table of distinct answers with vote counts. Label texts come from the rm resources.
        /// </summary>
        public string getSimpleHTMLReport(string sessionId, string courseId, FlowDomain.FlowSession session, string frKy)
        {
            var sb = new StringBuilder();
            int users = session.GetEffectiveUserCount(FlowBaseConfig.AllowAnonUsers);
            string grade;
            var avgGrade = ExportManager.getSessionAverageGrade(session);
            // Formats the average with up to two decimals in the current culture. Example: 7.456
            // becomes 7.46 and 8 becomes 8.
            grade = avgGrade.ToString("0.##");
            sb.AppendLine("<table border=0 cellpadding=0 cellspacing=0 width=641>");
            sb.AppendLine("<tr><td style=\"background:#FDC84A;\" colspan=4><FONT COLOR=\"#FFFFFF\" FONT FACE=\"Calibri, Verdana, sans-serif\" STYLE=\"font-size: 20pt\">Flow2</FONT></td></tr>");
            sb.AppendLine("<tr style=\"font-family:Calibri, Verdana, sans-serif; font-size:18px;\"><td>" + DateTime.Now + "</td></tr>");
            sb.AppendLine("</table><br>");
            // The report link is built from serverURL and the frKy, sessionId and courseId
            // arguments. The anchor below opens it with window.open in a fixed-size window named
            // rptwnd.
            string url = serverURL + "/ei-flow/extshowreport.php?rk=" + frKy + "&fsk=" + sessionId + "&id=" + courseId;
            sb.AppendLine("<a href='javascript:void(0);'  onclick=\"javascript:window." + "open('" + url + "','rptwnd',' menubar=no, toolbar=no, scrollbars=yes, width=790,height=590');\">" + rm.GetString("lms_show_teacher_full_report") + "</a>");
            sb.AppendLine("<br><br>");
            sb.AppendLine("<table border=0 cellpadding=0 cellspacing=0 width=641>");
            sb.AppendLine("<tr><td style=\"background:#3B97CF;\" colspan=4><FONT COLOR=\"#FFFFFF\" FONT FACE=\"Calibri, Verdana, sans-serif\" STYLE=\"font-size: 16pt\">" + rm.GetString("lms_w1_summary") + "</FONT></td>");
            sb.AppendLine("</tr><tr style=\"font-family:Calibri, Verdana, sans-serif;\">");
            sb.AppendLine("<td>" + rm.GetString("lms_total_students") + "</td><td>" + session.GetEffectiveUserCount(FlowBaseConfig.AllowAnonUsers) + "</td><td>" + rm.GetString("lms_max_score") + "</td><td>" + session.GetSessionMaxScore() + "</td></tr>");
            sb.AppendLine("<tr style=\"font-family:Calibri, Verdana, sans-serif;\">");
            sb.AppendLine("<td>" + rm.GetString("lms_total_questions") + "</td><td>" + session.Questions.Count + "</td><td>" + rm.GetString("lms_avg_score") + "</td><td>" + grade + "</td>");
            sb.AppendLine("</tr></table><br><br>");
            string st = null;
            string prcnt = null;
            int nq = 1;
            foreach (FlowDomain.FlowQuestion fq in session.Questions)
            {
                // The per-question average divides the cumulative grade by the number of
                // responses; a question with no responses shows 0, which avoids dividing by zero.
                if (fq.StudentResponses.Count > 0)
                {
                    double dg = fq.GetCumulativeGrade() / fq.StudentResponses.Count;
                    st = dg.ToString();
                }
                else
                {
                    st = "0";
                }

                // Share of the effective users who answered. The percent format multiplies by 100,
                // so 15 answers from 20 users shows 75 %. With no users it shows 0 %.
                if (users > 0)
                {
                    double percnt = (double)fq.StudentResponses.Count / users;
                    prcnt = percnt.ToString("#0.# %");
                }
                else
                {
                    prcnt = "0 %";
                }

                sb.AppendLine("<table border=0 cellpadding=0 cellspacing=0 width=641>");
                sb.AppendLine("<tr><td style=\"background:#B181B8;\" colspan=4><FONT COLOR=\"#FFFFFF\" FONT FACE=\"Calibri, Verdana, sans-serif\" STYLE=\"font-size: 16pt\">" + rm.GetString("lms_w1_summary") + " " + System.Convert.ToString(nq + 1) + "</FONT></td>");
                sb.AppendLine("</tr><tr style=\"font-family:Calibri, Verdana, sans-serif;\">");
                sb.AppendLine("<td>" + rm.GetString("lms_question_id") + ":</td><td>" + fq.getQuestionDefinition().ExternalId + "</td><td>" + rm.GetString("lms_question_title") + ":</td><td>" + fq.getQuestionDefinition().QuestionType + "</td></tr>");
                sb.AppendLine("<tr style=\"font-family:Calibri, Verdana, sans-serif;\">");
                sb.AppendLine("<td>" + rm.GetString("lms_question_title") + ":</td><td>" + fq.getQuestionDefinition().Stem + "</td><td>" + rm.GetString("lms_question_grade") + ":</td><td>" + fq.getQuestionDefinition().Value.ToString("0.0") + "</td></tr>");
                sb.AppendLine("<tr style=\"font-family:Calibri, Verdana, sans-serif;\">");
                if (fq.getQuestionDefinition().QuestionType == garviNo.Cornerstone.Domain.Entities.QuestionType.TrueFalse)
                {
                    sb.AppendLine("<td>" + rm.GetString("lms_right_answer") + ":</td><td>" + fq.getQuestionDefinition().GetCorrectAnserwsLabel() + "</td><td>" + rm.GetString("lms_question_penalty") + ":</td><td>" + fq.getQuestionDefinition().Penalty.ToString("#0.# %") + "</td></tr>");
                }
                else
                {
                    sb.AppendLine("<td>" + rm.GetString("lms_right_answer") + ":</td><td>" + fq.getQuestionDefinition().GetCorrectAnserwsLabel() + "</td><td>" + rm.GetString("lms_question_penalty") + ":</td><td>" + fq.getQuestionDefinition().Penalty.ToString("#0.# %") + "</td></tr>");
                }

                sb.AppendLine("<tr style=\"font-family:Calibri, Verdana, sans-serif;\">");
                sb.AppendLine("<td>" + rm.GetString("lms_total_answers") + "</td><td>" + fq.getQuestionDefinition().Answers.Count + " (" + prcnt + ")</td><td>" + rm.GetString("lms_avg_score") + "</td><td>" + fq.GetCumulativeGrade().ToString("0.0") + "</td></tr>");
                sb.AppendLine("</table><br><br>");
                sb.AppendLine(ExportManager.getMoodleImageHTML(session, sessionId, courseId, fq.getQuestionDefinition().QuestionExtContent));
                sb.AppendLine("<br><br><br>");
                sb.AppendLine("<table border=0 cellpadding=2 cellspacing=0 width=641>");
                sb.AppendLine("<tr style=\"background:#A8D36B;font-family:Calibri, Verdana, sans-serif; font-size:16px; color:#FFFFFF;\" >");
                sb.AppendLine("<td>" + rm.GetString("lms_answer") + "</td><td>" + rm.GetString("lms_votes") + "</td><td>%</td>");
                sb.AppendLine("</tr>");
                string sp = null;
                string color = null;
                var ans = new List<string>();
                int icolor = 0;
                // Each distinct response text gets a single row, tracked in ans. The row colour
                // marks whether that response is correct, and the vote count comes from
                // CountSameResponses.
                foreach (FlowDomain.FlowResponse fr in fq.StudentResponses)
                {
                    if (!ans.Contains(fr.Response))
                    {
                        if (fr.IsCorrectResponse)
                            color = "#3b9808";
                        else
                        {
                            color = "#EE4624";
                        }

                        if (fq.StudentResponses.Count > 0)
                        {
                            // The percentage divides this response's vote count by the number of
                            // session participants.
                            sp = (fq.CountSameResponses(fr.Response) / session.Participants.Count).ToString("#0.# %");
                        }
                        else
                        {
                            sp = "0 %";
                        }

                        sb.AppendLine("<tr style=\"font-family:Calibri, Verdana, sans-serif;font-size:14px; color:" + color + ";\" >");
                        sb.AppendLine("<td>" + fr.Response + "</td><td>" + fq.CountSameResponses(fr.Response) + "</td><td>" + sp + "</td>");
                        sb.AppendLine("<tr>");
                        ans.Add(fr.Response);
                    }
                }

                sb.AppendLine("</table><br><br>");
                sb.AppendLine("<br>");
                nq++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Posts form fields and any number of files as multipart data and returns the trimmed
        /// reply text. The body is assembled in a MemoryStream so ContentLength is known, then
        /// copied to the request in one write. Field parts carry their own leading boundary through
        /// formdataTemplate. The file section writes the boundary once before the first file and
        /// again after each file. Exceptions from file access or HTTP are not caught here and reach
        /// the caller.
        /// </summary>
        public string ProcessPostRequest(string url, string[] files, string fileparam, System.Collections.Specialized.NameValueCollection nvc)
        {
            long length = 0L;
            string boundaryheader = "----------------------------";
            string boundary = boundaryheader + DateTime.Now.Ticks.ToString("x");
            var webrequest = (HttpWebRequest)WebRequest.Create(url);
            webrequest.ContentType = "multipart/form-data; boundary=" + boundary;
            webrequest.Method = "POST";
            webrequest.KeepAlive = true;
            webrequest.Credentials = CredentialCache.DefaultCredentials;
            webrequest.CookieContainer = _cookiesContainer;
            Stream requestStream = new MemoryStream();
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes(vbCr + vbLf + "--" + boundary + vbCr + vbLf);
            // Unlike HttpUploadFile, this template includes the boundary itself, so the field loop
            // below writes no separate boundary bytes.
            string formdataTemplate = vbCr + vbLf + "--" + boundary + vbCr + vbLf + "Content-Disposition: form-data; name=\"{0}\";" + vbCr + vbLf + vbCr + vbLf + "{1}";
            foreach (string key in nvc.Keys)
            {
                string formitem = string.Format(formdataTemplate, key, nvc[key]);
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                requestStream.Write(formitembytes, 0, formitembytes.Length);
            }

            if (files != null)
            {
                requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + vbCr + vbLf + " Content-Type: application/octet-stream" + vbCr + vbLf + vbCr + vbLf;
                for (int i = 0; i <= files.Length - 1; i++)
                {
                    // The header's file name is the path string exactly as it appears in files.
                    string header = string.Format(headerTemplate, fileparam, files[i]);
                    byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                    requestStream.Write(headerbytes, 0, headerbytes.Length);
                    var fileStream = new FileStream(files[i], FileMode.Open, FileAccess.Read);
                    byte[] buffer = new byte[1024];
                    int bytesRead = 0;
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        requestStream.Write(buffer, 0, bytesRead);
                    }

                    requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                    fileStream.Close();
                }
            }

            byte[] trailer = System.Text.Encoding.ASCII.GetBytes(vbCr + vbLf + "--" + boundary + "--" + vbCr + vbLf);
            requestStream.Write(trailer, 0, trailer.Length);
            // The length is taken from the finished memory stream, trailer included, before the
            // request stream is opened.
            webrequest.ContentLength = requestStream.Length;
            Stream s = webrequest.GetRequestStream();
            requestStream.Position = 0L;
            // Array sized to the stream's length, since the minus one and plus one cancel out.
            var bufferN = new byte[(int)(requestStream.Length - 1) + 1];
            requestStream.Read(bufferN, 0, bufferN.Length);
            requestStream.Close();
            s.Write(bufferN, 0, bufferN.Length);
            s.Close();
            WebResponse response = webrequest.GetResponse();
            Stream stream2 = response.GetResponseStream();
            // The reader uses StreamReader's default encoding, UTF-8, not a charset taken from the
            // reply.
            var reader2 = new StreamReader(stream2);
            string response2 = string.Empty;
            response2 = reader2.ReadToEnd();
            response2 = response2.Trim();
            response.Close();
            webrequest = null;
            response = null;

            return response2;
        }

        /// <summary>
        /// Posts form fields and one optional file as multipart data straight into the request
        /// stream, so no length is computed beforehand. Each field and the file part is preceded by
        /// the CRLF boundary bytes, and the file is copied in 4096-byte reads. A failure while
        /// getting or reading the reply returns an empty string, while failures while writing the
        /// body reach the caller.
        /// </summary>
        public string HttpUploadFile(string url, string file, string paramName, string fileName, string contentType, System.Collections.Specialized.NameValueCollection nvc)
        {
            string response = string.Empty;
            string boundaryheader = "---------------------------";
            string boundary = boundaryheader + DateTime.Now.Ticks.ToString("x");
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes(vbCr + vbLf + "--" + boundary + vbCr + vbLf);
            var webrequest = (HttpWebRequest)WebRequest.Create(url);
            webrequest.ContentType = "multipart/form-data; boundary=" + boundary;
            webrequest.Method = "POST";
            webrequest.KeepAlive = true;
            webrequest.Credentials = CredentialCache.DefaultCredentials;
            webrequest.CookieContainer = _cookiesContainer;
            // Opening the request stream fixes the request's headers, so every property above must
            // already be set.
            Stream requestStream = webrequest.GetRequestStream();
            string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"" + vbCr + vbLf + vbCr + vbLf + "{1}";
            foreach (string key in nvc.Keys)
            {
                requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                string formitem = string.Format(formdataTemplate, key, nvc[key]);
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                requestStream.Write(formitembytes, 0, formitembytes.Length);
            }

            if (file != null)
            {
                requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + vbCr + vbLf + "Content-Type: {2}" + vbCr + vbLf + vbCr + vbLf;
                string header = string.Format(headerTemplate, paramName, fileName, contentType);
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                requestStream.Write(headerbytes, 0, headerbytes.Length);
                var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
                byte[] buffer = new byte[4096];
                int bytesRead = 0;
                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    requestStream.Write(buffer, 0, bytesRead);
                }

                fileStream.Close();
            }

            byte[] trailer = System.Text.Encoding.ASCII.GetBytes(vbCr + vbLf + "--" + boundary + "--" + vbCr + vbLf);
            requestStream.Write(trailer, 0, trailer.Length);
            requestStream.Close();
            WebResponse wresp = null;
            // Only the response stage is guarded; the caller sees an empty string both for an
            // empty reply and for a failed one.
            try
            {
                wresp = webrequest.GetResponse();
                Stream stream2 = wresp.GetResponseStream();
                var reader2 = new StreamReader(stream2);
                response = reader2.ReadToEnd();
                response = response.Trim();
            }
            catch (Exception ex)
            {
                if (wresp != null)
                {
                    wresp.Close();
                    wresp = null;
                }
            }
            finally
            {
                webrequest = null;
            }

            return response;
        }

        /// <summary>
        /// Builds the ecws session document: description, roster id, start time, a fixed host id,
        /// max score and grade range. It then adds one question element per session question,
        /// holding a 1-based id, the name, a body chosen by content type, the type, the correct
        /// answer label, choice count, value, penalty and the answers of respondents that have an
        /// LMS user id. Numbers use the invariant culture with two decimals.
        /// </summary>
        public string GetEduCloudXMLGrades(string idCourse, string sessionInfo, FlowDomain.FlowSession session)
        {
            string xmlContent = "<?xml version=\"1.0\" encoding=\"utf-8\"?><ecws>";

            string xmlHeader = xmlContent + "\t<ecsession>";
            xmlHeader += "<description><![CDATA[" + sessionInfo + "]]></description>";
            xmlHeader += "<rosterid>" + idCourse + "</rosterid>";
            // The quoted separators keep the start time as yyyy-MM-dd HH:mm:ss in any culture; the
            // value has a space on each side inside the element.
            xmlHeader += "<date> " + session.StartTime.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss") + " </date>";
            xmlHeader = xmlHeader + "<hostid>" + "AECABE00123123123" + "</hostid>";
            xmlHeader = xmlHeader + "<maxscore>" + session.GetSessionMaxScore().ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "</maxscore>";
            xmlHeader = xmlHeader + "<maxgrade>" + FlowDomain.DomainConfig.Grading_max.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "</maxgrade>";
            xmlHeader = xmlHeader + "<mingrade>" + FlowDomain.DomainConfig.Grading_min.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "</mingrade>";
            // preguntas
            xmlHeader = xmlHeader + "<questions>";
            int i = 1;
            foreach (FlowDomain.FlowQuestion question in session.Questions)
            {
                xmlHeader = xmlHeader + "<question>";
                // The id is the question's 1-based position in session.Questions, not an id stored
                // on the question.
                xmlHeader = xmlHeader + "    <id><![CDATA[" + VPadManager.EncodeForVpad(i.ToString()) + "]]></id>";
                xmlHeader = xmlHeader + "\t<name><![CDATA[" + VPadManager.EncodeForVpad(question.getQuestionDefinition().ExternalId + " - " + question.getQuestionDefinition().Stem) + "]]></name>";
                var qWidth = 400;
                var qHeight = 300;
                // A question gets a body element only when its content type matches one of the
                // checks below; a type that matches none has no body element.
                if (question.getQuestionDefinition().QuestionExtContentType == FlowDomain.FlowContentType.HTMLContent)
                {
                    xmlHeader = xmlHeader + "<body><![CDATA[" + VPadManager.EncodeForVpad(question.getQuestionDefinition().QuestionExtContent) + "]]></body>";
                }

                if (question.getQuestionDefinition().QuestionExtContentType == FlowDomain.FlowContentType.YOUTUBEURL)
                {
                    // YouTube content is turned into a URL by URLUtils and written as a link whose
                    // text is that URL.
                    var tmpurl = URLUtils.GetYoutubeUrl(question.getQuestionDefinition().QuestionExtContent);
                    xmlHeader = xmlHeader + "<body><![CDATA[" + VPadManager.EncodeForVpad("<A href='" + tmpurl + "' target='_newWndLink'>" + tmpurl + "</A>") + "]]></body>";
                }

                // Image and HTML URL content becomes a link whose text is the URL itself.
                if (question.getQuestionDefinition().QuestionExtContentType == FlowDomain.FlowContentType.ImageURL | question.getQuestionDefinition().QuestionExtContentType == FlowDomain.FlowContentType.HTMLURL)
                {
                    xmlHeader = xmlHeader + "<body><![CDATA[" + VPadManager.EncodeForVpad("<A href='" + question.getQuestionDefinition().QuestionExtContent + "' target='_newWndLink'>" + question.getQuestionDefinition().QuestionExtContent + "</A>") + "]]></body>";
                }

                if (question.getQuestionDefinition().QuestionExtContentType == FlowDomain.FlowContentType.VideoURL)
                {
                    // Video content becomes a link to a player URL that carries the fixed width
                    // 400, height 300 and the content as its source.
                    var vurl = "http://media.example/flow/vs/player.jsp?w=" + qWidth + "&h=" + qHeight + "&sr=" + question.getQuestionDefinition().QuestionExtContent;
                    xmlHeader = xmlHeader + "<body><![CDATA[" + VPadManager.EncodeForVpad("<A href='" + vurl + "' target='_newWndLink'>" + vurl + "</A>") + "]]></body>";
                }

                if (question.getQuestionDefinition().QuestionExtContentType == FlowDomain.FlowContentType.Applet)
                {
                    xmlHeader = xmlHeader + "<body><![CDATA[" + VPadManager.EncodeForVpad(question.getQuestionDefinition().questionEmbedded) + "]]></body>";
                }

                if (question.getQuestionDefinition().QuestionExtContentType == FlowDomain.FlowContentType.Text)
                {
                    var tmpbody = question.getQuestionDefinition().QuestionExtContent;
                    // Text content has each line feed turned into <br> and is wrapped in a
                    // paragraph whose style uses Vpad_PictureQuality.
                    tmpbody = tmpbody.Replace(vbLf, "<br>");
                    xmlHeader = xmlHeader + "<body><![CDATA[" + VPadManager.EncodeForVpad("<p style ='text-size:" + FlowDomain.DomainConfig.Vpad_PictureQuality + ";'>" + tmpbody + "</p>") + "]]></body>";
                }

                xmlHeader = xmlHeader + "\t<bodytype>" + question.getQuestionDefinition().QuestionExtContentType + "</bodytype>";
                xmlHeader = xmlHeader + "\t<type><![CDATA[" + VPadManager.EncodeForVpad(question.getQuestionDefinition().QuestionType.ToString()) + "]]></type>";
                if (question.getQuestionDefinition().QuestionType == garviNo.Cornerstone.Domain.Entities.QuestionType.TrueFalse)
                {
                    xmlHeader = xmlHeader + "\t<answer><![CDATA[" + question.getQuestionDefinition().GetCorrectAnserwsLabel() + "]]></answer>";
                }
                else
                {
                    xmlHeader = xmlHeader + "\t<answer><![CDATA[" + question.getQuestionDefinition().GetCorrectAnserwsLabel() + "]]></answer>";
                }

                xmlHeader = xmlHeader + "\t<choices>" + question.getQuestionDefinition().Answers.Count + "</choices>";
                xmlHeader = xmlHeader + "\t<value>" + question.getQuestionDefinition().Value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "</value>";
                xmlHeader = xmlHeader + "\t<penalty>" + question.getQuestionDefinition().Penalty.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "</penalty>";
                xmlHeader = xmlHeader + "\t<noanswer>0</noanswer>";
                int CountAnswers = 0;
                xmlHeader = xmlHeader + "<answers>";
                // Each response's TeachingSessionStudent is cast to FlowParticipant, and only
                // responders with an LMS user id are written and counted. Example: 10 responses of
                // which 8 have LMS ids produce the log line Usuarios: 8/10.
                foreach (FlowDomain.FlowResponse response in question.StudentResponses)
                {
                    FlowDomain.FlowParticipant responder = (FlowDomain.FlowParticipant)response.TeachingSessionStudent;
                    if (!string.IsNullOrEmpty(responder.getStudent().LmsUserId))
                    {
                        CountAnswers += 1;
                        xmlHeader = xmlHeader + "\t    <answer>";
                        xmlHeader = xmlHeader + "\t\t\t<sid>" + responder.getStudent().LmsUserId + "</sid>";
                        xmlHeader = xmlHeader + "\t\t\t<ganswer><![CDATA[" + response.Response + "]]></ganswer>";
                        xmlHeader = xmlHeader + "\t\t\t<value>" + response.Value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "</value>";
                        xmlHeader = xmlHeader + "\t\t</answer>";
                    }
                }

                xmlHeader = xmlHeader + "</answers>";
                AlraNia.LogMgr.log(GetType().ToString(), "Usuarios: " + CountAnswers + "/" + question.StudentResponses.Count);
                xmlHeader += "</question>";
                i++;
            }

            xmlHeader += "</questions>";
            xmlHeader += "</ecsession></ecws>";
            return xmlHeader;
        }

        /// <summary>
        /// Percent-encodes with Uri.EscapeDataString, then replaces any remaining + or apostrophe
        /// with its escape. It returns object, so login relies on string concatenation to use the
        /// result.
        /// </summary>
        private object escapeForURI(string uri)
        {
            return Uri.EscapeDataString(uri).Replace("+", "%20").Replace("'", "%27");
        }

        public override string getLoginURL()
        {
            // Login page that login posts the credentials to.
            return getBaseURL() + @"extauth.jsp";
        }

        public override string getUploadURL()
        {
            // Grade upload page that both upload methods post to.
            return getBaseURL() + @"extprocessgrades.jsp";
        }

        public override string getUpdateDevicesURL()
        {
            // Device update page that updateParticipantDevice posts to.
            return getBaseURL() + @"extupdatedevices.jsp";
        }

        public override List<LMSCourse> getCourses()
        {
            // Passes loadCourses' result straight through, so a failed fetch gives null here.
            return loadCourses();
        }

        public override List<LMSGroup> getGroups()
        {
            throw new NotSupportedException();
        }

        public override List<LMSClassPack> getClassPacks()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Ungrouped user list. Unlike getLMSUsers, it does not keep the result, so getLMSUser
        /// cannot search these users.
        /// </summary>
        public override List<LMSUser> getUsers(string IdCourse)
        {
            return loadUsers(IdCourse, string.Empty);
        }

        public override bool uploadResults(FlowDomain.FlowSession liteSession, string courseId, string description, bool saveToGradeBook, ILMSClient.UploadStart us = null, ILMSClient.UploadUpdate uu = null, ILMSClient.UploadEnd ue = null, bool personalReports = true, bool images = true)
        {
            // Delegates through uploadLMSGrades to the multipart Blackboard upload; the return
            // value and callback order are those of that method.
            return uploadLMSGrades(liteSession, courseId, description, saveToGradeBook, us, uu, ue, personalReports, images);
        }

        public override List<LMSCourse> getLMSCourses()
        {
            throw new NotSupportedException();
        }
    }
}
