/*
 * Message describing a named rectangle by its left, top, width and height, all as ints.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class HotZoneMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public string Name { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        #endregion

        #region Methods

        public override string ToString()
        {                              
            // For example, Name A with 10, 20, 30 and 40 gives HotZone Name = [A] XY = 10,20 Size
            // = 30 x 40.
            return string.Format("HotZone Name = [" + Name + "] XY = {0},{1} Size = {2} x {3}", Left, Top, Width, Height);
        }

        #endregion
    }
}
