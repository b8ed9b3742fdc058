/*
 * Carries one flag, DoLock, which the constructor sets, so receivers can tell a lock request from
 * an unlock request.
 */
using garviNo.Cornerstone.Messaging;
using System.Windows;
using garviNo.TestBuilder.ViewModels;

namespace garviNo.TestBuilder.Messages
{
    public class LockUnlockMainWindowMessage : Message
    {
        public bool DoLock;
        public LockUnlockMainWindowMessage(bool doLock)
        {
            this.DoLock = doLock;
        }
    }
}
