using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Resources;
using Microsoft.Win32;
using System.IO;

using FlowDomain;
using garviNo.Cornerstone.Configuration;

using garviNo.FlowUtils.Services;

namespace garviNo.FlowUtils.Services {
    /// <summary>
    /// Static helpers for video embed links, web requests, serial-port discovery in the registry,
    /// and text encoding.
    /// </summary>
    public static class URLUtils {

        /// <summary>
        /// Each base URL ends with "/".
        /// </summary>
        public static Dictionary<string, string> UrlHomeworkConnetions = new Dictionary<string, string>() {
            {"#alv","http://192.168.1.7:8080/"},         
	        {"#alvMac","http://192.168.1.8:8081/HWServer/"},
            {"#dev","http://203.0.113.60/"},              
	        {"#pub","https://hws-main.example/"},
            // A homework server on this computer (stubs/HomeworkServer listens here by default).
            {"#local","http://127.0.0.1:8642/"}
        };

        public static string GetYouTubeID(string youTubeUrl) {
            string YoutubeID = string.Empty;
            if (string.IsNullOrEmpty(youTubeUrl)){
                return string.Empty;
            }
            if (youTubeUrl.Contains("/embed/") && youTubeUrl.Contains("www.youtube")){
                // 7 is the length of "/embed/". No ID is returned if fewer than 11 characters
                // follow.
                int key = youTubeUrl.IndexOf("/embed/") + 7;
                if (youTubeUrl.Length - key < 11) return string.Empty;
                string YoutubeIDFromUrl = youTubeUrl.Substring(key, 11);
                YoutubeID = YoutubeIDFromUrl;
            }else{
                Match match = Regex.Match(youTubeUrl, @"^[^v]+v=(.{11}).*", RegexOptions.IgnoreCase);
                if (match.Success){
                    YoutubeID = match.Groups[1].Value;
                }
            }
            return YoutubeID;
        }

        public static string GetYoutubeUrl(string youtubeId) {
            return "http://www.youtube.com/embed/" + youtubeId + "?html5=1";
        }

        //we want all youtube content to be embedded and displayed in html5 player
        public static string GetYoutubeUrlContent(string url){
            string urlToReturn;
            string youtubeTemplate = string.Empty;
            //Embed and force html5 player
            if (url.Contains("/embed/") && url.Contains("www.youtube")){
                //Force HTML5 and check if its ALREADY the Force HTML5 URL
                if (url.Contains("?html5=1")){
                    urlToReturn = url;
                }else{
                    urlToReturn = url + "?html5=1";
                }
            }else{//Not a YouTube URL, we'll call the method to return the embedded url with html5
                string YoutubeID = GetYouTubeID(url);
                // When no id can be extracted, the result is an empty string rather than the
                // original url.
                if (string.IsNullOrWhiteSpace(YoutubeID)){
                    urlToReturn = string.Empty;
                }else{
                    urlToReturn = "http://www.youtube.com/embed/" + YoutubeID + "?html5=1";
                }
            }
            youtubeTemplate += urlToReturn;
            return youtubeTemplate;
        }

        /// <summary>
        /// Any failure returns the exception message in place of the page content.
        /// </summary>
        public static string getURLContent(string baseURL) {
            string TotalLine = string.Empty;
            try {
                //Create new WebClient instance
                WebClient myWebClient = new WebClient();
                //Download Data
                System.IO.Stream myStream = myWebClient.OpenRead(baseURL);
                //Download data to variable
                StreamReader DataReader = new StreamReader(myStream);
                string Line = string.Empty;
                Line = DataReader.ReadLine();
                while (Line != null){
                    // Line breaks are dropped, so "a\nb" becomes "ab".
                    TotalLine += Line;
                    Line = DataReader.ReadLine();
                }
            }
            catch (Exception e) {
                return e.Message;
            }
            return TotalLine;
        }

        /// <summary>
        /// The result is keyed by port name, e.g. "COM10".
        /// </summary>
        public static Dictionary<string, FlowDevice> BuildPortNameHash(List<string> portsToMap, string ActiveServiceFliter) {
            Dictionary<string, FlowDevice> targetMap = new Dictionary<string, FlowDevice>();
            // use main key of current control set to get backup of registry entries for all enumerated devices
            MineRegistryForPortName(@"SYSTEM\CurrentControlSet\Enum", targetMap, portsToMap, ActiveServiceFliter);
            return targetMap;
        }

        /// <summary>
        /// Walks the registry recursively. A key with a "Device Parameters" subkey counts as a
        /// device node and is not descended further. An exception ends only the current branch,
        /// because each call catches its own.
        /// </summary>
        public static void MineRegistryForPortName(string startKeyPath, Dictionary<string, FlowDevice> targetMap, List<string> portsToMap, string ActiveServiceFliter) {
            //escape if we found all the ports we need to map
            if (targetMap.Count >= portsToMap.Count) {
                return;
            }

            //mine each node recursively
            RegistryKey rk = Registry.LocalMachine;
            try {
                // A missing or unreadable key makes OpenSubKey return null. GetSubKeyNames then
                // throws and the catch skips the branch.
                RegistryKey startKey = rk.OpenSubKey(startKeyPath);
                List<string> subkeyNames = new List<string>(startKey.GetSubKeyNames());
                //we have a winner, assuming value exists!
                if (subkeyNames.Contains("Device Parameters") & startKeyPath != @"SYSTEM\CurrentControlSet\Enum") {

                    //Filter via Service
               
                     if (!(string.IsNullOrEmpty(ActiveServiceFliter))){
                         //Try and get the property for a comms port i.e. 006 in .../USB/USB_SERIAL_COMMPORT_DRIVER/SERIAL_COMMPORT_DRIVER/SERIAL_COMMPORT_DRIVER/006' 
                         var CompareService = Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + startKeyPath, @"Service", null);
                         // The filter is a substring match, e.g. "FTSER" matches "FTSER2K".
                         if(CompareService == null || !(CompareService.ToString().Contains(ActiveServiceFliter))) {
                                return;
                         }
                     }

                    //Try and get the property for a comms port i.e. 'COM10'
                    var DevicePortName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + startKeyPath + @"\Device Parameters", @"PortName", null);
                    // top-value is port name, Path is serial number hashability owner.  Add to hash map if name matches requested list
                    if (DevicePortName == null || !(portsToMap.Contains(DevicePortName.ToString()))) {
                        return;
                    }

                    //Try and get the property of port name, used to populate friendlyNameChecking 'DevicesByNameTest'
                    var friendlyName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + startKeyPath, "FriendlyName", null);
                    string friendlyNameChecking = "N/A";
                        // top-value is port name, Path is serial number hashability owner.  Add to ha
                        if (friendlyName != null) {
                            friendlyNameChecking = friendlyName.ToString();
                        }
                        // Add portname to friendlyNameChecking if its not apart of it
                        if (!(friendlyNameChecking.Contains(DevicePortName.ToString()))){
                            // For example, "USB Serial Port" and COM10 give "USB Serial Port
                            // (COM10)". A missing friendly name gives "N/A (COM10)".
                            friendlyNameChecking = string.Format("{0} ({1})", friendlyNameChecking, DevicePortName);
                        }

                    //Get Active Service, should only be two: USB_SERIAL_COMMPORT_DRIVER and FTSER2K
                    var ActiveService = Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + startKeyPath + @"\Control", "ActiveService", null);
                    FlowDomain.FlowDevice device = new FlowDomain.FlowDevice();
                    device.name = friendlyNameChecking;
                    device.address = DevicePortName.ToString();
                    device.DeviceType = ((ActiveService != null) ? FlowDeviceType.FOCUS_SENMATIC : FlowDeviceType.EIBEAM_UID).ToString();
                    // Uses the indexer, so a second device on the same port name replaces the
                    // first.
                    targetMap[DevicePortName.ToString()] = device;
                }else{
                    foreach (string key in subkeyNames) {
                        MineRegistryForPortName(startKeyPath + @"\" + key, targetMap, portsToMap, ActiveServiceFliter);
                    }
                }
            }
            catch (Exception) {
                //something went wrong, registry ops can sometimes throw exceptions
            }
            return;
        }

        // validate the url is reachable via regex.
        // once it says 'true' however, must call 'IsValidUrl' func to ensure that the url can be accessed on internet without
        // a 404 error
        public static bool IsValidURLUsingRegEx(string url) {
            bool valid;
            Regex rx = new Regex(@"^http(s)?://([\w-]+\.)*[\w-]+(:\d+)?(/.*)?$",
                RegexOptions.IgnoreCase);
            // A null url throws here.
            Match match = rx.Match(url);
            valid = match.Success;
            Regex urlRegex = new Regex(@"^[(http|https)://]*([\w+?\.\w+])+([a-zA-Z0-9\~\!\@\#\$\%\^\&\*\(\)_\-\=\+\\\/\?\.\:\;\'\,]*)?$");
            valid = valid && urlRegex.IsMatch(url);
            return valid;
        }

        /// <summary>
        /// Returns false for any exception. This includes malformed urls and the WebException that
        /// GetResponse throws for 4xx and 5xx statuses.
        /// </summary>
        public static bool IsValidUrl(string url) {
            try {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                WebResponse response = request.GetResponse();
                // Closing releases the connection, so repeated checks do not use up the connection
                // pool.
                response.Close();
                return true;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Removes tabs and line breaks, so "a\tb\r\nc" becomes "abc". Empty input returns empty;
        /// null throws.
        /// </summary>
        public static string EscapeHtmlString(string s) {
            string[] str = s.Split(new char[] { '\t', '\r', '\n' });
            return str.Aggregate((str1, str2) => str1 + str2);
        }

        public static string EscapeHtmlString2(string s) {
            if (string.IsNullOrEmpty(s)) {
                return s;
            }
            string[] str = s.Split(new char[] { '\t', '\r', '\n' });
            s = str.Aggregate((str1, str2) => str1 + str2);
            // CDATA markers are removed after whitespace removal, and the text between them is
            // kept.
            s = s.Replace("<![CDATA[", string.Empty);
            s = s.Replace("]]>", string.Empty);
            return s;
        }

        /// <summary>
        /// Escapes 32000 characters at a time, so each Uri.EscapeDataString call stays within the
        /// input length .NET Framework accepts. For example, 70000 characters become chunks of
        /// 32000, 32000 and 6000. Null or empty input gives "".
        /// </summary>
        public static string EncodeForVpad(string msg) {
            string temp = string.Empty;
            const int sizeLimit = 32000;
            int i = 0;
            if (string.IsNullOrEmpty(msg)) {
                msg = string.Empty;
            }
            while ((i * sizeLimit) < msg.Length) {//mas o menos cuanto pesa cada parte
                int startIndex = i * sizeLimit;
                int length = sizeLimit;
                if ((length + startIndex) > msg.Length) {
                    length = msg.Length - (i * sizeLimit);
                }
                temp += Uri.EscapeDataString(msg.Substring(startIndex, length)).Replace("+", "%20").Replace("'", "%27");//escapando el string ese y concadenando
                i++;
            }
            return temp;
        }

        /// <summary>
        /// Uses the same 32000-character chunking. After unescaping, any "%20" or "%27" left in the
        /// text becomes "+" or "'", so "%2520" ends up as "+".
        /// </summary>
        public static string DecodeEncodeForVpad(string msg) {
            string temp = string.Empty;
            const int sizeLimit = 32000;
            int i = 0;
            if (string.IsNullOrEmpty(msg)) {
                msg = string.Empty;
            }
            int startIndex = 0;
            while (startIndex < msg.Length) {//mas o menos cuanto pesa cada parte
                int length = sizeLimit;
                if ((length + startIndex) > msg.Length) {
                    length = msg.Length - startIndex;
                } else {
                    length = AdjustChunkLength(msg, startIndex, length);
                }
                temp += Uri.UnescapeDataString(msg.Substring(startIndex, length)).Replace("%20", "+").Replace("%27", "'");
                startIndex += length;
                i++;
            }
            return temp;
        }

        // Moves a chunk end so it does not split a percent escape or a multi-byte UTF-8 sequence.
        private static int AdjustChunkLength(string msg, int startIndex, int length) {
            int end = startIndex + length;
            if (end >= msg.Length) {
                return length;
            }
            if (msg[end - 1] == '%') {
                end -= 1;
            } else if (msg[end - 2] == '%') {
                end -= 2;
            }
            int steps = 0;
            while (steps < 3 && end - 3 > startIndex && end + 1 < msg.Length && msg[end] == '%'
                   && "89ABab".IndexOf(msg[end + 1]) >= 0 && msg[end - 3] == '%') {
                end -= 3;
                steps++;
            }
            return end - startIndex;
        }
    }
}
