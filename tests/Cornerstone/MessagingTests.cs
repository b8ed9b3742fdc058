/*
 * Tests MessageRouter dispatch and MessageSerializer's text form. Handlers are registered per
 * message type. HandleMessage runs each handler through the router's MessageHandler hook and can
 * skip the handler whose owner is passed in. Scheduled messages of one type are merged so that
 * only the newest is delivered. A serialized message is the type's full name, a colon, and XML on
 * a single line.
 */
using System.Collections.Generic;
using System.Threading;
using garviNo.Cornerstone.Messaging;
using Xunit;

namespace Tests.Cornerstone
{
    /// <summary>
    /// Carries a string and a list of ints, so a round trip covers a plain value, a collection and
    /// the inherited Source.
    /// </summary>
    public class NoteMessage : Message
    {
        public string Text { get; set; }

        public List<int> Marks { get; set; }
    }

    public class MessagingTests
    {
        [Fact]
        public void RouterCallsEachHandlerOfTheTypeExceptTheExcludedOneAndSurvivesAFailingHandler()
        {
            MessageRouter router = new MessageRouter();
            List<string> calls = new List<string>();
            // This first handler always throws. The assertions below show that the other handlers
            // still run for both messages.
            router.AddHandler<NoteMessage>(m => { throw new System.InvalidOperationException("handler fails"); });
            router.AddHandler<NoteMessage>(m => calls.Add("a:" + m.Text));
            // Handle is registered as a method of this Recorder. Passing the Recorder as
            // HandleMessage's second argument leaves that handler out.
            Recorder excluded = new Recorder(calls);
            router.AddHandler<NoteMessage>(excluded.Handle);
            int dispatched = 0;
            // Every handler call is routed through this hook, which counts it before running it.
            router.MessageHandler = call => { dispatched++; call(); };

            router.HandleMessage(new NoteMessage { Text = "hi" }, excluded);
            router.HandleMessage(new NoteMessage { Text = "all" });

            Assert.Equal(new[] { "a:hi", "a:all", "r:all" }, calls);
            // The count is 5: the first message dispatches only the throwing handler and the "a"
            // handler (2), and the second dispatches all three (3). So the failing handler is
            // still dispatched each time.
            Assert.Equal(5, dispatched);
        }

        [Fact]
        public void ScheduledMessagesOfOneTypeDeliverOnlyTheLatestOnce()
        {
            MessageRouter router = new MessageRouter();
            List<string> calls = new List<string>();
            ManualResetEvent delivered = new ManualResetEvent(false);
            router.AddHandler<NoteMessage>(m => { lock (calls) calls.Add(m.Text); delivered.Set(); });

            // Both messages have the same type and arrive within the 200 delay, so only the later
            // "new" one is delivered.
            router.HandleScheduledMessage(new NoteMessage { Text = "old" }, 200);
            router.HandleScheduledMessage(new NoteMessage { Text = "new" }, 200);

            Assert.True(delivered.WaitOne(5000));
            // The test waits past the delay once more to show that "old" never arrives late.
            Thread.Sleep(300);
            lock (calls) Assert.Equal(new[] { "new" }, calls);
        }

        [Fact]
        public void XmlMessageRoundTripsThroughTheSerializer()
        {
            // Registers the test assembly so that deserialization can resolve
            // Tests.Cornerstone.NoteMessage by its name.
            MessageSerializer.AddMessagingAssembly(typeof(NoteMessage).Assembly);
            NoteMessage message = new NoteMessage { Text = "line one\nline two", Marks = new List<int> { 3, 1 }, Source = 7 };

            string text = MessageSerializer.SerializeMessage(message);
            NoteMessage back = Assert.IsType<NoteMessage>(MessageSerializer.DeserializeMessage(text));

            Assert.StartsWith("Tests.Cornerstone.NoteMessage:<?xml", text);
            // The newline in Text does not survive: the text is one line, and the round trip gives
            // "line one line two" with a space in its place.
            Assert.DoesNotContain("\n", text);
            Assert.Equal("line one line two", back.Text);
            Assert.Equal(new List<int> { 3, 1 }, back.Marks);
            Assert.Equal(7, back.Source);
            // A type name that no registered assembly contains deserializes to null rather than
            // throwing.
            Assert.Null(MessageSerializer.DeserializeMessage("Tests.Cornerstone.Unknown:<x/>"));
        }

        /// <summary>
        /// Gives a handler an owning object, so the router can be told to exclude it. Calls it
        /// records are prefixed with "r:".
        /// </summary>
        private class Recorder
        {
            private readonly List<string> calls;

            public Recorder(List<string> calls)
            {
                this.calls = calls;
            }

            public void Handle(NoteMessage message)
            {
                calls.Add("r:" + message.Text);
            }
        }
    }
}
