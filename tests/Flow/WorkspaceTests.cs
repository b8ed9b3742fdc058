/*
 * Registers a WorkspaceController as the container's singleton and builds a MainViewModel. It then
 * plays the peer program over the Workspace port with three text commands: a session-running
 * query, a launch line for a two-answer question, and a close. Each reply is awaited on the peer,
 * while the session's state and the launch page are polled alongside. The finally block removes
 * the handler the main view added, disables the launch page's handlers, stops listening and ends
 * any running question, so the shared flow is left as the other tests expect.
 */
using FlowDomain;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.Flow.ViewModels;
using Xunit;

namespace Tests.Flow
{
    /// <summary>
    /// The presentation program (its stand-in peer) talks to the Workspace link
    /// FlowApplication registers: it asks whether the session runs, launches a question, and closes
    /// the session, which stops the running question once the teacher accepts.
    /// </summary>
    public class WorkspaceTests
    {
        /// <summary>
        /// A launch line with src=WORKSPACE and two answers, numbered 1 and 2 in its parameter
        /// names; a two-answer question from the WORKSPACE source is expected.
        /// </summary>
        private const string Launch = "launch?src=WORKSPACE&qt=0&ac=2&an1=A&pv1=100&ic1=true&dv1=A&an2=B&pv2=0&ic2=false&dv2=B";

        [Fact]
        public void PeerLaunchesAQuestionAndClosingTheSessionStopsIt()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                QuestionSteps.AskAndAnswer(flow, "EE0005", "35", "1");
                QuestionSteps.EndQuestion(flow);
                FlowSession session = flow.Controller.currentSession;
                // Registered as FlowApplication registers it; the main view turns on the page that shows a running question.
                WorkspaceController workspace = new WorkspaceController();
                ApplicationContainer.Instance.RegisterInstanceAsSingleton<WorkspaceController>(workspace);
                MainViewModel main = new MainViewModel();
                QuestionLaunchViewModel launchPage = main.QuestionLaunchViewModel;
                try
                {
                    using (WorkspacePeer.WorkspacePeer peer = new WorkspacePeer.WorkspacePeer(WorkspacePeer.WorkspacePeer.FlowPort()))
                    {
                        // The peer's port must be the configured workspaceInterfacePort.
                        Assert.Equal(FlowBaseConfig.workspaceInterfacePort, WorkspacePeer.WorkspacePeer.FlowPort());
                        peer.Send("PRS_SESSION_RUNNING");
                        Assert.True(peer.WaitFor("PRS_SESSION_YES", 10), peer.Received);

                        // The question count is taken before the launch, so exactly one new
                        // question is expected.
                        int asked = session.Questions.Count;
                        peer.Send(Launch);
                        Assert.True(peer.WaitFor("PRS_START_QUESTION", 10), peer.Received);
                        Assert.True(ClassroomFlow.WaitFor(() => session.Questions.Count == asked + 1 && session.Status == FlowSessionStatus.Voting, 15));
                        Assert.Equal(FlowQuestionSource.WORKSPACE, flow.Controller.currentQuestion.QuestionSource);
                        Assert.Equal(2, flow.Controller.currentQuestion.getQuestionDefinition().Answers.Count);
                        // Both the main view's flag and the page's own Visible must turn on.
                        Assert.True(ClassroomFlow.WaitFor(() => main.QuestionLaunchingPage && launchPage.Visible, 15));

                        // Closing pauses the running question and asks the teacher, who accepts.
                        peer.Send("PRS_CLOSE_SESSION");
                        Assert.True(peer.WaitFor("PRS_OK", 10), peer.Received);
                        // The close gets PRS_OK first, then PRS_CLOSE_SESSION back.
                        Assert.True(peer.WaitFor("PRS_CLOSE_SESSION", 10), peer.Received);
                        Assert.True(launchPage.IsPaused);
                        // Accepting the prompt lets the paused question stop: PRS_QUESTION_DONE is
                        // sent and the session returns to Ready.
                        launchPage.PopUpViewModel.ClickAcceptButton();
                        Assert.True(peer.WaitFor("PRS_QUESTION_DONE", 15), peer.Received);
                        Assert.True(ClassroomFlow.WaitFor(() => session.Status == FlowSessionStatus.Ready, 15), "session " + session.Status);
                    }
                }
                finally
                {
                    // The main view added this handler to the shared router; left in place, it
                    // would keep receiving QuestionSendAllDevicesMessage in later tests.
                    flow.Router.RemoveHandler<QuestionSendAllDevicesMessage>(main.HandleQuestionSendAllDevicesMessage);
                    launchPage.DisableHandlers();
                    workspace.stopListening();
                    QuestionSteps.EndQuestion(flow);
                }
            }
        }
    }
}
