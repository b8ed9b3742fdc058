/*
 * Holds a detected tag as a serializable record with its payload bytes, a screen capture, position
 * and estimated size, orientation and question details. It also compares tags with each other.
 * Payload matching goes byte by byte, and the list lookup reuses that match. The spatial checks
 * treat the location as a rectangle's top-left corner or as a point.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace garviNo.TagBase
{
    public enum TagOrientation
    {
        Horizontal,
        Vertical
    }

    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class TagInfo
    {
        [DataMember]
        public byte[] Payload { get; set; }

        [DataMember]
        public byte[] ScreenCapture { get; set; }

        [DataMember]
        public int LocationX { get; set; }

        [DataMember]
        public int LocationY { get; set; }

        [DataMember]
        public int EstimatedWidth { get; set; }

        [DataMember]
        public int EstimatedHeight { get; set; }

        [DataMember]
        public TagOrientation Orientation { get; set; }

        [DataMember]
        public string ShortDescription { get; set; }

        [DataMember]
        public string QuestionType { get; set; }

        [DataMember]
        public string CorrectAnswer { get; set; }

        [DataMember]
        public string Standard { get; set; }

        /// <summary>
        /// Two null payloads count as equal, but a single null does not. Otherwise the lengths must
        /// match and then each byte must match, so {1,2} against {1,3} fails at index 1.
        /// </summary>
        public bool PayloadEquals(byte[] testPayload)
        {
            if (Payload == null && testPayload == null)
                return true;
            if (Payload == null || testPayload == null)
                return false;
            if (Payload.Length != testPayload.Length)
                return false;
            for (int i = 0; i < Payload.Length; ++i)
            {
                if (Payload[i] != testPayload[i])
                    return false;
            }
            return true;
        }

        public bool Intersects(TagInfo other)
        {
            // Rectangles that only touch at an edge, or that have zero width or height, do not
            // count as intersecting under IntersectsWith.
            Rectangle me = new Rectangle(LocationX, LocationY, EstimatedWidth, EstimatedHeight);
            Rectangle them = new Rectangle(other.LocationX, other.LocationY, other.EstimatedWidth, other.EstimatedHeight);
            return me.IntersectsWith(them);
        }

        public bool IsLocationCloseTo(int x, int y)
        {
            float deltaX = x - LocationX;
            float deltaY = y - LocationY;
            // Comparing the squared distance with 40*40 avoids a square root. An offset of (30,30)
            // gives 1800, which is above 1600, so that point is not close.
            float distanceSquared = deltaX * deltaX + deltaY * deltaY;
            return distanceSquared <= 40 * 40;
        }

        public bool ContainedInList(List<TagInfo> tags)
        {
            return TagListContainsPayload(tags, Payload, -1, -1);
        }

        public static bool TagListContainsPayload(List<TagInfo> tags, byte[] payloadData, int locationX, int locationY)
        {
            // Returns on the first matching payload, and an empty list gives false.
            foreach (TagInfo tagInfo in tags)
            {
                if (tagInfo.PayloadEquals(payloadData))
                    return true;
            }
            return false;
        }
    }
}
