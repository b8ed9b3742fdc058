using System;
using FlowDomain;

namespace garviNo.Flow.Services
{
    interface ISrsManager
    {
        /// <summary>
        /// Check connection with Srs server.
        /// </summary>
        bool isConnected { get; set; }

        /// <summary>
        /// Method that initialize client - server connection
        /// </summary>
        Boolean Connect();

        void Disconnect();

        /// <summary>
        /// The restart flag separates resuming an existing session from beginning a fresh one.
        /// </summary>
        void StartSession(FlowSession session, bool restart);

        void EndSession();

        void BlockSession();

        void ResumeSession();

        /// <summary>
        /// StartQuestion and EndQuestion are expected to be called as a pair for the same question
        /// while a session is running.
        /// </summary>
        void StartQuestion(FlowQuestion question);

        void EndQuestion(FlowQuestion question);

        void EndTest();

        void RequestJoins();

        void RequestVotes();
    }
}
