using System;

namespace SteamPunkMessaging
{
    public class AnnotationsWebMessage : WebMessage
    {

        /// <summary>
        /// The per-point arrays are read together by index, so they should all have the same
        /// length.
        /// </summary>
        public AnnotationsWebMessage() { }

        /// <summary>
        /// PadId identifying which student this Annotation should pertain to
        /// </summary>
        public int PadId { get; set; }

        /// <summary>
        /// ConnectionId identifying which student this Annotation should pertain to
        /// </summary>
        public string ConnectionId { get; set; }

        /// <summary>
        /// Array of doubles containing all X coordinates for the Annotation
        /// </summary>
        public double[] PointsX { get; set; }

        /// <summary>
        /// Array of doubles containing all Y coordinates for the Annotation
        /// </summary>
        public double[] PointsY { get; set; }

        /// <summary>
        /// Array of bools indicating whether a position is a mouse down or just a hover
        /// </summary>
        public bool[] IsDowns { get; set; }

        /// <summary>
        /// Array of ints which correspond to index of color to draw as stroke color
        /// </summary>
        public int[] Colors { get; set; }

        /// <summary>
        /// Array of ints which correspond to size: 0 small, 1 medium, 2 large
        /// </summary>
        public int[] Sizes { get; set; }

        /// <summary>
        /// Array of ints which correspond to which annotation tool will be used i.e. Eraser would set all annotations with underlying point to false
        /// </summary>
        public int[] Tools { get; set; }

    }
}
