using System;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.Views
{
    /// <summary>
    /// Each setter sets HasChanged only when the value actually differs. A caller clears HasChanged
    /// after it has sent the state.
    /// </summary>
    public class StatusBarViewState
    {
        private int timer;
        private int clickerCount;
        private int tabletCount;
        private int channel;
        private StatusColor color;
        private bool showTimer;
        private bool showTag;
        private TagType tagType;
        private bool isCountingDown;
        private bool showChannel;

        /// <summary>
        /// Has this state changed from its initial setup
        /// Without further details on what has changed
        /// </summary>
        public bool HasChanged { get; set; }

        /// <summary>
        /// Gets or sets the state of the Timer within the UI.
        /// </summary>
        /// <value>
        /// The state of the Timer within the UI.
        /// </value>
        public int Timer
        {
            get
            {
                return timer;
            }

            set
            {
                // Splits the low 16 bits of the value. For 0x092D, hiByte is 9 and loByte is 45.
                var hiByte = (value & 0xff00) >> 8;
                var loByte = (value & 0xff);

                // Repeated values are ignored, except a value whose high byte is 9 and low byte is
                // 45. That value is stored and marks HasChanged even when it is unchanged, so it
                // is sent again.
                if (!(timer != value || (hiByte == 9 && loByte == 45)))
                    return;

                timer = value;
                HasChanged = true;
            }
        }

        /// <summary>
        /// Gets or sets the state of the ClickerCount within the UI.
        /// </summary>
        /// <value>
        /// The state of the ClickerCount within the UI.
        /// </value>
        public int ClickerCount
        {
            get { return clickerCount; }
            set
            {
                if (clickerCount != value)
                {
                    clickerCount = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the state of the TabletCount within the UI.
        /// </summary>
        /// <value>
        /// The state of the TabletCount within the UI.
        /// </value>
        public int TabletCount
        {
            get { return tabletCount; }
            set
            {
                if (tabletCount != value)
                {
                    tabletCount = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the state of the CurrentChannel within the UI.
        /// </summary>
        /// <value>
        /// The state of the CurrentChannel within the UI.
        /// </value>
        public int Channel
        {
            get { return channel; }
            set
            {
                if (channel != value)
                {
                    channel = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the state of the StatusColor within the UI.
        /// </summary>
        /// <value>
        /// The state of the StatusColor within the UI.
        /// </value>
        public StatusColor Color
        {
            get { return color; }
            set
            {
                if (color != value)
                {
                    color = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility state of the Timer within the UI.
        /// </summary>
        /// <value>
        /// The visibility state of the Timer within the UI.
        /// </value>
        public bool ShowTimer
        {
            get { return showTimer; }
            set
            {
                if (showTimer != value)
                {
                    showTimer = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility state of the VerbalAnswer within the UI.
        /// </summary>
        /// <value>
        /// The visibility state of the VerbalAnswer within the UI.
        /// </value>
        public bool ShowTag
        {
            get { return showTag; }
            set
            {
                if (showTag != value)
                {
                    showTag = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the state of the TaggedQuestionType within the UI.
        /// </summary>
        /// <value>
        /// The state of the TaggedQuestionType within the UI.
        /// </value>
        public TagType TagType
        {
            get { return tagType; }
            set
            {
                if (tagType != value)
                {
                    tagType = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Timer is to be counting down
        /// </summary>
        /// <value>
        /// If the Timer is to counting down
        /// </value>
        public bool IsCountingDown
        {
            get { return isCountingDown; }
            set
            {
                if (isCountingDown != value)
                {
                    isCountingDown = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Channel is to be shown in the UI
        /// </summary>
        /// <value>
        /// If the Channel is to be shown in the UI
        /// </value>
        public bool ShowChannel
        {
            get { return showChannel; }
            set
            {
                if (showChannel != value)
                {
                    showChannel = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Copies every field into the device message. Color and TagType are narrowed to a byte
        /// each, so their enum values must fit in 0 to 255.
        /// </summary>
        public static StatusBarViewStateDeviceMessage CreateDeviceMessage(StatusBarViewState state)
        {
            var msg = new StatusBarViewStateDeviceMessage()
                          {
                              Channel = state.Channel,
                              ClickerCount = state.ClickerCount,
                              Color = (byte) state.Color,
                              IsCountingDown = state.IsCountingDown,
                              ShowChannel = state.ShowChannel,
                              ShowTag = state.ShowTag,
                              ShowTimer = state.ShowTimer,
                              TabletCount = state.TabletCount,
                              TagType = (byte) state.TagType,
                              Timer = state.Timer
                          };

            return msg;
        }

        /// <summary>
        /// Builds the state through the property setters. Any non-default field therefore sets
        /// HasChanged, and so does a timer value with high byte 9 and low byte 45.
        /// </summary>
        public static StatusBarViewState CreateState(StatusBarViewStateDeviceMessage msg)
        {
            var state = new StatusBarViewState()
                            {
                                Channel = msg.Channel,
                                ClickerCount = msg.ClickerCount,
                                Color = (StatusColor) msg.Color,
                                IsCountingDown = msg.IsCountingDown,
                                ShowChannel = msg.ShowChannel,
                                ShowTag = msg.ShowTag,
                                ShowTimer = msg.ShowTimer,
                                TabletCount = msg.TabletCount,
                                TagType = (TagType) msg.TagType,
                                Timer = msg.Timer,
                            };

            return state;
        }

        public override string ToString()
        {
            return String.Format(
                "Timer [{0}] ClickerCount [{1}] TabletCount [{2}] Channel [{3}] Color [{4}] ShowTimer [{5}] ShowTag [{6}] TagType [{7}] IsCountingDown [{8}] ShowChannel [{9}]",
                Timer,
                ClickerCount,
                TabletCount,
                Channel,
                Color,
                ShowTimer,
                ShowTag,
                TagType,
                IsCountingDown,
                ShowChannel);
        }
    } // end class
} // end namespace
