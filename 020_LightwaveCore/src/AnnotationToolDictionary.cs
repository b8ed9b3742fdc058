/*
 * Maps each AnnotationTool kind to its tool object and can push one annotation status message into
 * every tool it holds.
 */
using System.Collections.Generic;
using garviNo.Device.DeviceMessages;
using Lightwave.Core.AnnotationTools;

namespace Lightwave.Core
{
    public class AnnotationToolDictionary : Dictionary<AnnotationTool, AnnotationToolBase>
    {
        public AnnotationToolDictionary() { }

        public AnnotationToolDictionary(IEqualityComparer<AnnotationTool> comparer) : base(comparer) { }

        /// <summary>
        /// The eraser, highlighter and line tools each read separate fields of the message, so the
        /// order of this loop does not matter for them.
        /// </summary>
        public void UpdateFromStatusDeviceMessage(AnnotationStateDeviceMessageBase statusMessage)
        {
            foreach (var value in Values)
            {
                value.UpdateFromStatusMessage(statusMessage);
            }
        }
    }
}
