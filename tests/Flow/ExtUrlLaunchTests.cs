using System;
using System.Linq;
using System.Text.RegularExpressions;
using FlowDomain;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow;
using garviNo.Flow.Services;
using garviNo.Flow.ViewModels;
using VoteLinkHandler;
using Xunit;

namespace Tests.Flow
{
    /// <summary>
    /// Issue 10, job 4: the tag editor makes a question's vote:// link; the link, handed to the URL
    /// server FlowApplication starts, starts its question.
    /// </summary>
    public class ExtUrlLaunchTests
    {
        [Fact]
        public void VoteLinkFromTheTagEditorStartsItsQuestion()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                ExtFlow.AskAndAnswer(flow, "EE0004", "34", "1");
                ExtFlow.EndQuestion(flow);
                FlowSession session = flow.Controller.currentSession;

                ExtClipboardHost host = new ExtClipboardHost();
                IPlatformHost previous = null;
                try { previous = ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>(); } catch (Exception) { }
                ApplicationContainer.Instance.RegisterInstanceAsSingleton<IPlatformHost>(host);
                string link;
                try
                {
                    TagEditorViewModel editor = new TagEditorViewModel();
                    editor.Generate();
                    link = host.Copied.getData().Values.OfType<string>().Select(text => Regex.Match(text, "vote://[^\"]+").Value).First(found => found.Length > 0);
                }
                finally
                {
                    if (previous != null) ApplicationContainer.Instance.RegisterInstanceAsSingleton<IPlatformHost>(previous);
                }

                HttpLiteURLServer server = FlowApplication.StartUrlServer();
                try
                {
                    Assert.Equal(server.portNumber, VoteLink.FlowPort());
                    int asked = session.Questions.Count;
                    VoteLink.Send(link, VoteLink.FlowPort());
                    Assert.True(ClassroomFlow.WaitFor(() => session.Questions.Count == asked + 1 && session.Status == FlowSessionStatus.Voting, 15));
                    Assert.Equal(FlowQuestionSource.Tag, flow.Controller.currentQuestion.QuestionSource);
                    Assert.True(ClassroomFlow.WaitFor(() => flow.DeviceManager.FeedVote("EE0004", "34", "2"), 15));
                    ExtFlow.EndQuestion(flow);
                }
                finally
                {
                    server.stopListening();
                }
            }
        }
    }
}
