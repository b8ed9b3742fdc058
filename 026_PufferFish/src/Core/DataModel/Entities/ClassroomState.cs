namespace PufferFish.Core.DataModel.Entities {

    /// <summary>
    /// Class used to that contains all possible states an individual classroom can be in.
    /// </summary>
    public enum ClassroomState {
        /// <summary>
        /// The states come in started and ended pairs, one pair for each activity.
        /// </summary>
        VerbalStarted,
        VerbalEnded,
        SMAStarted,
        SMAEnded,
        ConstructedResponseStarted,
        ConstructedResponseEnded,
        // Names the Desktop code uses: the same states under other names, then annotation during a running test.
        QuestionRunning = VerbalStarted,
        TestStopped = VerbalEnded,
        SmaRunning = SMAStarted,
        SmaStopped = SMAEnded,
        ConstructedResponseRunning = ConstructedResponseStarted,
        CornerstoneRunningTestAnnotation = 6
        
    }
}
