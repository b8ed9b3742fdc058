/*
 * Names a screen region: none, a corner, a side, or the full area.
 */
namespace PufferFish.Core.DataModel.Entities {
    public enum SharedRegion {
        None,
        UpperLeft,
        UpperRight,
        BottomLeft,
        BottomRight,
        Left,
        Right,
        Full
    }
}
