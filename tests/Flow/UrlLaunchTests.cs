using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FlowDomain;
using garviNo.Flow.Services;
using Xunit;

namespace Tests.Flow
{
    /// <summary>
    /// From the Flow start (tests/FlowStart): the tag editor makes a question's vote://
    /// link; the link, handed to the URL server FlowApplication starts, starts its question, and the
    /// content viewer shows the question's content while the clickers' votes land; a drag does not take the link
    /// off the clipboard.
    /// </summary>
    public class UrlLaunchTests
    {
        [Fact]
        public void VoteLinkFromTheTagEditorStartsItsQuestionWithItsContent()
        {
            string[] web = { "OptionsViewModel.OpenTagEditor", "TagEditorView.html/QuestionMCVM.OpenSetUpContentClick", "TagContentEditorView.html/clickHtml",
                "TagContentEditorView.html/UrlAddress=:http://lessons.example/cells/intro.html", "TagContentEditorView.html/setUrlContentSource:1" };
            string[] text = { "OptionsViewModel.OpenTagEditor", "TagEditorView.html/QuestionMCVM.OpenSetUpContentClick", "TagContentEditorView.html/clickText",
                "\"TagContentEditorView.html/CustomizedText=:Which organelle holds the DNA of a cell?\"" };
            string[] launch = { "TagContentEditorView.html/SaveOptions", "TagEditorView.html/Generate", "TagEditorView.html/Close", "link:" };
            // Each question: one clicker answers, the viewer is closed, the other answers.
            string[] votes = { "clicker:EE0001:11:1", "ContentViewerView.html/CloseWindow", "clicker:EE0002:12:2" };
            // The teacher drags the second question's statistics text out, ends the question and opens the link on the clipboard again.
            string[] again = { "ExtendMinimiceView.html/QuestionStatistics", "QuestionStatisticsView.html/StartTextDragOperation",
                "QuestionLaunchViewModel.EndQuestion", "QuestionLaunchViewModel.EndQuestion", "link:" };
            string[] lines = StartTests.Start(new[] { "OnSpinnakerReady", "clicker:EE0001:11", "clicker:EE0002:12" }.Concat(web).Concat(launch).Concat(votes)
                .Concat(new[] { "QuestionLaunchViewModel.EndQuestion", "QuestionLaunchViewModel.EndQuestion" }).Concat(text).Concat(launch).Concat(votes).Concat(again).ToArray());

            // Steps: 12 the first link, 13-15 its votes and the viewer's close, 16-17 its end; 25 the second link, 26-28.
            // The tag editor minimized the main window to the pad, which stays open.
            Assert.Contains("3 participants=EE0001:11,EE0002:12", lines);
            Assert.Contains("12 session=Voting", lines);
            Assert.Contains("12 questions=1:Tag", lines);
            Assert.Contains("12 open=ContentViewerView.html,ExtendMinimiceView.html", lines);
            Assert.Contains("12 viewer=0||6|http://lessons.example/cells/intro.html", lines);
            Assert.Contains("12 viewerpage=0||6|http://lessons.example/cells/intro.html", lines);
            Assert.Contains("14 open=ExtendMinimiceView.html", lines);
            Assert.Contains("15 session=Voting", lines);
            Assert.Contains("15 question=1 EE0001=A,EE0002=B", lines);
            Assert.Contains("17 session=Ready", lines);

            Assert.Contains("25 questions=1:Tag,2:Tag", lines);
            Assert.Contains("25 open=ContentViewerView.html,ExtendMinimiceView.html", lines);
            Assert.Contains("25 viewer=1|Which organelle holds the DNA of a cell?|0|", lines);
            Assert.Contains("25 viewerpage=1|Which organelle holds the DNA of a cell?|0|", lines);
            Assert.Contains("27 open=ExtendMinimiceView.html", lines);
            Assert.Contains("28 session=Voting", lines);
            Assert.Contains("28 question=2 EE0001=A,EE0002=B", lines);
            // 30 the statistics text is dragged; the link opened at 33 is still the one copied, and starts its question again.
            Assert.Contains("33 session=Voting", lines);
            Assert.Contains("33 questions=1:Tag,2:Tag,3:Tag", lines);
        }

        /// <summary>The lite server broadcasts a user list to its connected lite client, which reads it as participants.</summary>
        [Fact]
        public void UserListBroadcastReachesTheLiteClientAsParticipants()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            List<FlowParticipant> received = null;
            ManualResetEventSlim got = new ManualResetEventSlim();
            HttpLiteClient.userListReceivedEventHandler handler = (source, users) => { received = users; got.Set(); };
            HttpLiteClient.userListReceived += handler;
            HttpLiteClient client = new HttpLiteClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            HttpTcpClient served = new HttpTcpClient(listener.AcceptTcpClient());
            try
            {
                string user = "<user><userid>u{0}</userid><studentid>{0}</studentid><name>{1}</name><surname>{2}</surname><deviceid>EE000{0}</deviceid></user>";
                HttpTcpServer.broadcastMessage("EDM005[<users>" + string.Format(user, 1, "Ann", "Lee") + string.Format(user, 2, "Bob", "Ray") + "</users>]|");
                Assert.True(got.Wait(10000));
                Assert.Equal(new[] { "Ann Lee EE0001", "Bob Ray EE0002" }, received.Select(p => p.Student.FirstName + " " + p.Student.LastName + " " + p.FlowDevice.name));
            }
            finally
            {
                HttpLiteClient.userListReceived -= handler;
                served.disconnect();
                client.disconnect();
                listener.Stop();
            }
        }

        /// <summary>The lite server answers a connecting client with the cross-domain policy naming it, reports it, and echoes one client's data to the others.</summary>
        [Fact]
        public void LiteServerGreetsAConnectingClientAndEchoesItsData()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpLiteServer server = new HttpLiteServer { portNumber = port };
            string connected = null;
            ManualResetEventSlim got = new ManualResetEventSlim();
            server.clientConnected += source => { connected = source; got.Set(); };
            server.startListening();
            TcpClient first = null, second = new TcpClient();
            // Reads up to the end character; the timeout keeps a missing reply from hanging the run.
            string Read(TcpClient c, int end) { c.ReceiveTimeout = 10000; string r = ""; int b; while ((b = c.GetStream().ReadByte()) > 0 && b != end) r += (char)b; return r; }
            try
            {
                for (int i = 0; first == null; i++)
                    try { first = new TcpClient("127.0.0.1", port); } catch (SocketException) when (i < 50) { Thread.Sleep(100); }
                Assert.True(got.Wait(10000));
                Assert.Equal(first.Client.LocalEndPoint.ToString(), connected);
                Assert.Contains("<cross-domain-policy><!-- $" + connected + "& -->", Read(first, 0));
                second.Connect("127.0.0.1", port);
                Assert.Contains("<cross-domain-policy>", Read(second, 0));
                first.GetStream().Write(System.Text.Encoding.UTF8.GetBytes("hello|"), 0, 6);
                Assert.Equal("hello", Read(second, '|'));
            }
            finally
            {
                server.stopListening();
                first?.Close();
                second.Close();
            }
        }
    }
}
