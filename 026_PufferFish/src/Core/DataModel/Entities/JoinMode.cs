/*
 * Names the two identifiers, sticker ID or student ID, used for joining.
 */
namespace PufferFish.Core.DataModel.Entities {
    public enum JoinMode {
        StickerId,
        StudentId
    }
}
