using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Services.ServiceModel;
using Lightwave.Core;
using Srs.Core;

namespace garviNo.Desktop.SRS
{
    /// <summary>
    /// Contract for the live class session: joined students, questions, timer state and handset pad
    /// IDs all hang off one current teaching session.
    /// </summary>
    public interface ISrsSessionController
    {
        /// <summary>
        /// Raised with the timer so listeners can bring their own countdown in line with it.
        /// </summary>
        event Action<ICountDownTimer> OnTimerSync;

        CourseDTO TeachingSessionCourseDTO { get; set; }
        ITeachingSession CurrentTeachingSession { get; }
        ITeachingSessionQuestion CurrentTeachingSessionQuestion { get; set; }
        IPreferences Preferences { get; set; }
        List<ITeachingSessionStudent> TeachingSessionStudents { get; }
        List<ITeachingSessionQuestion> TeachingSessionQuestions { get; }
        IEnumerable<ITeachingSessionStudent> JoinedStudents { get; }
        int NumberOfJoinedStudents { get; }
        ISrsCapabilities SrsCapabilities { get; set; }
        QuestionMode Mode { get; set; }

        void StartTeachingSession();
        void EndTeachingSession();

        //  handset licensing
        bool IsTrialMode { get; }
        bool IsValidLicense { get; }

        // handset capacity/availability
        int QuestionCount { get; }
        int TotalGradableQuestions { get; }
        int TotalStudentWithResponses { get; }

        /// <summary>
        /// Returns the new count, so callers can use the value without reading QuestionCount again.
        /// </summary>
        int IncrementQuestionCount();
        bool IsMaxConnectedDevicesReached();

        bool AreAnyPadIDsAvailable();
        /// <summary>
        /// Pair with AreAnyPadIDsAvailable; check it first so an exhausted pool is handled before
        /// asking for an ID.
        /// </summary>
        int GetNextAvailableAnonymousPadID();
        /// <summary>
        /// Takes a pad ID out of the free pool so it is not handed to a second anonymous student.
        /// </summary>
        void RemoveAvailablePadID(int padID);
        void Init();
        void SuppressScreenSaver(bool suppress);

        //  Proof of concept for Teacher Remote API
        bool IsApiSessionRunning { get; set; }

        /// <summary>
        /// Margin of error arrives as a string here, while the teaching service takes a decimal.
        /// </summary>
        void UpdateSessionQuestionCorrectAnswer(string answer, string marginOfError, bool gradeFormat);

        /// <summary>
        /// Failure reasons are listed in JoinFailure: a duplicate ID or a full session.
        /// </summary>
        JoinResult JoinSession(IJoin j);
        ITeachingSessionStudent FindSessionStudent(string joinId);
        JoinResult AddAnonymousSessionStudent(IJoin join);

        /// <summary>
        /// Tracks the local state machine; see SrsSessionState for the steps a class and a question
        /// pass through.
        /// </summary>
        SrsSessionState State { get; }

        int UpdateInterval { get; set; }
        bool TimerEnabled { get; set; }
        int CountDownTimer { get; set; }
        int TimerSetting { get; set; }

        /// <summary>
        /// List format: .JoinCodes[n] --> student.padId  where:  "student.deviceId = helper.JoinCodes[n]"
        /// </summary>
        IList<string> JoinCodes { get; }


        /// <summary>
        /// Set while handsets are being updated.
        /// </summary>
        bool IsUpdatingHandsets { get; set; }

        #region 3/2/2015 3.3 timer/question start new state

        /// <summary>
        /// Returns True if a question is started locally.
        /// This being True means that StartQuestion was called;
        /// however, the student devices may or may not have
        /// reported back SrsSessionState.QUESTION_START or
        /// SrsSessionState.QUESTION_RESUME to their handsets.
        /// </summary>
        bool IsQuestionStarted { get; }

        /// <summary>
        /// Starts a question timer locally.  This is the same as
        /// calling StartQuestion.
        /// </summary>
        void StartQuestion();

        /// <summary>
        /// Starts a question after it has been paused.  This is the same as 
        /// call StartQuestion, but lets the implementation differentiate.
        /// </summary>
        void ResumeQuestion();

        /// <summary>
        /// Ends a question locally.  This just tells the
        /// local state machine that EndQuestion was called.
        /// This only used by a local timer or a TimeSyncMessage()
        /// coming from another teacher device.
        /// </summary>
        void EndQuestion();

        /// <summary>
        /// Returns True if a question has been started elsewhere.
        /// </summary>
        bool IsTestStarted { get; }
        #endregion IsQuestionStarted
    }

    public enum JoinFailure
    {
        DuplicateId,
        SessionFull
    }

    /// <summary>
    /// Questions only start, resume and end here, while tests can also pause.
    /// </summary>
    public enum SrsSessionState
    {
        Unknown,
        StartClass,
        StartQuestion,
        ResumeQuestion,
        EndQuestion,
        StartTest,
        ResumeTest,
        PauseTest,
        EndTest,
        EndClass
    }
}
