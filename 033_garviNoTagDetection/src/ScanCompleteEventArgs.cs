/*
 * Carries a scan's results: the indices of the screens that were examined and the tags found on
 * them.
 */
using System;
using garviNo.TagBase;

namespace garviNo.TagDetection
{
    public class ScanCompleteEventArgs : EventArgs
    {
        public ScanCompleteEventArgs(int[] observedScreenIndices, TagInfo[] tags)
        {
            this.ObservedScreenIndices = observedScreenIndices;
            this.Tags = tags;
        }

        public int[] ObservedScreenIndices { get; private set; }
        public TagInfo[] Tags { get; private set; }
    }
}
