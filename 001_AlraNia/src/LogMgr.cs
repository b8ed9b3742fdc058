using System;
using System.IO;
using System.Threading;

namespace AlraNia
{
    /// <summary>
    /// Appends timestamped lines to a file when enabled is true. Write errors are swallowed, so
    /// entries can be lost silently.
    /// </summary>
    public class LogMgr
    {
        public static bool enabled = false;
        public static String outFile = "alrania.log";

        public static void log(String component, String msg)
        {
            // Locks on the outFile string instance, so assigning a new outFile changes the lock
            // object and two threads may then write unsynchronized.
            lock (outFile)
            {
                if (enabled)
                {
                    try
                    {

                        StreamWriter sw = File.AppendText(outFile);
                        // Line format: date time->component (managed thread id)->message.
                        sw.WriteLine("{0:yyyy-MM-dd} {0:HH:mm:ss}->{1} ({2})->{3}", DateTime.Now, component, Thread.CurrentThread.ManagedThreadId, msg);
                        sw.Close();
                    }
                    //If something goes wrong it can be that the file is beeing deleted while commiting or something ...
                    catch (Exception)
                    {
                        //swallow-
                    }
                }
            }
        }
    }
}
