using System;
using System.IO;
using System.Linq;

using Microsoft.Win32;
using System.Windows;
using System.Diagnostics;

namespace garviNo.Cornerstone.Utility
{
    public class FileUtility
    {
        public FileUtility() {}

        /// <summary>
        /// Check if a string is the path of an existing file or directory.
        /// </summary>
        /// <returns>true if str is a file path</returns>
        public static bool IsFilePath(string candidate)
        {
            bool bIsFilePath = false;

            try
            {
                if (File.Exists(candidate))
                {
                    bIsFilePath = true;
                }
                else if (Directory.Exists(candidate))
                {
                    bIsFilePath = true;
                }
            }
            catch (System.Exception) {}

            return bIsFilePath;
        }

        /// <summary>
        /// Check if a string is a valid filepath. Either local or a remote URI.
        /// </summary>
        public static bool IsFilePathValid(string path)
        {
            bool isValid = false;
            bool isFilePath = IsFilePath(path);

            if (isFilePath)
            {
                // An existing local path is valid; anything else is judged as a URI, so
                // "example.com" counts as valid.
                isValid = File.Exists(path) || Directory.Exists(path);
            }
            else
            {
                isValid = IsUriValid(path);
            }

            return isValid;
        }


        /// <summary>
        /// Open a file, folder or web page with its default handler.
        /// </summary>
        /// <param name="path"></param>
        public static void OpenFile(string path)
        {
            OpenFile(path, null);
        }

        /// <summary>
        /// Open a file, folder or web page with its default handler, passing the given arguments.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="args"></param>
        public static void OpenFile(string path, string args)
        {
            if (!path.Contains("//") && !FileUtility.IsFilePath(path)) // must be a webpage
            {
                path = "http://" + path;
            }
            ProcessStartInfo startInfo = null;

            // Unified Launch code 
            if (Platform.isWindows)
            {
                if (args == null)
                {
                    startInfo = new ProcessStartInfo(path);
                }
                else
                {
                    startInfo = new ProcessStartInfo(path, args);
                }
                try
                {
                    // If no default handler can start the target, the shell's Open With dialog is
                    // shown instead. An exception from that fallback propagates to the caller.
                    Process.Start(startInfo);
                }
                catch (System.Exception)
                {
                    startInfo = new ProcessStartInfo("rundll32.exe", string.Format("shell32.dll, OpenAs_RunDLL {0}", path));
                    Process.Start(startInfo);
                }
            }

            // old Mac code; Linux opens the same way with xdg-open
            if (Platform.isMac || Platform.isLinux)
            {
                // Double quotes are escaped so the path reaches the opener as one quoted argument.
                // args is appended unescaped.
                string escapedPath = path.Replace("\"", "\\\"");
                string opener = Platform.isMac ? "open" : "xdg-open";
                if (args == null)
                {
                    startInfo = new ProcessStartInfo(opener, "\"" + escapedPath + "\"");
                }
                else
                {
                    startInfo = new ProcessStartInfo(opener, "\"" + escapedPath + "\" " + args);
                }
                // The opener runs directly, without shell execution.
                startInfo.UseShellExecute = false;
                Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Check if a string is a valid uri
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        static bool IsUriValid(string uri)
        {
            bool isValid = false;

            try
            {
                string url = uri;
                if (!url.Contains("//"))
                {
                    url ="http://" + url;
                }
                Uri uriResult = new System.Uri(url);
                
                // Parsing alone accepts some strings that are not well-formed, such as ones with
                // unescaped spaces; this check rejects them.
                isValid = uriResult.IsWellFormedOriginalString();
            }
            catch (System.Exception) {}

            return isValid;
        }

        /// <summary>
        /// Recursive copy that overwrites existing files. Any source path containing ".svn"
        /// anywhere is skipped with its whole subtree. An empty dst throws on the index below.
        /// </summary>
        public static void CopyDirectory(string src, string dst)
        {
            // We want to avoid the SVN Directories
            if (!src.Contains(".svn"))
            {
                // A trailing separator is needed because file and directory names are concatenated
                // directly onto dst.
                if (dst[dst.Length - 1] != Path.DirectorySeparatorChar)
                    dst += Path.DirectorySeparatorChar;

                if (!Directory.Exists(dst))
                {
                    Directory.CreateDirectory(dst);
                }
                
                String[] fileList = Directory.GetFiles(src);
                String[] directoryList;
                
                foreach (string file in fileList)
                {
                    File.Copy(file, dst + Path.GetFileName(file), true);
                }
                
                directoryList = Directory.GetDirectories(src);
                
                foreach (string directory in directoryList)
                {
                    CopyDirectory(directory, dst + Path.GetFileName(directory));
                }
            }
        }
    }
}
