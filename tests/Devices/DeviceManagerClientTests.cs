/*
 * xUnit tests for DeviceManagerClient. Every class in the DeviceManager collection runs one at a
 * time, because they share ApplicationContainer.Instance and local ports. The first test swaps in
 * a private router, starts a DeviceManagerServer and connects the client. It then walks through a
 * verbal question: voting opens with the question's number and choice count, a fed vote comes back
 * as a ValidVotesMessage, and ending the question closes voting. The second test checks that
 * Connect returns false promptly when nothing is listening.
 */
using System.Linq;
using System.Threading;
using DeviceManagerStandIn;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DeviceManagerClient;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using SteamPunkMessaging;
using Xunit;

namespace Tests.Devices
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside any other collection.
    /// </summary>
    [CollectionDefinition("DeviceManager", DisableParallelization = true)]
    public class DeviceManagerCollection
    {
    }

    /// <summary>005 DeviceManagerClient against the Device Manager stand-in on 127.0.0.1, the client's port.</summary>
    [Collection("DeviceManager")]
    public class DeviceManagerClientTests
    {
        [Fact]
        public void ClientConnectsStartsAQuestionAndAClickerVoteComesBack()
        {
            DeviceTestContainer.Ensure();
            var container = ApplicationContainer.Instance;
            var sharedRouter = container.ResolveConcrete<IMessageRouter>();
            // The client registers its handlers for good; they go on a router of this test's own.
            var router = new MessageRouter();
            // Registered before the client is created, so the client's handlers land on this
            // router; the shared router is put back in finally.
            container.RegisterInstanceAsSingleton<IMessageRouter>(router);
            try
            {
                using (var dm = new DeviceManagerServer())
                {
                    // The client's port is fixed; another test run on this machine may hold it for a moment.
                    var deadline = System.DateTime.UtcNow.AddSeconds(90);
                    // Retries Start every 500 ms while it throws SocketException. Once 90 seconds
                    // have passed the exception filter is false and the exception propagates,
                    // failing the test.
                    while (true)
                    {
                        try
                        {
                            dm.Start();
                            break;
                        }
                        catch (System.Net.Sockets.SocketException) when (System.DateTime.UtcNow < deadline)
                        {
                            Thread.Sleep(500);
                        }
                    }
                    SrsCapabilitiesChangedMessage caps = null;
                    // caps must already be set when Connect returns, because it is checked right
                    // after.
                    router.AddHandler<SrsCapabilitiesChangedMessage>(m => caps = m);
                    var voted = new ManualResetEventSlim();
                    ValidVotesMessage votes = null;
                    // Only messages holding at least one vote set the event, so an empty vote
                    // message does not release the wait below.
                    router.AddHandler<ValidVotesMessage>(m => { if (m.ValidVotes.Count > 0) { votes = m; voted.Set(); } });

                    var client = new DeviceManagerClient();
                    Assert.True(client.Connect());
                    Assert.True(caps.Capabilities.SupportsNumeric);
                    // Connect must have sent exactly these two requests to the server, in this
                    // order.
                    Assert.Equal(new[] { "request-servicelist", "subscribe" }, dm.Requests);

                    var question = new Question { QuestionType = QuestionType.MultipleChoice, Order = 3 };
                    for (int i = 0; i < 4; i++)
                    {
                        question.ResponseChoices.Add(new ResponseChoice { Order = i, Question = question });
                    }
                    // The question's Order of 3 and its four choices become the question number
                    // and choice count that the server reports.
                    router.HandleMessage(new StartVerbalQuestionMessage(new TeachingSessionQuestion { Question = question }, Lightwave.Core.QuestionMode.Verbal));
                    Assert.True(dm.IsVotingOpen);
                    Assert.Equal(3, dm.CurrentQuestion);
                    Assert.Equal(4, dm.CurrentChoices);

                    // The assertions below show how the client maps these strings: pad "12"
                    // becomes the number 12, and device "AB4711" comes back as "4711".
                    Assert.True(dm.FeedVote("AB4711", "12", "C"));
                    // Waits up to 10 seconds for a non-empty vote message to reach the router.
                    Assert.True(voted.Wait(10000));
                    var vote = votes.ValidVotes.Single();
                    Assert.Equal(12, vote.PadId);
                    Assert.Equal(3, vote.QuestionNumber);
                    Assert.Equal("C", vote.Answer);
                    Assert.Equal("4711", vote.DeviceId);

                    router.HandleMessage(new EndVerbalQuestionMessage());
                    Assert.False(dm.IsVotingOpen);
                    // With voting closed, the server refuses the vote.
                    Assert.False(dm.FeedVote("AB4711", "12", "D"));
                    client.Disconnect();
                    // Disconnect must have sent an end-class request.
                    Assert.Contains("end-class", dm.Requests);
                }
            }
            finally
            {
                container.RegisterInstanceAsSingleton(sharedRouter);
            }
        }

        /// <summary>
        /// With no Device Manager running, connecting fails and returns instead of waiting for one.
        /// </summary>
        [Fact]
        public void ClientWithoutADeviceManagerFailsToConnect()
        {
            DeviceTestContainer.Ensure();
            // Connect runs on a task so that a hang shows up as a failed 15-second wait instead of
            // a stuck test run.
            var connecting = System.Threading.Tasks.Task.Run(() => new DeviceManagerClient().Connect());
            Assert.True(connecting.Wait(15000));
            Assert.False(connecting.Result);
        }
    }
}
