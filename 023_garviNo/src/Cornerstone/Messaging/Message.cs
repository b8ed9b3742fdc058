/*
 * Abstract message base whose constructor sets Source to -1 and BusyText to null; both properties
 * are virtual.
 */
namespace garviNo.Cornerstone.Messaging
{
    public abstract class Message : IMessage
    {

        protected Message()
        {
            Source = -1;
            BusyText = null;
        }

        public virtual string BusyText { get; set; }    // NOTE: this can be serialized

        public virtual int Source { get; set; }
    }
}
