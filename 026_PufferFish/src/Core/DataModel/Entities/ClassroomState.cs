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
        // Used by the Desktop code; no member above means the same.
        CornerstoneRunningTestAnnotation = 6
        
    }
}
