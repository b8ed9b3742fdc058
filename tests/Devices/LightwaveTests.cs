/*
 * Tests for the Lightwave presenter-device code, using small in-test implementations of the
 * interfaces that code calls. KeystrokeRecorder records keystrokes instead of sending them, and
 * SentMessages records the button clicks sent to a presenter device. PadView and Pad supply a
 * student pad's view and an always-connected device. The tests check three things: keyboard
 * buttons become keystrokes, pen state becomes button clicks on the right pages, and student pads
 * receive multi-user regions and are announced on the router. Tests that replace container
 * registrations put the earlier ones back in finally blocks.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Lightwave.Core;
using Lightwave.Core.AnnotationTools;
using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using Xunit;

namespace Tests.Devices
{
    [Collection("DeviceManager")]
    public class LightwaveTests
    {
        /// <summary>
        /// Records each keystroke with whether Shift was held, in call order; the cursor, clipboard
        /// and mouse methods do nothing.
        /// </summary>
        private class KeystrokeRecorder : IInputAutomationManager
        {
            public readonly List<KeyValuePair<CrossPlatformKeyCode, bool>> Keys = new List<KeyValuePair<CrossPlatformKeyCode, bool>>();
            public void SynthesizeKeystroke(CrossPlatformKeyCode keyCode, bool withShift) { Keys.Add(new KeyValuePair<CrossPlatformKeyCode, bool>(keyCode, withShift)); }
            public void MoveSystemCursor(int x, int y, bool isLeftDown, bool isRightDown) { }
            public void MoveSystemCursorRelative(float x, float y, bool isLeftDown, bool isRightDown) { }
            public void PlaceImageOnClipboard(string filename) { }
            public void SynthesizeMouseClick(int x, int y) { }
            public void JiggleMouse() { }
        }

        /// <summary>
        /// Always connected, with device id 5, and keeps every sent message as a
        /// ButtonClickDeviceMessage in send order.
        /// </summary>
        private class SentMessages : IDeviceTransceiver
        {
            public readonly List<ButtonClickDeviceMessage> Clicks = new List<ButtonClickDeviceMessage>();
            public event DeviceMessenger.CommunicationErrorHandler OnCommunicationError { add { } remove { } }
            public uint DeviceId { get { return 5; } }
            public void Disconnect() { }
            public bool HandleMessage(IDeviceTransceiver source, IDeviceMessage message) { return false; }
            public bool IsConnected { get { return true; } }
            public bool SendMessage(IDeviceMessage message) { Clicks.Add((ButtonClickDeviceMessage)message); return true; }
            public bool CanShowPrompts { get { return false; } }
        }


        private class PadView : IStudentAnnotationDeviceView
        {
            public MultiUserRegion Region { get; set; }
            public bool IsPresenter { get; set; }
            public string MultiUserName { get; set; }
            public bool IsAnnotationLocked { get; set; }
            public void HandleMultiUserSessionEnded() { }
        }

        /// <summary>
        /// A student pad with the given device id that is always connected and reports success for
        /// every message.
        /// </summary>
        private class Pad : IDeviceTransceiver
        {
            public Pad(uint id) { DeviceId = id; }
            public event DeviceMessenger.CommunicationErrorHandler OnCommunicationError { add { } remove { } }
            public uint DeviceId { get; private set; }
            public void Disconnect() { }
            public bool HandleMessage(IDeviceTransceiver source, IDeviceMessage message) { return false; }
            public bool IsConnected { get { return true; } }
            public bool SendMessage(IDeviceMessage message) { return true; }
            public bool CanShowPrompts { get { return false; } }
        }

        /// <summary>Presenter keyboard buttons become keystrokes on the desktop; the French page gives accents.</summary>
        [Fact]
        public void KeyboardButtonsBecomeDesktopKeystrokes()
        {
            DeviceTestContainer.Ensure();
            var keys = new KeystrokeRecorder();
            IInputAutomationManager previous = null;
            // Keeps the existing mapping so it can be restored; an ArgumentException means nothing
            // was mapped.
            try { previous = ApplicationContainer.Instance.ResolveConcrete<IInputAutomationManager>(); } catch (System.ArgumentException) { }
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<IInputAutomationManager>(keys);
            try
            {
                var layout = new KeyboardLayout();
                layout.HandleButton(ControlMap.PageId.EnglishUpperLayout, 10, false);       // the 1 key on every English page
                layout.HandleButton(ControlMap.PageId.EnglishUpperLayout, 51, false);       // question mark
                // The French setting changes what the later keyboard button gives, so shifted
                // button 19 yields an upper-case A with grave.
                layout.LanguageCode = LanguageCode.FRENCH;
                layout.HandleButton(ControlMap.PageId.EnglishLowerNumbersLayout, 19, true); // A grave, shifted
                layout.HandleButton(ControlMap.PageId.Lesson, 10, false);                   // not a keyboard page: nothing sent
            }
            finally
            {
                // When nothing was mapped before the test, the recorder stays registered
                // afterwards.
                if (previous != null) ApplicationContainer.Instance.RegisterInstanceAsSingleton(previous);
            }

            // Three keystrokes, not four, because the Lesson-page button adds none.
            Assert.Equal(new[]
            {
                new KeyValuePair<CrossPlatformKeyCode, bool>(CrossPlatformKeyCode.NumPad1, false),
                new KeyValuePair<CrossPlatformKeyCode, bool>(CrossPlatformKeyCode.QuestionMark, false),
                new KeyValuePair<CrossPlatformKeyCode, bool>(CrossPlatformKeyCode.UpperAWithGrave, true)
            }, keys.Keys);
        }

        /// <summary>A pen's colour and width go to the presenter device as button clicks on their pages; an unmapped colour is not sent.</summary>
        [Fact]
        public void PenToolStateGoesToTheDeviceAsButtonClicks()
        {
            DeviceTestContainer.Ensure();
            var device = new SentMessages();
            // The pen is built with its own page and button, so the first click sent selects the
            // pen tool itself.
            var pen = new PenTool(ControlMap.PageId.Lesson, (ushort)ControlMap.LessonButtonId.PenTool, device);
            pen.ColorProperty.CurrentColor = ToolColor.Red;
            pen.SizeProperty.CurrentSize = Sizes.Large;
            // Sends the tool, colour and width clicks in that order, each on its own page.
            pen.SendMessages();

            Assert.Equal(3, device.Clicks.Count);
            Assert.Equal(ControlMap.PageId.Lesson, device.Clicks[0].PageId);
            Assert.Equal((ushort)ControlMap.LessonButtonId.PenTool, device.Clicks[0].ButtonId);
            Assert.Equal(ControlMap.PageId.PenColor, device.Clicks[1].PageId);
            Assert.Equal((ushort)ControlMap.PenColorButtonId.Red, device.Clicks[1].ButtonId);
            Assert.Equal(ControlMap.PageId.PenWidth, device.Clicks[2].PageId);
            Assert.Equal((ushort)ControlMap.PenWidthButtonId.Large, device.Clicks[2].ButtonId);

            device.Clicks.Clear();
            pen.ColorProperty.CurrentColor = ToolColor.HighlighterYellow;
            // HighlighterYellow has no button on the pen colour page, so nothing is sent.
            pen.SendColorMessage();
            Assert.Empty(device.Clicks);
        }

        /// <summary>
        /// In two-user mode the first two student pads take the left and right halves of the screen, a third waits
        /// without a region, and each join is announced with the number of pads.
        /// </summary>
        [Fact]
        public void StudentPadsJoinTheMultiUserRegions()
        {
            DeviceTestContainer.Ensure();
            var container = ApplicationContainer.Instance;
            // Join messages are collected from a private router, and the shared router is restored
            // in finally.
            var sharedRouter = container.ResolveConcrete<IMessageRouter>();
            var router = new MessageRouter();
            container.RegisterInstanceAsSingleton<IMessageRouter>(router);
            try
            {
                var joins = new List<int>();
                router.AddHandler<StudentDeviceConnectionMessage>(m =>
                {
                    // Only Connected events are recorded, each with the number of pads connected
                    // at that moment.
                    if (m.ConnectionEventType == StudentDeviceConnectionEventType.Connected) joins.Add(m.NumberOfConnectedStudentDevices);
                });
                var session = new MultiUserSession { MultiUserMode = MultiUserMode.TwoUsers };
                for (uint id = 1; id <= 3; id++)
                {
                    // Each pad starts Inactive, and the session assigns regions as pads are added
                    // in id order.
                    session.AddPotentialStudentAnnotationDevice(new StudentAnnotationDevicePresenter(new PadView { MultiUserName = "pad" + id, Region = MultiUserRegion.Inactive }, new Pad(id)));
                }

                // Pads 1 and 2 take the two halves of two-user mode; pad 3 finds no free region
                // and stays Inactive.
                Assert.Equal(MultiUserRegion.DualSplitLeft, session.GetAssignedRegionForStudentDevice(1));
                Assert.Equal(MultiUserRegion.DualSplitRight, session.GetAssignedRegionForStudentDevice(2));
                Assert.Equal(MultiUserRegion.Inactive, session.GetAssignedRegionForStudentDevice(3));
                // Every pad is announced, including the one without a region, with counts 1, 2 and
                // 3.
                Assert.Equal(new[] { 1, 2, 3 }, joins);
            }
            finally
            {
                container.RegisterInstanceAsSingleton(sharedRouter);
            }
        }
    }
}
