using System;
namespace PufferFish.Core.DataModel.Entities {
    /// <summary>
    /// Interface to internal student answer data. Information is stored internally once
    /// a student answers a question on their mobile device. This information can then be
    /// used by the application that is running the classroom session to utilize this information.
    /// </summary>
    public interface IAnswerEntity :IMobileEntityBase {
        /// <summary>
        /// Null means no identifier has been assigned to the answer yet.
        /// </summary>
        Guid? AnswerID {
            get ;
            set ;
        }
    }
}
