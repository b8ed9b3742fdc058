/*
 * Connects to an LMS web service reached under the configured server's ei-flow folder. It reads
 * courses, users and groups, and sends session grades and device assignments back. Login stores
 * the server's cookies in one CookieContainer, and every later request in this class sends that
 * same container, so they all carry whatever session login set up. Course, user and group replies
 * are read as text and handed to the LMSCourse, LMSUser and LMSGroup parsers. Loading courses also
 * fills the class-pack list that getClassPacks returns. Results go out through uploadResults,
 * which posts a multipart form with a grades XML and an HTML report, writes it in chunks for the
 * caller's start, progress and end callbacks, and judges success by searching the reply for marker
 * substrings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using AlraNia;
using FlowDomain;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.FlowUtils.Services;

namespace garviNo.Flow.Services
{
    /// <summary>
    /// Implements ILMSClient for Moodle. Connection state, the last loaded user list and the last
    /// loaded class packs are kept in instance fields, so one instance follows one login session.
    /// </summary>
    internal class LMSClientMoodle : ILMSClient
    {
        /// <summary>
        /// The client type passed to the constructor. It is returned by getserverType, while
        /// getServerType always reports Moodle whatever this holds.
        /// </summary>
        private LMSClientType serverType;

        /// <summary>
        /// _cookiesContainer is what each request actually sends; these private list fields are
        /// separate from the public auto-properties below.
        /// </summary>
        private CookieCollection _cookies;
        private List<LMSCourse> _courses;
        private List<LMSGroup> _groups;
        /// <summary>
        /// Set only by loadCourses from the same reply as the courses. It stays null until
        /// getCourses has run successfully once.
        /// </summary>
        private List<LMSClassPack> _classpacks;

        /// <summary>
        /// Recorded by getLMSUsers after each load, even when that load failed and returned null.
        /// </summary>
        private string currentCourseId = null;
        private string currentGroupId = null;

        /// <summary>
        /// Root of every endpoint URL through getBaseURL. It is replaced by setLMSBaseUrl and is
        /// not tied to the ServerURL property.
        /// </summary>
        private String serverURL = "http://localhost:8080/";

        /// <summary>
        /// Shared by login and by every later request, so cookies the server sets at login are sent
        /// again on course, user, group, upload and device calls. disconnect leaves it as it is.
        /// </summary>
        private CookieContainer _cookiesContainer = new CookieContainer();
        private List<LMSUser> _users;
        private String _loggedUserName;
        /// <summary>
        /// Set true only after a login request returns without an error marker and without an
        /// exception. Set false on failed login and on disconnect.
        /// </summary>
        private bool _isConnected = false;
        string lastServerURL;
        string lastBBURL;


        /// <summary>
        /// The integer is cast to LMSClientType without a range check, so any int is accepted and
        /// stored.
        /// </summary>
        public LMSClientMoodle(int serverType)
        {
            this.serverType = (LMSClientType)serverType;
        }

        /// <summary>
        /// Created when the class is first used. getSimpleHTMLReport looks up its labels in it by
        /// key.
        /// </summary>
        private static System.Resources.ResourceManager rm = new System.Resources.ResourceManager("Flow.lstrings", System.Reflection.Assembly.Load("Flow"));

        /// <summary>
        /// Line-break pieces used to assemble multipart bodies. The Moodle upload and the two
        /// helper uploads use CR LF, while uploadLMSGrades_Any and uploadLMSGrades_Educloud build
        /// boundaries with LF alone.
        /// </summary>
        public static string vbCr = "\r";

        public static string vbLf = "\n";

        public static string vbCrLf = "\r\n";

        /// <summary>
        /// These are plain stored properties. The load methods in this class return their lists
        /// directly and do not assign them here.
        /// </summary>
        public override List<LMSCourse> Courses
        {
            get;
            set;
        }
        public override List<LMSGroup> Groups
        {
            get;
            set;
        }

        public override List<LMSClassPack> ClassPacks
        {
            get;
            set;
        }

        public override List<LMSUser> Users
        {
            get;
            set;
        }

        /// <summary>
        /// setLMSBaseUrl and getLMSBaseUrl use the private serverURL field, not this property, and
        /// every URL builder reads that field.
        /// </summary>
        public override string ServerURL
        {
            get;
            set;
        }

        /// <summary>
        /// Returns object rather than string, so callers call ToString or rely on string
        /// concatenation to get the URL text.
        /// </summary>
        public object getCoursesURL()
        {
            return getBaseURL() + "extcourses.php";
        }

        /// <summary>
        /// loadUsers appends the course and group query parameters to this URL.
        /// </summary>
        public object getUsersURL()
        {
            return getBaseURL() + "extstudents.php";
        }

        public object getGroupsURL()
        {
            return getBaseURL() + "extgroups.php";
        }

        /// <summary>
        /// Every endpoint is this base plus a script name, so changing serverURL through
        /// setLMSBaseUrl moves all requests at once.
        /// </summary>
        public String getBaseURL()
        {
            return serverURL + "/ei-flow/";
        }


        public LMSClientType getserverType()
        {
            return serverType;
        }

        private LMSClientType LmsClientType()
        {
            return this.getserverType();
        }

        /// <summary>
        /// Marks the client as disconnected and clears the current session's LMS course through the
        /// application container. No request is sent to the server and stored cookies stay in the
        /// container.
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
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reflects only the result of the last login or disconnect call; no request is made to
        /// check the server.
        /// </summary>
        public override bool isConnected()
        {
            return _isConnected;
        }

        public override bool allowsParticipantDeviceUpdate()
        {
            throw new NotImplementedException();
        }



        public override string getLMSBaseUrl()
        {
            return serverURL;
        }

        /// <summary>
        /// Takes effect on the next URL built, because none of the endpoint URLs are cached.
        /// </summary>
        public override void setLMSBaseUrl(string serverUrl)
        {
            serverURL = serverUrl;
        }

        /// <summary>
        /// Sends the user name and password as query parameters of a GET to the login script, with
        /// the shared cookie container attached so the session cookies are kept. It returns false
        /// if the reply contains "response-error" or if any exception is thrown, and true
        /// otherwise. A reply that is empty or has no error marker therefore counts as a successful
        /// login.
        /// </summary>
        public override bool login(string userName, string passWord)
        {
            Encoding _encoding = Encoding.UTF8;
            // Stored before the request, so getLoggedUserName returns this name even when the
            // login then fails.
            _loggedUserName = userName;
            try
            {
                // Build login request
                HttpWebRequest req = null;
                // Both values go through escapeForURI, so characters such as spaces, ampersands or
                // quotes in a password cannot break the query string.
                string loginURL = this.getLoginURL() + "?un=" + escapeForURI(userName) + "&ps=" + escapeForURI(passWord);
                req = (HttpWebRequest)WebRequest.Create(loginURL);
                // Attaching the shared container is what lets later requests reuse the session
                // cookies set by this response.
                req.CookieContainer = _cookiesContainer;
                HttpWebResponse webResponse = (HttpWebResponse)req.GetResponse();
                StreamReader respStreamReader = new StreamReader(webResponse.GetResponseStream(), _encoding);
                string jsonResp = respStreamReader.ReadToEnd();

                // Login User
                jsonResp = jsonResp.Trim();
                // Only this substring marks a failed login; any other reply text goes on to be
                // treated as success. The connection flag is cleared here because an earlier login
                // may have set it.
                if (jsonResp.IndexOf("response-error") > -1)
                {
                    _isConnected = false;
                    return false;
                }

                LogMgr.log(GetType().ToString(), "Login: " + webResponse.StatusCode + jsonResp);

                // Writes each returned cookie's attributes to the log for diagnosis. The value is
                // masked as **** in both places where it would appear.
                foreach (Cookie cookie in webResponse.Cookies)
                {
                    LogMgr.log(GetType().ToString(), "Cookie:");
                    LogMgr.log(GetType().ToString(), string.Format("{0} = {1}", cookie.Name, "****"));
                    LogMgr.log(GetType().ToString(), string.Format("Domain: {0}", cookie.Domain));
                    LogMgr.log(GetType().ToString(), string.Format("Path: {0}", cookie.Path));
                    LogMgr.log(GetType().ToString(), string.Format("Port: {0}", cookie.Port));
                    LogMgr.log(GetType().ToString(), string.Format("Secure: {0}", cookie.Secure));

                    LogMgr.log(GetType().ToString(), string.Format("When issued: {0}", cookie.TimeStamp));
                    LogMgr.log(GetType().ToString(), string.Format("Expires: {0} (expired? {1})", cookie.Expires, cookie.Expired));
                    LogMgr.log(GetType().ToString(), string.Format("Don't save: {0}", cookie.Discard));
                    LogMgr.log(GetType().ToString(), string.Format("Comment: {0}", cookie.Comment));

                    LogMgr.log(GetType().ToString(), string.Format("Uri for comments: {0}", cookie.CommentUri));
                    // Logs "2109" when the cookie's Version is 1, and "2965" for any other version
                    // value.
                    LogMgr.log(GetType().ToString(), string.Format("Version: RFC {0}", cookie.Version == 1 ? "2109" : "2965"));

                    LogMgr.log(GetType().ToString(), string.Format("String: {0}", cookie.Name + "=****"));
                }

                // These closes are skipped if the reads above throw; the catch below only logs and
                // reports failure.
                webResponse.Close();
                respStreamReader.Close();
            }
            catch (Exception webex)
            {
                LogMgr.log(GetType().ToString(), webex.Message);
                _isConnected = false;
                return false;
            }
            // Reached only when the try block completed without returning early.
            _isConnected = true;
            return true;
        }

        /// <summary>
        /// GETs the courses script with the session cookies and parses the one trimmed reply twice:
        /// once into courses and once into class packs, which are stored in _classpacks. It returns
        /// null on any exception, including a parse error, so callers must tell null (failure)
        /// apart from an empty list (no courses).
        /// </summary>
        private List<LMSCourse> loadCourses()
        {
            Encoding _encoding = Encoding.UTF8;
            List<LMSCourse> coursesEnrolled = new List<LMSCourse>();
            List<LMSClassPack> classPacks = new List<LMSClassPack>();
            try
            {
                // Build courses request
                HttpWebRequest coursesReq = null;
                // getCoursesURL returns object, so ToString is needed to get the URL string.
                coursesReq = (HttpWebRequest)WebRequest.Create(this.getCoursesURL().ToString());

                coursesReq.CookieContainer = _cookiesContainer;

                // Get courses response
                HttpWebResponse coursesResp = (HttpWebResponse)coursesReq.GetResponse();
                // Overwrites the response's cookie list with the container's cookies for this URI;
                // nothing later in the method reads it.
                coursesResp.Cookies = coursesReq.CookieContainer.GetCookies(coursesReq.RequestUri);
                // Read json courses response
                StreamReader coursesStreamReader = new StreamReader(coursesResp.GetResponseStream(), _encoding);
                string jsonCoursesResp = coursesStreamReader.ReadToEnd();
                jsonCoursesResp = jsonCoursesResp.Trim();

                coursesResp.Close();
                coursesStreamReader.Close();

                // Get loaded courses
                coursesEnrolled.AddRange(LMSCourse.parseCourses(jsonCoursesResp, serverURL));
                classPacks.AddRange(LMSClassPack.parseClasspacks(jsonCoursesResp));
                // Only replaced on success, because an exception before this line leaves the
                // previous class packs in place.
                _classpacks = classPacks;
            }
            catch (Exception webex)
            {
                LogMgr.log(GetType().ToString(), webex.Message);
                // Null, not an empty list, signals failure to getCourses callers.
                return null;
            }
            return coursesEnrolled;
        }

        /// <summary>
        /// Loads the members of a course, optionally limited to a group, through the users script.
        /// It returns null on any exception and the parsed list otherwise. getLMSUsers caches the
        /// result, while getUsers passes an empty group and does not cache it.
        /// </summary>
        private List<LMSUser> loadUsers(string idCourse, string idGroup)
        {
            Encoding _encoding = Encoding.UTF8;
            List<LMSUser> coursesEnrolled = new List<LMSUser>();
            try
            {
                // Build users request
                HttpWebRequest coursesReq = null;
                string url;
                // With a group, the group id is sent twice, as idg and as cpid. Without one, idg
                // is sent empty; for example course 12 with no group gives the query
                // "?idc=12&idg=". The ids are not escaped.
                if (!String.IsNullOrEmpty(idGroup))
                {
                    url = getUsersURL() + "?idc=" + idCourse + "&idg=" + idGroup + "&cpid=" + idGroup;
                }
                else
                {
                    url = getUsersURL() + "?idc=" + idCourse + "&idg=" + idGroup;
                }
                // The same cookie container as login is attached on the next line, so the server
                // sees the logged-in session.
                coursesReq = (HttpWebRequest)WebRequest.Create(url);

                coursesReq.CookieContainer = _cookiesContainer;

                // Get users response
                HttpWebResponse coursesResp = (HttpWebResponse)coursesReq.GetResponse();
                coursesResp.Cookies = coursesReq.CookieContainer.GetCookies(coursesReq.RequestUri);
                // Read json users response
                StreamReader coursesStreamReader = new StreamReader(coursesResp.GetResponseStream(), _encoding);
                string jsonCoursesResp = coursesStreamReader.ReadToEnd();
                jsonCoursesResp = jsonCoursesResp.Trim();

                coursesResp.Close();
                coursesStreamReader.Close();
                // Get loaded users
                coursesEnrolled.AddRange(LMSUser.parseUsers(jsonCoursesResp.Trim()));
            }
            catch (Exception webex)
            {
                LogMgr.log(GetType().ToString(), webex.Message);
                return null;
            }
            return coursesEnrolled;
        }

        /// <summary>
        /// GETs the groups script with the session cookies and parses the reply into LMSGroup
        /// objects. The idCourse argument is not added to the request. Unlike loadCourses and
        /// loadUsers, a failure here is logged and an empty list is returned instead of null, so
        /// callers cannot tell an error from a course without groups.
        /// </summary>
        public override List<LMSGroup> loadGroups(string idCourse)
        {
            Encoding _encoding = Encoding.UTF8;
            List<LMSGroup> coursesEnrolled = new List<LMSGroup>();
            try
            {
                // Build groups request
                HttpWebRequest coursesReq = null;

                coursesReq = (HttpWebRequest)WebRequest.Create(getGroupsURL().ToString());
                coursesReq.CookieContainer = _cookiesContainer;

                // Get groups response
                HttpWebResponse coursesResp = (HttpWebResponse)coursesReq.GetResponse();
                coursesResp.Cookies = coursesReq.CookieContainer.GetCookies(coursesReq.RequestUri);
                // Read json groups response
                StreamReader coursesStreamReader = new StreamReader(coursesResp.GetResponseStream(), _encoding);
                string jsonCoursesResp = coursesStreamReader.ReadToEnd();
                jsonCoursesResp = jsonCoursesResp.Trim();

                coursesResp.Close();
                coursesStreamReader.Close();
                // Get loaded groups
                coursesEnrolled.AddRange(LMSGroup.ParseGroups(jsonCoursesResp.Trim(), serverURL));
            }
            catch (Exception webex)
            {
                LogMgr.log(GetType().ToString(), webex.Message);
            }
            // Empty if the request or parse threw, because the list was created before the try
            // block.
            return coursesEnrolled;
        }

        /// <summary>
        /// Loads users through loadUsers and keeps the result in _users, which is the list
        /// getLMSUser later searches. The course and group ids are recorded after the load, whether
        /// or not it succeeded.
        /// </summary>
        public override List<LMSUser> getLMSUsers(string idCourse, string idGroup)
        {
            _users = loadUsers(idCourse, idGroup);
            currentCourseId = idCourse;
            currentGroupId = idGroup;
            return _users;
        }

        /// <summary>
        /// Always Moodle, regardless of the type number given to the constructor; getserverType
        /// returns that stored number instead.
        /// </summary>
        public override LMSClientType getServerType()
        {
            return LMSClientType.Moodle;
        }

        /// <summary>
        /// Linear search of the list from the last getLMSUsers call, matching Id by ordinal string
        /// equality. It returns null if nothing was loaded, if that load failed, or if no user
        /// matches.
        /// </summary>
        public override object getLMSUser(string studentId)
        {
            if (_users == null)
            {
                return null;
            }
            foreach (FlowDomain.LMSUser user in _users)
            {
                if (user.Id == studentId)
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// Posts grades as a single URL-encoded form field holding the XML built by
        /// GetEduCloudXMLGrades. The body is written in chunks so the UploadUpdate callback can
        /// report progress, and the reply is classified with the same marker search as the other
        /// uploads. It returns true only when that classification gives 0; exceptions are logged
        /// and give false without calling ue.
        /// </summary>
        private bool uploadLMSGrades_Educloud(FlowDomain.FlowSession liteSession, string courseId, string description, bool saveToGradeBook, UploadStart us = null, UploadUpdate uu = null, UploadEnd ue = null)
        {
            Encoding _encoding = Encoding.UTF8;
            bool rs = false;
            try
            {
                // The boundary and its bytes are built but not used, because this request is
                // URL-encoded rather than multipart.
                string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
                string sBoundary = vbLf + "--" + boundary + vbLf;
                byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes(sBoundary);

                // Request
                HttpWebRequest req = null;
                req = (HttpWebRequest)WebRequest.Create(getUploadURL());
                req.CookieContainer = _cookiesContainer;

                req.Method = "POST";
                req.KeepAlive = true;
                // The XML is appended after "xmlGrades=" without URL encoding, so the server
                // receives the raw XML text as the field value.
                req.ContentType = "application/x-www-form-urlencoded";
                StringBuilder sbx = new StringBuilder();
                sbx.Append("xmlGrades=");
                sbx.Append(this.GetEduCloudXMLGrades(courseId, description, liteSession));
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sbx.ToString());
                // ContentLength must be set before GetRequestStream, and it must equal the total
                // bytes the loop below writes, or the request fails.
                req.ContentLength = bytes.Length;

                int len = bytes.Length;

                req.ContentLength = len;

                LogMgr.log(GetType().ToString(), "UploadLMSGrades -> requestLength:" + len);

                // The request stream is opened before AllowWriteStreamBuffering is changed and
                // before the start callback runs, so the connection is already set up when us
                // fires.
                Stream rs1 = req.GetRequestStream();
                int offset = 1000; int offsetCount = 0;
                int totalLength = bytes.Length; int writeLength = 0;
                int totalWriteLength = 0;

                req.AllowWriteStreamBuffering = false;
                bool firstUpload = true;
                if ((us != null))
                {
                    us();
                }

                // Writes the body in offset-sized chunks, letting the last chunk absorb the
                // remainder. For 2500 bytes: first pass, 2000 < 2500 gives a 1000-byte chunk;
                // second pass, 3000 is not < 2500 so it writes the remaining 1500; then 3000 <
                // 2500 fails and the loop ends. firstUpload forces one pass even for bodies of
                // offset bytes or fewer, including an empty one.
                while (((offsetCount + 1) * offset < totalLength | firstUpload))
                {
                    firstUpload = false;
                    // Writes a full chunk only if at least one more full chunk would still follow.
                    // Otherwise this pass takes everything left, so the final write is between
                    // offset and just under twice offset bytes for large bodies.
                    if ((offsetCount + 2) * offset < totalLength)
                    {
                        writeLength = offset;
                    }
                    else
                    {
                        writeLength = totalLength - offsetCount * offset;
                    }
                    rs1.Write(bytes, offsetCount * offset, writeLength);
                    totalWriteLength += writeLength;
                    offsetCount += 1;
                    if ((uu != null))
                    {
                        // Bodies shorter than one chunk report 100 right away. Otherwise the value
                        // is integer arithmetic over whole chunks; for 2500 bytes it reports
                        // 100*1/2 = 50, then 100*2/2 = 100.
                        if ((totalLength < offset))
                        {
                            uu(100);
                        }
                        else
                        {
                            uu(100 * offsetCount / (totalLength / offset));

                        }

                    }
                }
                rs1.Close();

                // Request
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                resp.Cookies = req.CookieContainer.GetCookies(req.RequestUri);
                StreamReader streamReader = new StreamReader(resp.GetResponseStream(), _encoding);
                string jsonResp = streamReader.ReadToEnd();
                jsonResp = jsonResp.Trim();
                LogMgr.log(GetType().ToString(), "Uploadgrades (" + DateTime.Now + "): " + resp.StatusCode + jsonResp);

                int success = -1;
                // Success is found by searching the lowercased reply for "rs-ok" or "200" at any
                // position after the first character. A later "rs-error" match overrides it: -2 if
                // the reply also mentions "username", otherwise -1. For example, "ok rs-ok" gives
                // 0, while "x rs-error bad username" gives -2.
                if (jsonResp.ToLower().IndexOf("rs-ok") > 0 | jsonResp.ToLower().IndexOf("200") > 0)
                {
                    success = 0;
                }
                if (jsonResp.ToLower().IndexOf("rs-error") > 0)
                {
                    if (jsonResp.ToLower().IndexOf("username") > 0)
                    {
                        success = -2;
                    }
                    else
                    {
                        success = -1;
                    }
                }



                if ((ue != null))
                {
                    // ue receives the numeric code and the full reply text; it is not called when
                    // an exception was thrown earlier.
                    ue(success, jsonResp);
                }

                resp.Close();
                streamReader.Close();

                // Only code 0 counts as success; both -1 and -2 become false, so the detail is
                // available only through ue.
                rs = success == 0 ? true : false;
            }
            catch (Exception webex)
            {
                LogMgr.log(GetType().ToString(), webex.Message);
            }
            return rs;
        }

        /// <summary>
        /// Builds a multipart body in memory with LF line breaks. It holds the grades XML, a
        /// timestamp session id, the question count, one PNG part per question read from the
        /// question's content file, an HTML report part, and the report file id and key. The body
        /// is then sent in 1000-byte chunks with progress callbacks, and the reply is classified by
        /// the shared marker search.
        /// </summary>
        private bool uploadLMSGrades_Any(FlowDomain.FlowSession liteSession, string courseId, string description, bool saveToGradeBook, UploadStart us = null, UploadUpdate uu = null, UploadEnd ue = null)
        {
            Encoding _encoding = Encoding.UTF8;
            int rc = 0;
            bool rs = false;
            var rnd = new Random();
            // Random key of up to eight digits, sent as sessionReportKey and also passed into
            // getXMLMoodleGrades.
            string xmlReportKey = rnd.Next(1000000, 99999999).ToString();
            try
            {
                string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
                string sBoundary = vbLf + "--" + boundary + vbLf;
                byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes(sBoundary);

                string temp = null;
                // Request
                HttpWebRequest req = null;
                req = (HttpWebRequest)WebRequest.Create(getUploadURL());
                req.CookieContainer = _cookiesContainer;

                req.Method = "POST";
                req.KeepAlive = true;
                // The boundary in this header must match the one written between parts below, so
                // both come from the same boundary string.
                req.ContentType = "multipart/form-data; boundary=" + boundary;

                // The whole body is assembled in memory first so its exact length is known for
                // ContentLength before sending.
                Stream fs = new MemoryStream();
                // Second-resolution timestamp used as the session id field and passed to both the
                // grades XML and the HTML report, tying the three together.
                string vsessionId = DateTime.Now.ToString("yyyyMMMdd-HHmmss");
                string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"" + vbLf + vbLf + "{1}";

                // Grades xml start
                fs.Write(boundarybytes, 0, boundarybytes.Length);
                string gradesXML = getXMLMoodleGrades(liteSession, courseId, vsessionId, description, xmlReportKey);
                string formitem = string.Format(formdataTemplate, "xmlGrades", gradesXML);

                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                fs.Write(formitembytes, 0, formitembytes.Length);
                // Grades xml end

                fs.Write(boundarybytes, 0, boundarybytes.Length);
                formitem = string.Format(formdataTemplate, "sessionId", vsessionId);
                formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);

                fs.Write(formitembytes, 0, formitembytes.Length);


                fs.Write(boundarybytes, 0, boundarybytes.Length);
                // Formatted with the current culture, which for an int gives a plain number.
                formitem = string.Format(formdataTemplate, "questionCount", liteSession.Questions.Count);
                formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                fs.Write(formitembytes, 0, formitembytes.Length);

                string imageContentType = "image/png";
                fs.Write(boundarybytes, 0, boundarybytes.Length);
                // The header names each part "userfile" plus rc and uses the content path with
                // ".tmp" changed to ".png" as its filename; the bytes themselves are read from the
                // unchanged path.
                string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"; " + vbLf + "Content-Type: " + imageContentType + vbLf + vbLf;

                // Multipart image / file content start
                foreach (FlowQuestion question in liteSession.Questions)
                {
                    temp = string.Format(headerTemplate, "userfile" + rc, question.getQuestionDefinition().QuestionExtContent.Replace(".tmp", ".png"));
                    formitembytes = System.Text.Encoding.UTF8.GetBytes(temp);
                    fs.Write(formitembytes, 0, formitembytes.Length);
                    // Opening the file throws if the path is missing, which aborts the whole
                    // upload into the outer catch, so ue is not called.
                    FileStream stream = new FileStream(question.getQuestionDefinition().QuestionExtContent, FileMode.Open, FileAccess.Read);

                    byte[] buffer = new byte[1025];
                    int bytesRead = 0;
                    bytesRead = stream.Read(buffer, 0, buffer.Length);
                    while (bytesRead != 0)
                    {
                        fs.Write(buffer, 0, bytesRead);
                        bytesRead = stream.Read(buffer, 0, buffer.Length);
                    }
                    fs.Write(boundarybytes, 0, boundarybytes.Length);
                    stream.Close();
                }
                // Multipart image / file content end

                string rpContentType = "text/html";
                // A new random id names the report file as the id plus ".frp" and is also sent
                // alone as sessionReport, so the server can match the two.
                string rpFileId = rnd.Next(1000000, 99999999).ToString();
                fs.Write(boundarybytes, 0, boundarybytes.Length);
                headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"; " + vbLf + "Content-Type: " + rpContentType + "; charset=UTF-8" + vbLf + vbLf;
                temp = string.Format(headerTemplate, "htmlReport", rpFileId + ".frp");
                formitembytes = System.Text.Encoding.UTF8.GetBytes(temp);
                fs.Write(formitembytes, 0, formitembytes.Length);
                // The report is generated in MOODLE HTML mode with the same session id and course
                // id as the grades, and is encoded as UTF-8 to match the charset declared in the
                // header.
                byte[] rpFileItem = System.Text.Encoding.UTF8.GetBytes(ExportManager.GetSessionHtmlReport(liteSession, ExportManager.HTMLType.MOODLE, ExportManager.HTMLMenuType.STANDARD, vsessionId, courseId, true, true));
                fs.Write(rpFileItem, 0, rpFileItem.Length);

                // Write End Boundary
                fs.Write(boundarybytes, 0, boundarybytes.Length);

                formitem = string.Format(formdataTemplate, "sessionReport", rpFileId);
                formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                fs.Write(formitembytes, 0, formitembytes.Length);

                // Write End Boundary
                fs.Write(boundarybytes, 0, boundarybytes.Length);

                formitem = string.Format(formdataTemplate, "sessionReportKey", xmlReportKey);
                formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                fs.Write(formitembytes, 0, formitembytes.Length);

                // Write End Boundary
                fs.Write(boundarybytes, 0, boundarybytes.Length);

                // Copies the memory stream into an array, because the chunked writer below indexes
                // into a byte array.
                byte[] responseRaw = new byte[fs.Length];
                fs.Position = 0;
                fs.Read(responseRaw, 0, responseRaw.Length);
                fs.Close();

                // Must be set before GetRequestStream and must equal the bytes written by the
                // loop.
                req.ContentLength = responseRaw.Length;

                LogMgr.log(GetType().ToString(), "UploadLMSGrades -> requestLength:" + responseRaw.Length);

                Stream rs1 = req.GetRequestStream();
                int offset = 1000; int offsetCount = 0;
                int totalLength = responseRaw.Length; int writeLength = 0;
                int totalWriteLength = 0;

                req.AllowWriteStreamBuffering = false;

                bool firstUpload = true;
                if ((us != null))
                {
                    us();
                }
                // Same chunking as the Educloud variant, written as a do-while, so at least one
                // write always happens. Progress here divides by totalLength / offset without a
                // small-body branch.
                do
                {
                    firstUpload = false;
                    if ((offsetCount + 2) * offset < totalLength)
                    {
                        writeLength = offset;
                    }
                    else
                    {
                        writeLength = totalLength - offsetCount * offset;
                    }
                    rs1.Write(responseRaw, offsetCount * offset, writeLength);
                    totalWriteLength += writeLength;
                    offsetCount += 1;
                    if ((uu != null))
                    {
                        uu(100 * offsetCount / (totalLength / offset));
                    }
                } while (((offsetCount + 1) * offset < totalLength | firstUpload));
                rs1.Close();

                // Request
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                resp.Cookies = req.CookieContainer.GetCookies(req.RequestUri);
                StreamReader streamReader = new StreamReader(resp.GetResponseStream(), _encoding);
                string jsonResp = streamReader.ReadToEnd();
                jsonResp = jsonResp.Trim();
                LogMgr.log(GetType().ToString(), "Uploadgrades (" + DateTime.Now + "): " + resp.StatusCode + jsonResp);

                int success = -1;
                // Same marker rules as the other uploads: "rs-ok" or "200" after position 0 gives
                // 0, and "rs-error" overrides with -2 when "username" also appears, otherwise -1.
                if (jsonResp.ToLower().IndexOf("rs-ok") > 0 | jsonResp.ToLower().IndexOf("200") > 0)
                {
                    success = 0;
                }
                if (jsonResp.ToLower().IndexOf("rs-error") > 0)
                {
                    if (jsonResp.ToLower().IndexOf("username") > 0)
                    {
                        success = -2;
                    }
                    else
                    {
                        success = -1;
                    }
                }

                if ((ue != null))
                {
                    ue(success, jsonResp);
                }

                resp.Close();
                streamReader.Close();

                rs = success == 0 ? true : false;
            }
            catch (Exception webex)
            {
                LogMgr.log(GetType().ToString(), webex.Message);
            }
            return rs;
        }

        /// <summary>
        /// This is the variant uploadResults uses. It writes the session's HTML report to a temp
        /// file, then builds a CR LF multipart body in memory holding the xmlgrades and courseId
        /// fields and that file as "userfile", named after the description. The body is posted in
        /// 10000-byte chunks and the reply is classified by marker search. Send or receive errors
        /// are caught inside, leaving an empty reply that classifies as -1, so ue is still called.
        /// Errors before that point go to the outer catch, which skips ue.
        /// </summary>
        private bool uploadLMSGrades_Moodle(FlowDomain.FlowSession liteSession, string courseId, string description, bool saveToGradeBook, UploadStart us = null, UploadUpdate uu = null, UploadEnd ue = null, bool personalReports = true, bool images = true)
        {
            Encoding _encoding = Encoding.UTF8;
            // Escapamos las "/" en la descripción para que sean ignoradas en la creación de carpetas de las sesiones
            description = description.Replace("/", "-");
            bool rs = false;
            var rnd = new Random();
            // Random key of up to eight digits passed to getXMLMoodleGrades as its last argument.
            string xmlReportKey = rnd.Next(1000000, 99999999).ToString();
            try
            {
                // The session id argument is empty here, unlike uploadLMSGrades_Any, which passes
                // a timestamp.
                string xmlGrades = getXMLMoodleGrades(liteSession, courseId, string.Empty, description, xmlReportKey);
                NameValueCollection formParams = new NameValueCollection();
                formParams.Add("xmlgrades", xmlGrades);
                formParams.Add("courseId", courseId);

                // A random file name in the configured temp folder, so append mode writes into a
                // new file. personalReports and images decide what the embedded-image report
                // contains.
                string fileReport = Path.Combine(FlowBaseConfig.temp_folder, Path.GetRandomFileName()) + ".html";
                StreamWriter sw = new StreamWriter(fileReport, true);
                sw.Write(ExportManager.GetSessionHtmlReport(liteSession, ExportManager.HTMLType.FILE_EMBEDDED_IMAGES, ExportManager.HTMLMenuType.JQUERY, string.Empty, courseId, personalReports, images));
                sw.Flush();
                sw.Close();

                string url = getUploadURL();
                string mapreportres = String.Empty;

                string file = @fileReport;
                string paramName = "userfile";
                string contentType = "text/html";

                // The upload file name comes from the description after the slash replacement
                // above. For example, "Quiz 3/4" becomes "Quiz 3-4.html".
                string fileName = description + ".html";


                string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
                // Each part begins with CR LF, two dashes and the boundary; the closing trailer
                // below adds two more dashes after it.
                byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes(vbCr + vbLf + "--" + boundary + vbCr + vbLf);

                HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(url);
                wr.ContentType = "multipart/form-data; boundary=" + boundary;
                wr.Method = "POST";
                wr.KeepAlive = true;
                // Default credentials are sent along with the session cookies from the shared
                // container.
                wr.Credentials = System.Net.CredentialCache.DefaultCredentials;
                wr.CookieContainer = _cookiesContainer;

                Stream fs = new MemoryStream();

                // us is called here and again just before the chunked send, so a listener can
                // receive two start notifications per upload.
                if ((us != null))
                {
                    us();
                }

                // Parts are written in the order of the collection's keys, which for these two
                // fields is xmlgrades then courseId.
                string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"" + vbCr + vbLf + vbCr + vbLf + "{1}";
                foreach (string key in formParams.Keys)
                {
                    fs.Write(boundarybytes, 0, boundarybytes.Length);
                    string formitem = string.Format(formdataTemplate, key, formParams[key]);
                    byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                    fs.Write(formitembytes, 0, formitembytes.Length);
                }

                if (file != null)
                {
                    fs.Write(boundarybytes, 0, boundarybytes.Length);
                    // Declares the file as text/html with a UTF-8 charset, which matches how the
                    // StreamWriter above wrote the report.
                    string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + vbCr + vbLf + "Content-Type: {2}; charset=UTF-8" + vbCr + vbLf + vbCr + vbLf;
                    string header = string.Format(headerTemplate, paramName, fileName, contentType);
                    byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                    fs.Write(headerbytes, 0, headerbytes.Length);

                    FileStream streamFile = new FileStream(file, FileMode.Open, FileAccess.Read);
                    byte[] buffer = new byte[4096];
                    // totalLength here counts 4096-byte blocks, not bytes. Progress runs from 10
                    // up toward 90 while the file is copied. For a 10000-byte file: 1 + 10000/4096
                    // = 3 blocks, and the three reads report 10+80*1/3 = 36, 10+80*2/3 = 63 and
                    // 10+80*3/3 = 90.
                    int bytesRead = 0; int totalLength = (int)(1 + streamFile.Length / 4096);
                    int totalRead = 0;
                    while ((bytesRead = streamFile.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        fs.Write(buffer, 0, bytesRead);
                        totalRead++;
                        if ((uu != null))
                        {
                            uu(10 + 80 * totalRead / totalLength);
                        }
                    }


                    streamFile.Close();
                }

                // The closing boundary ends with two extra dashes, marking the end of the
                // multipart body.
                byte[] trailer = System.Text.Encoding.ASCII.GetBytes(vbCr + vbLf + "--" + boundary + "--" + vbCr + vbLf);
                fs.Write(trailer, 0, trailer.Length);

                WebResponse wresp = null;

                // This inner try keeps network failures from reaching the outer catch.
                // mapreportres then stays empty, so the result is classified as -1 and ue is still
                // called.
                try
                {

                    byte[] responseRaw = new byte[fs.Length];
                    fs.Position = 0;
                    fs.Read(responseRaw, 0, responseRaw.Length);
                    fs.Close();

                    wr.ContentLength = responseRaw.Length;

                    LogMgr.log(GetType().ToString(), "UploadLMSGrades -> requestLength:" + responseRaw.Length);

                    Stream rs1 = wr.GetRequestStream();
                    // Chunks are 10000 bytes here, ten times the other uploads, with the same
                    // last-chunk rule: for 25000 bytes the writes are 10000 then 15000.
                    int offset = 10000; int offsetCount = 0;
                    int totalLength = responseRaw.Length; int writeLength = 0;
                    int totalWriteLength = 0;
                    wr.AllowWriteStreamBuffering = false;
                    bool firstUpload = true;
                    if ((us != null))
                    {
                        us();
                    }
                    do
                    {
                        firstUpload = false;
                        if ((offsetCount + 2) * offset < totalLength)
                        {
                            writeLength = offset;
                        }
                        else
                        {
                            writeLength = totalLength - offsetCount * offset;
                        }
                        rs1.Write(responseRaw, offsetCount * offset, writeLength);
                        totalWriteLength += writeLength;
                        offsetCount += 1;
                        if ((uu != null))
                        {
                            // For bodies no larger than one chunk a fixed 90 is reported.
                            // Otherwise the percentage is taken over whole chunks, e.g. 25000
                            // bytes gives 100*1/2 = 50, then 100.
                            if ((totalLength > offset))
                            {
                                uu(100 * offsetCount / (totalLength / offset));
                            }
                            else
                            {
                                uu(90);
                            }
                        }
                    } while ((offsetCount + 1) * offset < totalLength | firstUpload);


                    rs1.Close();

                    // Request
                    HttpWebResponse resp = (HttpWebResponse)wr.GetResponse();
                    resp.Cookies = wr.CookieContainer.GetCookies(wr.RequestUri);
                    StreamReader streamReader = new StreamReader(resp.GetResponseStream(), _encoding);
                    mapreportres = streamReader.ReadToEnd();
                    mapreportres = mapreportres.Trim();

                }
                catch (Exception wex)
                {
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

                // Either the trimmed server reply or an empty string if sending or receiving
                // failed.
                string jsonResp = mapreportres;
                LogMgr.log(GetType().ToString(), "Uploadgrades (" + DateTime.Now + "): " + jsonResp);

                // An empty reply matches no marker and stays -1.
                int success = -1;
                if (jsonResp.ToLower().IndexOf("rs-ok") > 0 | jsonResp.ToLower().IndexOf("200") > 0)
                {
                    success = 0;
                }
                if (jsonResp.ToLower().IndexOf("rs-error") > 0)
                {
                    if (jsonResp.ToLower().IndexOf("username") > 0)
                    {
                        success = -2;
                    }
                    else
                    {
                        success = -1;
                    }
                }

                if ((ue != null))
                {
                    ue(success, jsonResp);
                }

                rs = success == 0 ? true : false;
            }
            catch (Exception webex)
            {
                LogMgr.log(GetType().ToString(), webex.Message);
            }
            return rs;
        }

        /// <summary>
        /// Public entry that always uses the Moodle multipart variant and forwards every argument
        /// unchanged.
        /// </summary>
        public bool uploadLMSGrades(FlowDomain.FlowSession liteSession, string courseId, string description, bool saveToGradeBook, UploadStart us = null, UploadUpdate uu = null, UploadEnd ue = null, bool personalReports = true, bool images = true)
        {
            return uploadLMSGrades_Moodle(liteSession, courseId, description, saveToGradeBook, us, uu, ue, personalReports, images);
        }

        /// <summary>
        /// Builds an update-devices XML listing the LMS user id and device id of each participant
        /// that has an LMS user id, and posts it as the xmlContent form field. It returns 0 without
        /// any request when no participant qualifies. On success it returns the number of devices
        /// sent; otherwise -1, or -2 when the reply's error mentions "username". For example, 3
        /// linked participants and an "rs-ok" reply give 3.
        /// </summary>
        public override int updateParticipantDevice(string courseId, List<FlowDomain.FlowParticipant> users)
        {
            bool firstUpload = true;

            int itemcount = 0;
            string xml = "<ecws-update-devices>";
            xml += "<rosterid>" + courseId + "</rosterid>";
            xml += "<devices>";

            // Participants without an LmsUserId are skipped and not counted, so itemcount counts
            // only the device elements actually written.
            foreach (FlowDomain.FlowParticipant student in users)
            {
                if (!string.IsNullOrEmpty(student.getStudent().LmsUserId))
                {
                    xml += "<device>";
                    xml += "<uid>" + student.getStudent().LmsUserId + "</uid>";
                    xml += "<did>" + student.getStudent().DeviceId + "</did>";
                    xml += "</device>";
                    itemcount++;
                }
            }
            xml += "</devices></ecws-update-devices>";

            // Returning before any request means an empty list never reaches the server.
            if (itemcount == 0)
            {
                return 0;
            }

            Encoding _encoding = Encoding.UTF8;
            int rs = -1;
            try
            {
                // Upload devices

                // Request
                HttpWebRequest req = null;
                req = (HttpWebRequest)WebRequest.Create(getUpdateDevicesURL());
                req.CookieContainer = _cookiesContainer;

                req.Method = "POST";
                req.KeepAlive = true;
                // As with the grades upload, the XML follows the field name without URL encoding.
                req.ContentType = "application/x-www-form-urlencoded";


                StringBuilder sbx = new StringBuilder();
                sbx.Append("xmlContent=");
                sbx.Append(xml);

                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sbx.ToString());
                req.ContentLength = bytes.Length;


                Stream rs1 = req.GetRequestStream();
                // Same chunking rule with 100-byte chunks and no progress callback. For 250 bytes
                // it writes 100, then 150.
                int offset = 100; int count = 0;
                int total = bytes.Length; int bytesToWrite = 0;
                int totalLength = 0;
                req.AllowWriteStreamBuffering = false;

                // firstUpload guarantees one write for bodies of 100 bytes or fewer; the loop also
                // clears it on its first pass.
                while ((count + 1) * offset < total | firstUpload == true)
                {
                    firstUpload = false;
                    if ((count + 2) * offset < total)
                    {
                        bytesToWrite = offset;
                    }
                    else
                    {
                        bytesToWrite = total - count * offset;
                    }
                    rs1.Write(bytes, count * offset, bytesToWrite);
                    totalLength += bytesToWrite;
                    count += 1;
                }
                rs1.Close();


                // Request

                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                resp.Cookies = req.CookieContainer.GetCookies(req.RequestUri);

                StreamReader streamReader = new StreamReader(resp.GetResponseStream(), _encoding);
                string jsonResp = streamReader.ReadToEnd();
                jsonResp = jsonResp.Trim();
                LogMgr.log(GetType().ToString(), "Update devices (" + DateTime.Now + "): " + resp.StatusCode + jsonResp);

                // Same marker classification as the grade uploads, so 0 means success, -2 an error
                // mentioning "username", and -1 anything else.
                int success = -1;
                if (jsonResp.ToLower().IndexOf("rs-ok") > 0 | jsonResp.ToLower().IndexOf("200") > 0)
                {
                    success = 0;
                }
                if (jsonResp.ToLower().IndexOf("rs-error") > 0)
                {
                    if (jsonResp.ToLower().IndexOf("username") > 0)
                    {
                        success = -2;
                    }
                    else
                    {
                        success = -1;
                    }
                }



                resp.Close();
                streamReader.Close();

                rs = success;

            }
            catch (Exception webex)
            {
                LogMgr.log(GetType().ToString(), webex.Message);
                rs = -1;
            }

            // A zero result is turned into the device count, so callers receive the number of
            // devices on success rather than 0.
            if (rs == 0)
            {
                rs = itemcount;
            }
            return rs;
        }

        /// <summary>
        /// Builds the grades XML for an upload: course id, encoded session description, maximum
        /// score, an empty session report, the host's hardware id, then one grade element per
        /// participant with an LMS user id. Each grade element holds the membership id, the device
        /// id, the total grade and that student's encoded HTML report. sessionId and frKy are
        /// accepted but not written into the XML.
        /// </summary>
        public string getXMLMoodleGrades(FlowDomain.FlowSession session, string idCourse, string sessionId, string sessionInfo, string frKy)
        {

            string xml = "<epsws><sessiongrades>";

            // Computed once and passed into every student report, so each report compares against
            // the same session average.
            double avgGrade = ExportManager.getSessionAverageGrade(session);

            xml += "<courseid>" + idCourse + "</courseid>";
            xml += "<sinfo><![CDATA[" + VPadManager.EncodeForVpad(sessionInfo) + "]]></sinfo>";
            // Numbers use the invariant culture with two decimals, so 7.5 is always written as
            // "7.50", even on systems whose culture uses a decimal comma.
            xml += "<maxgrade>" + session.GetSessionMaxScore().ToString("0.00", CultureInfo.InvariantCulture) + "</maxgrade>";
            xml += "<sreport><![CDATA[]]></sreport>";
            xml += "<clientid>" + FlowBaseConfig.HostHardwareId + "</clientid>";

            foreach (FlowDomain.FlowParticipant p in session.Participants)
            {
                // Participants without an LMS user id get no grade element and so receive no grade
                // on the server.
                if (!string.IsNullOrEmpty(p.getStudent().LmsUserId))
                {
                    xml += "<grade><userid>" + p.getStudent().LmsUserId + "</userid>";
                    xml += "<mid>" + p.getStudent().LmsCourseMembershipId + "</mid>";
                    xml += "<rid>" + p.FlowDevice.DeviceId + "</rid>";
                    xml += "<ugrade>" + session.GetUserTotalGrade(p).ToString("0.00", CultureInfo.InvariantCulture) + "</ugrade>";
                    // The student report is encoded with EncodeForVpad before going into a CDATA
                    // section, as the session description is.
                    xml += "<ureport><![CDATA[" + VPadManager.EncodeForVpad(ExportManager.GetStudentHTMLReport(session, p, avgGrade)) + "]]></ureport></grade>";
                }
            }

            xml += "</sessiongrades></epsws>";

            return xml;
        }

        // Starter moodle report
        public string getSimpleHTMLReport(string sessionId, string courseId, FlowDomain.FlowSession session, string frKy)
        {
            // Builds a stand-alone HTML summary: a title bar with the current time, a link that
            // opens the server's full report for this session, a session summary table, and for
            // each question a details table, an image block and a table of distinct responses.
            // Labels come from the resource manager. frKy, sessionId and courseId only appear in
            // URLs and in the image block.
            System.Text.StringBuilder sb = new StringBuilder();
            // The anonymous-user setting decides which participants count as voters; the same
            // count is recomputed for the summary table below.
            int totalVoters = session.GetEffectiveUserCount(FlowBaseConfig.AllowAnonUsers);
            string avg;
            double avgGrade = ExportManager.getSessionAverageGrade(session);
            avg = avgGrade.ToString("0.##");
            sb.AppendLine("<table border=0 cellpadding=0 cellspacing=0 width=641>");
            sb.AppendLine("<tr><td style=\"background:#FDC84A;\" colspan=4><FONT COLOR=\"#FFFFFF\" " + "FONT FACE=\"Calibri, Verdana, sans-serif\" STYLE=\"font-size: 20pt\">Flow2</FONT></td></tr>");
            sb.AppendLine("<tr style=\"font-family:Calibri, Verdana, sans-serif; font-size:18px;\"><td>" + System.DateTime.Now + "</td></tr>");
            sb.AppendLine("</table><br>");

            // The report link carries frKy as rk, the session id as fsk and the course id as id;
            // the values are not escaped.
            string urlRep = serverURL + "/ei-flow/extshowreport.php?rk=" + frKy + "&fsk=" + sessionId + "&id=" + courseId;

            sb.AppendLine("<a href='javascript:void(0);'  onclick=\"javascript:window.open('" + urlRep + "','rptwnd',' menubar=no, toolbar=no, scrollbars=yes, width=790,height=590');\">"
                + rm.GetString("lms_show_teacher_full_report") + "</a>");
            sb.AppendLine("<br><br>");
            sb.AppendLine("<table border=0 cellpadding=0 cellspacing=0 width=641>");
            sb.AppendLine("<tr><td style=\"background:#3B97CF;\" colspan=4><FONT COLOR=\"#FFFFFF\" FONT FACE=\"Calibri, Verdana, sans-serif\" STYLE=\"font-size: 16pt\">" + rm.GetString("lms_w1_summary") + "</FONT></td>");
            sb.AppendLine("</tr><tr style=\"font-family:Calibri, Verdana, sans-serif;\">");
            sb.AppendLine("<td>" + rm.GetString("lms_total_students") + "</td><td>" + session.GetEffectiveUserCount(FlowBaseConfig.AllowAnonUsers) + "</td>" + "<td>" + rm.GetString("lms_max_score") + "</td><td>" + session.GetSessionMaxScore() + "</td></tr>");
            sb.AppendLine("<tr style=\"font-family:Calibri, Verdana, sans-serif;\">");
            sb.AppendLine("<td>" + rm.GetString("lms_total_questions") + "</td><td>" + session.Questions.Count + "</td><td>" + rm.GetString("lms_avg_score") + "</td><td>" + avg + "</td>");
            sb.AppendLine("</tr></table><br><br>");
            string rightAns = null;
            string questionSummary = null;
            // nq is the one-based question number shown in each question's title bar.
            int nq = 1;

            foreach (FlowQuestion question in session.Questions)
            {
                // Averages the cumulative grade over the responses only when some exist, which
                // avoids dividing by zero.
                if (question.StudentResponses.Count > 0)
                {
                    double grd = question.GetCumulativeGrade() / question.StudentResponses.Count;
                    rightAns = grd.ToString();
                }
                else
                {
                    rightAns = "0";
                }
                if (totalVoters > 0)
                {
                    // Share of voters who answered, shown as a percentage. For example, 15
                    // responses out of 20 voters gives 0.75, written as "75 %"; with no voters "0
                    // %" is used.
                    double nv = (double)question.StudentResponses.Count / totalVoters;
                    questionSummary = nv.ToString("#0.# %");
                }
                else
                {
                    questionSummary = "0 %";
                }

                sb.AppendLine("<table border=0 cellpadding=0 cellspacing=0 width=641>");
                sb.AppendLine("<tr><td style=\"background:#B181B8;\" colspan=4><FONT COLOR=\"#FFFFFF\" " + "FONT FACE=\"Calibri, Verdana, sans-serif\" STYLE=\"font-size: 16pt\">"
                        + rm.GetString("lms_wn_question") + " " + nq + "</FONT></td>");
                sb.AppendLine("</tr><tr style=\"font-family:Calibri, Verdana, sans-serif;\">");

                sb.AppendLine("<td>" + rm.GetString("lms_question_id") + ":</td><td>" + question.getQuestionDefinition().ExternalId + "</td>"
                        + "<td>" + rm.GetString("lms_question_type") + ":</td><td>" + question.getQuestionDefinition().QuestionType + "</td></tr>");
                sb.AppendLine("<tr style=\"font-family:Calibri, Verdana, sans-serif;\">");

                sb.AppendLine("<td>" + rm.GetString("lms_question_title") + ":</td><td>" + question.getQuestionDefinition().Stem + "</td>"
                        + "<td>" + rm.GetString("lms_question_grade") + ":</td><td>" + question.getQuestionDefinition().Value.ToString("0.0") + "</td></tr>");
                sb.AppendLine("<tr style=\"font-family:Calibri, Verdana, sans-serif;\">");

                if (question.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse)
                {
                    sb.AppendLine("<td>" + rm.GetString("lms_right_answer") + ":</td><td>" + question.getQuestionDefinition().GetCorrectAnserwsLabel() + "</td>"
                            + "<td>" + rm.GetString("lms_question_penalty") + ":</td><td>" + question.getQuestionDefinition().Penalty.ToString("#0.# %") + "</td></tr>");
                }
                else
                {
                    sb.AppendLine("<td>" + rm.GetString("lms_right_answer") + ":</td><td>" + question.getQuestionDefinition().GetCorrectAnserwsLabel() + "</td>"
                            + "<td>" + rm.GetString("lms_question_penalty") + ":</td><td>" + question.getQuestionDefinition().Penalty.ToString("#0.# %") + "</td></tr>");
                }
                sb.AppendLine("<tr style=\"font-family:Calibri, Verdana, sans-serif;\">");
                sb.AppendLine("<td>" + rm.GetString("lms_total_answers") + "</td><td>" + question.getQuestionDefinition().Answers.Count + " (" + questionSummary + ")</td>"
                        + "<td>" + rm.GetString("lms_avg_score") + "</td><td>" + question.GetCumulativeGrade().ToString("0.0") + "</td></tr>");
                sb.AppendLine("</table><br><br>");

                // The image block is produced by ExportManager from the question's content path
                // and the session and course ids.
                sb.AppendLine(ExportManager.getMoodleImageHTML(session, sessionId, courseId, question.getQuestionDefinition().QuestionExtContent));

                sb.AppendLine("<br><br><br>");

                sb.AppendLine("<table border=0 cellpadding=2 cellspacing=0 width=641>");
                sb.AppendLine("<tr style=\"background:#A8D36B;font-family:Calibri, Verdana, sans-serif; font-size:16px; color:#FFFFFF;\" >");
                sb.AppendLine("<td>" + rm.GetString("lms_answer") + "</td><td>" + rm.GetString("lms_votes") + "</td><td>%</td>");
                sb.AppendLine("</tr>");

                string v = null;
                string fontColor = null;
                // Holds the response texts already shown, so each distinct answer gets one row
                // however many students gave it; the vote count in that row comes from
                // CountSameResponses.
                List<string> questionResponses = new List<string>();
                int rc = 0;
                foreach (FlowResponse response in question.StudentResponses)
                {
                    if (!questionResponses.Contains(response.Response))
                    {
                        // Color follows the first occurrence of that response text: green when it
                        // is marked correct, red otherwise.
                        if (response.IsCorrectResponse)
                        {
                            fontColor = "#3b9808";
                        }
                        else
                        {
                            fontColor = "#EE4624";
                        }
                        if (question.StudentResponses.Count > 0)
                        {
                            v = (question.CountSameResponses(response.Response) / session.Participants.Count).ToString("#0.# %");
                        }
                        else
                        {
                            v = "0 %";
                        }
                        sb.AppendLine("<tr style=\"font-family:Calibri, Verdana, sans-serif;font-size:14px; color:" + fontColor + ";\" >");
                        sb.AppendLine("<td>" + response.Response + "</td><td>" + question.CountSameResponses(response.Response) + "</td><td>" + v + "</td>");
                        sb.AppendLine("<tr>");
                        questionResponses.Add(response.Response);
                    }
                }

                sb.AppendLine("</table><br><br>");


                sb.AppendLine("<br>");
                nq += 1;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Upload a multipart http request.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="files"></param>
        /// <param name="nvc"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public string ProcessPostRequest(string url, string[] files, string fileparam, NameValueCollection nvc)
        {
            // Builds a multipart POST entirely in memory and sends it in one write, with default
            // credentials and the shared cookies. Each form field carries its own leading
            // boundary, then all files go under the fileparam name, each followed by a boundary,
            // then the closing trailer. It returns the trimmed reply. There is no exception
            // handling, so network and file errors propagate to the caller.
            long length = 0;

            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            req.Method = "POST";
            req.KeepAlive = true;
            req.Credentials = System.Net.CredentialCache.DefaultCredentials;
            req.CookieContainer = _cookiesContainer;

            //creating memory stream for storing full http request
            Stream memStream = new MemoryStream();

            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes(vbCr + vbLf + "--" + boundary + vbCr + vbLf);
            // The boundary is built into this template, so each form field starts its own part
            // without a separate boundary write.
            string formdataTemplate = vbCr + vbLf + "--" + boundary + vbCr + vbLf + "Content-Disposition: form-data; name=\"{0}\";" + vbCr + vbLf + vbCr + vbLf + "{1}";

            //Adding parameters to memory stream
            foreach (string key in nvc.Keys)
            {
                string formitem = string.Format(formdataTemplate, key, nvc[key]);
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                memStream.Write(formitembytes, 0, formitembytes.Length);
            }


            //Adding files to memory stream
            if (files != null)
            {
                memStream.Write(boundarybytes, 0, boundarybytes.Length);
                string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + vbCr + vbLf + " Content-Type: application/octet-stream" + vbCr + vbLf + vbCr + vbLf;

                // The file path itself is written as the part's filename, so the server sees the
                // full local path rather than just the name.
                for (int i = 0; i <= files.Length - 1; i++)
                {
                    string header = string.Format(headerTemplate, fileparam, files[i]);
                    byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                    memStream.Write(headerbytes, 0, headerbytes.Length);

                    // A missing or locked file throws here and aborts the whole request before
                    // anything is sent.
                    FileStream fileStream = new FileStream(files[i], FileMode.Open, FileAccess.Read);
                    byte[] buffer = new byte[1024];
                    int bytesRead = 0;
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        memStream.Write(buffer, 0, bytesRead);
                    }


                    memStream.Write(boundarybytes, 0, boundarybytes.Length);
                    fileStream.Close();
                }
            }

            byte[] trailer = System.Text.Encoding.ASCII.GetBytes(vbCr + vbLf + "--" + boundary + "--" + vbCr + vbLf);
            memStream.Write(trailer, 0, trailer.Length);

            // Setting ContentLength from the finished memory stream makes the declared size
            // exactly match the single write below.
            req.ContentLength = memStream.Length;

            Stream requestStream = req.GetRequestStream();

            memStream.Position = 0;
            byte[] tempBuffer = new byte[memStream.Length];
            memStream.Read(tempBuffer, 0, tempBuffer.Length);
            memStream.Close();
            requestStream.Write(tempBuffer, 0, tempBuffer.Length);
            requestStream.Close();

            // An error status from the server arrives here as an exception to the caller.
            WebResponse response = req.GetResponse();

            Stream stream2 = response.GetResponseStream();
            StreamReader reader2 = new StreamReader(stream2);
            string responseText = string.Empty;
            responseText = reader2.ReadToEnd();
            responseText = responseText.Trim();
            response.Close();
            req = null;
            response = null;
            return responseText;
        }

        /// <summary>
        /// Upload http file w/form parameters
        /// </summary>
        /// <param name="url"></param>
        /// <param name="file"></param>
        /// <param name="paramName"></param>
        /// <param name="contentType"></param>
        /// <param name="nvc"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public string HttpUploadFile(string url, string file, string paramName, string fileName, string contentType, NameValueCollection nvc)
        {
            // Streams a multipart POST directly to the request stream without buffering it first:
            // the form fields, then one file under paramName with the given file name and content
            // type, then the trailer. Response errors are caught and give an empty string. Errors
            // while opening the stream or writing the body are not caught and reach the caller.
            string responseText = string.Empty;
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes(vbCr + vbLf + "--" + boundary + vbCr + vbLf);

            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(url);
            wr.ContentType = "multipart/form-data; boundary=" + boundary;
            wr.Method = "POST";
            wr.KeepAlive = true;
            wr.Credentials = System.Net.CredentialCache.DefaultCredentials;
            wr.CookieContainer = _cookiesContainer;

            // The request stream is opened before any part is written, so the body is sent as it
            // is produced.
            Stream rs = wr.GetRequestStream();

            string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"" + vbCr + vbLf + vbCr + vbLf + "{1}";
            foreach (string key in nvc.Keys)
            {
                rs.Write(boundarybytes, 0, boundarybytes.Length);
                string formitem = string.Format(formdataTemplate, key, nvc[key]);
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                rs.Write(formitembytes, 0, formitembytes.Length);
            }

            // With a null file only the form fields and the trailer are sent.
            if (file != null)
            {
                rs.Write(boundarybytes, 0, boundarybytes.Length);
                string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + vbCr + vbLf + "Content-Type: {2}" + vbCr + vbLf + vbCr + vbLf;
                string header = string.Format(headerTemplate, paramName, fileName, contentType);
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                rs.Write(headerbytes, 0, headerbytes.Length);

                FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
                byte[] buffer = new byte[4096];
                int bytesRead = 0;
                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    rs.Write(buffer, 0, bytesRead);
                }

                fileStream.Close();
            }

            byte[] trailer = System.Text.Encoding.ASCII.GetBytes(vbCr + vbLf + "--" + boundary + "--" + vbCr + vbLf);
            rs.Write(trailer, 0, trailer.Length);
            rs.Close();

            WebResponse wresp = null;
            // Only reading the reply is guarded; on failure responseText stays empty, so callers
            // cannot tell an error from an empty reply.
            try
            {
                wresp = wr.GetResponse();
                Stream stream2 = wresp.GetResponseStream();
                StreamReader reader2 = new StreamReader(stream2);
                responseText = reader2.ReadToEnd();
                responseText = responseText.Trim();
            }
            catch (Exception wex)
            {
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

            return responseText;
        }

        private object escapeForURI(string uri)
        {
            // Escapes the value with Uri.EscapeDataString and then replaces any remaining '+' and
            // apostrophe with their percent codes. For example, a space becomes "%20". Returns
            // object, so callers rely on string concatenation to get the text.
            return System.Uri.EscapeDataString(uri).Replace("+", "%20").Replace("'", "%27");
        }





        /// <summary>
        /// Builds the XML sent by uploadLMSGrades_Educloud. It holds a session header (description,
        /// roster id, start time, host id, max score, grading range) and, per question in session
        /// order, a 1-based id, name, one or more body elements chosen by content type, the type,
        /// the correct-answer label, the choice count, value, penalty and the answers of students
        /// with an LMS user id.
        /// </summary>
        public string GetEduCloudXMLGrades(string idCourse, string sessionInfo, FlowSession session)
        {
            string cr = "\r";
            string lf = "\n";
            string crlf = "\r\n";

            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><ecws>" + "\t<ecsession>";
            xml += "<description><![CDATA[" + sessionInfo + "]]></description>";
            xml += "<rosterid>" + idCourse + "</rosterid>";
            // Quoted literals fix the date separators, so the output is always year-month-day with
            // colons in the time, surrounded by spaces inside the element.
            xml += "<date> " + session.StartTime.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss") + " </date>";
            xml += "<hostid>AECABE00123123123</hostid>";
            xml += "<maxscore>" + session.GetSessionMaxScore().ToString("0.00", CultureInfo.InvariantCulture) + "</maxscore>";
            // The grading range comes from DomainConfig, not from the session, and is written with
            // two invariant decimals.
            xml += "<maxgrade>" + FlowDomain.DomainConfig.Grading_max.ToString("0.00", CultureInfo.InvariantCulture) + "</maxgrade>";
            xml += "<mingrade>" + FlowDomain.DomainConfig.Grading_min.ToString("0.00", CultureInfo.InvariantCulture) + "</mingrade>";

            xml += "<questions>";
            int cnt = 1;
            foreach (FlowQuestion question in session.Questions)
            {
                xml += "<question>";
                xml += "    <id><![CDATA[" + VPadManager.EncodeForVpad(cnt.ToString()) + "]]></id>";
                xml += "\t<name><![CDATA[" + VPadManager.EncodeForVpad(question.getQuestionDefinition().ExternalId + " - " + question.getQuestionDefinition().Stem) + "]]></name>";
                int imgWidth = 400;
                int imgHeight = 300;

                // These checks are independent ifs, so some content types produce more than one
                // body. An Image question gets the raw content here and a link to it below; a Text
                // question gets a link below and a paragraph further down.
                if (question.getQuestionDefinition().QuestionExtContentType == FlowContentType.Image)
                {
                    xml += "<body><![CDATA[" + VPadManager.EncodeForVpad(question.getQuestionDefinition().QuestionExtContent) + "]]></body>";
                }
                if (question.getQuestionDefinition().QuestionExtContentType == FlowContentType.YOUTUBEURL)
                {
                    // The content is turned into a YouTube URL by URLUtils and written as a link
                    // that opens in a separate window.
                    dynamic txturl = URLUtils.GetYoutubeUrl(question.getQuestionDefinition().QuestionExtContent);
                    xml += "<body><![CDATA[" + VPadManager.EncodeForVpad("<A href='" + txturl + "' target='_newWndLink'>" + txturl + "</A>") + "]]></body>";
                }

                if (question.getQuestionDefinition().QuestionExtContentType == FlowContentType.Text | question.getQuestionDefinition().QuestionExtContentType == FlowContentType.Image)
                {
                    xml += "<body><![CDATA[" + VPadManager.EncodeForVpad("<A href='" + question.getQuestionDefinition().QuestionExtContent + "' target='_newWndLink'>"
                        + question.getQuestionDefinition().QuestionExtContent + "</A>") + "]]></body>";
                }
                // For File content the body links to a player page, passing the fixed 400 by 300
                // size and the content path as query parameters.
                if (question.getQuestionDefinition().QuestionExtContentType == FlowContentType.File)
                {
                    string playerurl = "http://media.example/flow/vs/player.jsp?w=" + imgWidth + "&h=" + imgHeight + "&sr=" + question.getQuestionDefinition().QuestionExtContent;
                    xml += "<body><![CDATA[" + VPadManager.EncodeForVpad("<A href='" + playerurl + "' target='_newWndLink'>"
                        + playerurl + "</A>") + "]]></body>";
                }

                if (question.getQuestionDefinition().QuestionExtContentType == FlowContentType.HTMLContent)
                {
                    xml += "<body><![CDATA[" + VPadManager.EncodeForVpad(question.getQuestionDefinition().questionEmbedded) + "]]></body>";
                }

                if (question.getQuestionDefinition().QuestionExtContentType == FlowContentType.Text)
                {
                    string textBody = question.getQuestionDefinition().QuestionExtContent;
                    // Only LF characters become <br>; a CR from a CR LF pair stays in the text.
                    textBody = textBody.Replace(lf, "<br>");
                    xml += "<body><![CDATA[" + VPadManager.EncodeForVpad("<p style ='text-size:" + FlowDomain.DomainConfig.Vpad_PictureQuality + ";'>" + textBody + "</p>") + "]]></body>";
                }

                // The content type enum is written by name, unencoded, outside CDATA.
                xml += "\t<bodytype>" + question.getQuestionDefinition().QuestionExtContentType + "</bodytype>";
                xml += "\t<type><![CDATA[" + VPadManager.EncodeForVpad((question.getQuestionDefinition().QuestionType).ToString()) + "]]></type>";

                if (question.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse)
                {
                    xml += "\t<answer><![CDATA[" + question.getQuestionDefinition().GetCorrectAnserwsLabel() + "]]></answer>";
                }
                else
                {
                    xml += "\t<answer><![CDATA[" + question.getQuestionDefinition().GetCorrectAnserwsLabel() + "]]></answer>";
                }

                // The number of defined answers is reported as the choice count, not the number of
                // student responses.
                xml += "\t<choices>" + question.getQuestionDefinition().Answers.Count + "</choices>";

                xml += "\t<value>" + question.getQuestionDefinition().Value.ToString("0.00", CultureInfo.InvariantCulture) + "</value>";
                xml += "\t<penalty>" + question.getQuestionDefinition().Penalty.ToString("0.00", CultureInfo.InvariantCulture) + "</penalty>";
                xml += "\t<noanswer>0</noanswer>";

                int nCodedAnwsers = 0;
                xml += "<answers>";

                // Each response's student is cast to FlowParticipant, and only students with an
                // LMS user id are written, each with the response text and its value to two
                // invariant decimals.
                foreach (FlowResponse response in question.StudentResponses)
                {
                    FlowParticipant tmpstudent = response.TeachingSessionStudent as FlowParticipant;

                    if (!string.IsNullOrEmpty(tmpstudent.getStudent().LmsUserId))
                    {
                        nCodedAnwsers++;
                        xml += "\t    <answer>";
                        xml += "\t\t\t<sid>" + tmpstudent.getStudent().LmsUserId + "</sid>";
                        xml += "\t\t\t<ganswer><![CDATA[" + response.Response + "]]></ganswer>";
                        xml += "\t\t\t<value>" + response.Value.ToString("0.00", CultureInfo.InvariantCulture) + "</value>";
                        xml += "\t\t</answer>";
                    }
                }

                xml += "</answers>";
                // Logs how many responses were written out of all responses, e.g. "Usuarios:
                // 18/20" when two students had no LMS user id.
                LogMgr.log(GetType().ToString(), "Usuarios: " + nCodedAnwsers + "/" + question.StudentResponses.Count);
                xml += "</question>";
                cnt++;
            }

            xml += "</questions>";

            xml += "</ecsession></ecws>";

            return xml;
        }

        /// <summary>
        /// Login GETs this script with the escaped user name and password in the query.
        /// </summary>
        public override String getLoginURL()
        {
            return this.getBaseURL() + "extauth.php";
        }

        public override String getUploadURL()
        {
            return this.getBaseURL() + "extprocessgrades.php";
        }

        /// <summary>
        /// Points at the same script as getUploadURL. The grade uploads post xmlGrades or xmlgrades
        /// fields, while updateParticipantDevice posts xmlContent.
        /// </summary>
        public override String getUpdateDevicesURL()
        {
            return this.getBaseURL() + "extprocessgrades.php";
        }

        /// <summary>
        /// Each call sends a new request, and it returns null on failure. It also replaces the
        /// class packs returned by getClassPacks.
        /// </summary>
        public override List<LMSCourse> getCourses()
        {
            return loadCourses();
        }

        public override List<LMSGroup> getGroups()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the packs stored by the last successful course load, or null if courses have
        /// never loaded.
        /// </summary>
        public override List<LMSClassPack> getClassPacks()
        {
            return this._classpacks;
        }

        /// <summary>
        /// Always passes an empty group, so the query carries an empty idg. The result is not
        /// stored for getLMSUser.
        /// </summary>
        public override List<LMSUser> getUsers(string IdCourse)
        {
            return loadUsers(IdCourse, string.Empty);
        }

        /// <summary>
        /// The upload entry point for callers; it forwards to uploadLMSGrades and so to the Moodle
        /// multipart variant.
        /// </summary>
        public override bool uploadResults(FlowDomain.FlowSession liteSession, string courseId, string description, bool saveToGradeBook, UploadStart us = null, UploadUpdate uu = null, UploadEnd ue = null, bool personalReports = true, bool images = true)
        {
            return this.uploadLMSGrades(liteSession, courseId, description, saveToGradeBook, us, uu, ue, personalReports, images);
        }

        public override List<LMSCourse> getLMSCourses()
        {
            throw new NotImplementedException();
        }
    }
}
