namespace garviNo.Device.DeviceMessages {
    using System;
    using System.IO;
    using garviNo.Cornerstone.Messaging;
    using garviNo.Cornerstone.Utility;
    using garviNo.Cornerstone.Services.ServiceModel;
    using PufferFish.Core.DataModel.Entities;
    using System.Collections.Generic;
    using ProtoBuf;

    /// <summary>
    /// Base class for messages that carry the state of the annotation tools.
    /// </summary>
    public abstract class AnnotationStateDeviceMessageBase : DeviceMessageBase {
        /// <summary>
        /// Protected so the block only exists inside a concrete message that supplies a MessageId.
        /// </summary>
        protected AnnotationStateDeviceMessageBase() { }
        /// <summary>
        /// Pen color.
        /// </summary>
        public byte PenColor { get; set; }

        /// <summary>
        /// Pen size.
        /// </summary>
        public byte PenSize { get; set; }

        /// <summary>
        /// Highlighter color.
        /// </summary>
        public byte HighlighterColor { get; set; }

        /// <summary>
        /// Highlighter size.
        /// </summary>
        public byte HighlighterSize { get; set; }

        /// <summary>
        /// Shape.
        /// </summary>
        public byte Shape { get; set; }

        /// <summary>
        /// Shape color.
        /// </summary>
        public byte ShapeColor { get; set; }

        /// <summary>
        /// Line color.
        /// </summary>
        public byte LineColor { get; set; }

        /// <summary>
        /// Line size.
        /// </summary>
        public byte LineSize { get; set; }

        /// <summary>
        /// Eraser size.
        /// </summary>
        public byte EraserSize { get; set; }

        /// <summary>
        /// The nine tool settings are read as single bytes in this exact order, which must match
        /// WritePacket; derived messages embed this block inside their own layout, so inserting a
        /// field here shifts every field after it.
        /// </summary>
        public override void ReadPacket(BinaryReader reader) {
            PenColor = reader.ReadByte();
            PenSize = reader.ReadByte();
            HighlighterColor = reader.ReadByte();
            HighlighterSize = reader.ReadByte();
            Shape = reader.ReadByte();
            ShapeColor = reader.ReadByte();
            LineColor = reader.ReadByte();
            LineSize = reader.ReadByte();
            EraserSize = reader.ReadByte();

        }
        /// <summary>
        /// Writes nine bytes in the same order ReadPacket consumes them; changing the order or a
        /// field's width breaks every message built on this base.
        /// </summary>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(PenColor);
            writer.Write(PenSize);
            writer.Write(HighlighterColor);
            writer.Write(HighlighterSize);
            writer.Write(Shape);
            writer.Write(ShapeColor);
            writer.Write(LineColor);
            writer.Write(LineSize);
            writer.Write(EraserSize);
        }

    } // AnnotationStateDeviceMessageBase

    /// <summary>
    /// One pen sample per message: 4 + 4 + 2 + 1 + 1 + 1 + 1 = 14 bytes when the boolean takes one
    /// byte.
    /// </summary>
    public class SketchDataDeviceMessage : DeviceMessageBase {

        public SketchDataDeviceMessage() {
        }

        /// <summary>
        /// Device Message ID (Sketch Data)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.SketchData; }
        }

        /// <summary>
        /// Get/Set the x coord of the pen.
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Get/Set the y coord of the pen.
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// Get/Set the pen color.
        /// </summary>
        public short PenColor { get; set; }

        /// <summary>
        /// Get/Set the pen type.
        /// </summary>
        public byte PenType { get; set; }

        /// <summary>
        /// Get/Set the width (size) of the pen.
        /// </summary>
        public byte PenWidth { get; set; }

        /// <summary>
        /// Is the pen dwwon? (or did the mouse button go off?)
        /// </summary>
        public bool IsPenDown { get; set; }

        /// <summary>
        /// Get/Set the stroke style.
        /// </summary>
        public byte Style { get; set; }

        /// <summary>
        /// Read a packet from the specified reader.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadPacket(BinaryReader reader) {
            // Field order and widths here must mirror WritePacket exactly, since the stream
            // carries no field tags.
            X = reader.ReadInt32();
            Y = reader.ReadInt32();
            PenColor = reader.ReadInt16();
            PenType = reader.ReadByte();
            PenWidth = reader.ReadByte();
            // Unlike most messages here, the pen-down flag uses ReadBoolean rather than a 0/1
            // byte, so both ends must agree on the boolean encoding.
            IsPenDown = reader.ReadBoolean();
            Style = reader.ReadByte();
        }

        /// <summary>
        /// Write a packet that represents the message to the specified writer.
        /// </summary>
        /// <param name="writer"></param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(X);
            writer.Write(Y);
            writer.Write(PenColor);
            writer.Write(PenType);
            writer.Write(PenWidth);
            // Written with BinaryWriter's own boolean encoding rather than WriteBool, which must
            // stay paired with ReadBoolean above.
            writer.Write(IsPenDown);
            writer.Write(Style);
        }
        /// <summary>
        /// Style is left out of this text form.
        /// </summary>
        public override string ToString() {
            return string.Format("X,Y={0},{1}; PenColor={2}; PenType={3}; PenWidth={4}; IsPenDown={5}", X, Y, PenColor, PenType, PenWidth, IsPenDown);
        }

    } // SketchDataDeviceMessage

    /// <summary>
    /// Carries the page position plus a count-prefixed list of favorites.
    /// </summary>
    public class FavoritesDeviceMessage : DeviceMessageBase {
        public FavoritesDeviceMessage() {
            this.Favorites = new List<Favorite>();
        }

        /// <summary>
        /// Device Message ID (Favorites)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.Favorites; }
        }

        /// <summary>
        /// Embedded Favorite Class.
        /// </summary>
        public class Favorite {
            public Favorite() { }

            public Guid Id { get; set; }
            public int Icon { get; set; }
            public int SequenceOrder { get; set; }
            public string Label { get; set; }
            public string PageTitle { get; set; }
            public bool IsBrokenLink { get; set; }

            /// <summary>
            /// Field order must match Write; the Id travels as its string form, so a malformed
            /// string makes the Guid constructor throw.
            /// </summary>
            public static Favorite Read(BinaryReader reader) {
                Favorite l = new Favorite();
                l.Id = new Guid(reader.ReadString());
                l.Icon = reader.ReadInt32();
                l.SequenceOrder = reader.ReadInt32();
                l.Label = reader.ReadString();
                l.PageTitle = reader.ReadString();
                l.IsBrokenLink = reader.ReadBoolean();

                return l;
            }

            public void Write(BinaryWriter writer) {
                // The Guid goes out as text and is parsed back with new Guid(string) on read.
                writer.Write(this.Id.ToString());
                writer.Write(this.Icon);
                writer.Write(this.SequenceOrder);
                // BinaryWriter.Write(string) throws on null, so Label and PageTitle must be set
                // before writing.
                writer.Write(this.Label);
                writer.Write(this.PageTitle);

                // It would seem the BinaryWriter writes something different
                // for booleans depending on the framework.  The device is running
                // the compact framework and the server is running the normal (full)
                // framework, which results in booleans being packed with different
                // byte counts.  As a result, we have to do this silly little check/write.
                // There ain't no elegant way to do this.  If there were a method on 
                // BinaryWriter to determine which Framework was running, we could fix
                // the Write/Read all at once, but no such method exists.
                if (this.IsBrokenLink)
                    writer.Write((byte)1);
                else
                    writer.Write((byte)0);
            }
        }


        /// <summary>
        /// Get/Set the Favorites for the device.
        /// </summary>
        public List<Favorite> Favorites { get; set; }

        /// <summary>
        /// Current page index.
        /// </summary>
        public int CurrentPage { get; set; }

        /// <summary>
        /// Total pages in the set.
        /// </summary>
        public int TotalPages { get; set; }

        /// <summary>
        /// Reads a packet from the device and populates the message item.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadPacket(BinaryReader reader) {
            // Clearing first lets one instance be reused without appending to favorites from an
            // earlier read.
            this.Favorites.Clear();

            this.CurrentPage = reader.ReadInt32();
            this.TotalPages = reader.ReadInt32();
            // The count is trusted as sent; a negative value reads no favorites, and a large one
            // reads until the stream runs out.
            int favCount = reader.ReadInt32();
            for (int favoriteIndex = 0; favoriteIndex < favCount; favoriteIndex++) {
                this.Favorites.Add(Favorite.Read(reader));
            }
        }

        /// <summary>
        /// Take the currently set message state and write a properly formatted packet for the device to use.
        /// </summary>
        /// <param name="writer"></param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(this.CurrentPage);
            writer.Write(this.TotalPages);
            // The count goes before the items so the reader knows how many Favorite records
            // follow.
            writer.Write(this.Favorites.Count);
            foreach (Favorite l in this.Favorites) {
                l.Write(writer);
            }
        }

    } // FavoritesDeviceMessage
    
    /// <summary>
    /// This DeviceMessage is used by the server to communicate the current
    /// state of the StatusBar upon connecting to a mobile device.
    /// </summary>
    public class StatusBarViewStateDeviceMessage : DeviceMessageBase {
        public StatusBarViewStateDeviceMessage() { }

        /// <summary>
        /// Device Message ID (Status Bar View State)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.StatusBarViewState; }
        }

        /// <summary>
        /// Time displayed on the Timer button
        /// </summary>
        public int Timer { get; set; }

        /// <summary>
        /// Number of clickers currently connected
        /// </summary>
        public int ClickerCount { get; set; }

        /// <summary>
        /// Number of tablets currently connected
        /// </summary>
        public int TabletCount { get; set; }

        /// <summary>
        /// Which channel has been deemed the current channel
        /// </summary>
        public int Channel { get; set; }

        /// <summary>
        /// What color the Identification has been set to
        /// </summary>
        public byte Color { get; set; }

        /// <summary>
        /// Is the Timer button visible?
        /// </summary>
        public bool ShowTimer { get; set; }

        /// <summary>
        /// Is the Identification button visible?
        /// </summary>
        public bool ShowTag { get; set; }

        /// <summary>
        /// What shape/type the Identification is currently set to
        /// </summary>
        public byte TagType { get; set; }
		
		/// <summary>
        /// Has the timer been started?
        /// </summary>
		public bool IsCountingDown { get; set; }

        /// <summary>
        /// Is the Channel button visible?
        /// </summary>
        public bool ShowChannel { get; set; }

        /// <summary>
        /// Read a packet from the specified reader.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadPacket(BinaryReader reader) {
            // Booleans in this message travel as single bytes; only a value of exactly 1 reads as
            // true.
            this.Timer = reader.ReadInt32();
            this.ClickerCount = reader.ReadInt32();
            this.TabletCount = reader.ReadInt32();
            this.Channel = reader.ReadInt32();
            this.Color = reader.ReadByte();
            this.ShowTimer = reader.ReadByte() == 1;
            this.ShowTag = reader.ReadByte() == 1;
            this.TagType = reader.ReadByte();
            this.IsCountingDown = reader.ReadByte() == 1;
            this.ShowChannel = reader.ReadByte() == 1;
        }

        /// <summary>
        /// Write a packet that represents the message to the specified writer.
        /// </summary>
        /// <param name="writer"></param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(this.Timer);
            writer.Write(this.ClickerCount);
            writer.Write(this.TabletCount);
            writer.Write(this.Channel);
            writer.Write(this.Color);
            // WriteBool is used so each flag occupies the one byte that ReadPacket expects.
            WriteBool(writer, this.ShowTimer);
            WriteBool(writer, this.ShowTag);
            writer.Write(this.TagType);
            WriteBool(writer, this.IsCountingDown);
            WriteBool(writer, this.ShowChannel);
        }

    } // StatusBarViewStateDeviceMessage
    

    /// <summary>
    /// This class encapsulates the request for information about the current state of the
    /// QuestionZone
    /// </summary>
    public class QuestionZoneViewStateDeviceMessage : DeviceMessageBase {
        public QuestionZoneViewStateDeviceMessage() { }

        /// <summary>
        /// Device Message ID (Question Zone View State)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.QuestionZoneViewState; }
        }

        /// <summary>
        /// Total unique votes collected
        /// </summary>
        public int TotalUniqueVotes { get; set; }

        /// <summary>
        /// Total number of correct answers
        /// </summary>
        public int TotalCorrect { get; set; }

        /// <summary>
        /// Total number of incorrect answers
        /// </summary>
        public int TotalIncorrect { get; set; }

        /// <summary>
        /// Is the Identification button visible?
        /// </summary>
        public bool ShowTag { get; set; }

        /// <summary>
        /// Is the Timer button visible?
        /// </summary>
        public bool ShowTimer { get; set; }

        /// <summary>
        /// Is the Auto Grid visible?
        /// </summary>
        public bool ShowGrid { get; set; }

        /// <summary>
        /// Is the Chart visible?
        /// </summary>
        public bool ShowChart { get; set; }

        /// <summary>
        /// Is the Show Correct Answer button visible?
        /// </summary>
        public bool ShowCorrectAnswer { get; set; }

        /// <summary>
        /// What is the current ResponsePad mode? NormalQuestion, Survey, TakeHome
        /// </summary>
        public byte Mode { get; set; }

        /// <summary>
        /// Time displayed on the Timer button
        /// </summary>
        public int Timer { get; set; }

        /// <summary>
        /// Has the question timer been enabled?
        /// </summary>
        public bool QuestionTimerEnabled { get; set; }

        /// <summary>
        /// Current Title being displayed
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Is Letter Format for the question grid going to be used (or Grade)?
        /// </summary>
        public bool LetterEnabled { get; set; }

        /// <summary>
        /// Is Grade Format for the question grid going to be used (or Letter)?
        /// </summary>
        public bool GradeFormat { get; set; }

        /// <summary>
        /// What is the correct answer being used for both Numeric and ShortAnswer questions?
        /// </summary>
        public string NumericCorrect { get; set; }

        /// <summary>
        /// What Margin of Error percentage is being used for the Numeric questions?
        /// </summary>
        public string MarginOfError { get; set; }

        /// <summary>
        /// What Type (Numeric, MultipleChoice, etc.) is this current question?
        /// </summary>
        public byte QuestionType { get; set; }

        /// <summary>
        /// What state is the question in (Voting, Stopped, etc.)?
        /// </summary>
        public byte QuestionState { get; set; }

        /// <summary>
        /// How many answers should be in the question grid at this time? (2-10)
        /// </summary>
        public int AnswerSet { get; set; }

        /// <summary>
        /// Should the Question Type button be visible?
        /// </summary>
        public bool QuestionTypeEnabled { get; set; }

        /// <summary>
        /// Should the Answers button be visible?
        /// </summary>
        public bool AnswerEnabled { get; set; }

        /// <summary>
        /// Should the Timer button be visible?
        /// </summary>
        public bool TimerEnabled { get; set; }

        /// <summary>
        /// Should the Start/Stop button be visible?
        /// </summary>
        public bool StartStopEnabled { get; set; }

        /// <summary>
        /// Should the New/Redo button be visible?
        /// </summary>
        public bool NewRedoEnabled { get; set; }

        /// <summary>
        /// Should the Next button be visible?
        /// </summary>
        public bool NextEnabled { get; set; }

        /// <summary>
        /// Should the Previous button be visible?
        /// </summary>
        public bool PreviousEnabled { get; set; }

        /// <summary>
        /// Should the Recalculate button be visible?
        /// </summary>
        public bool RecalculateEnabled { get; set; }

        /// <summary>
        /// What is the correct answer for a short anser question?
        /// </summary>
        public string ShortAnswerCorrect { get; set; }

        /// <summary>
        /// Read a packet from the specified reader.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadPacket(BinaryReader reader) {
            // Strings are interleaved with fixed-width fields, so reads must follow WritePacket's
            // order exactly or every later field is misparsed.
            this.TotalUniqueVotes = reader.ReadInt32();
            this.TotalCorrect = reader.ReadInt32();
            this.TotalIncorrect = reader.ReadInt32();
            this.ShowTag = reader.ReadByte() == 1;
            this.ShowTimer = reader.ReadByte() == 1;
            this.ShowGrid = reader.ReadByte() == 1;
            this.ShowChart = reader.ReadByte() == 1;
            this.ShowCorrectAnswer = reader.ReadByte() == 1;
            this.Mode = reader.ReadByte();
            this.Timer = reader.ReadInt32();
            this.QuestionTimerEnabled = reader.ReadByte() == 1;
            // Length-prefixed string; the writer throws if Title is null, so all four string
            // fields must be set before sending.
            this.Title = reader.ReadString();
            this.LetterEnabled = reader.ReadByte() == 1;
            this.GradeFormat = reader.ReadByte() == 1;
            this.NumericCorrect = reader.ReadString();
            this.MarginOfError = reader.ReadString();
            this.QuestionType = reader.ReadByte();
            this.QuestionState = reader.ReadByte();
            this.AnswerSet = reader.ReadInt32();
            this.QuestionTypeEnabled = reader.ReadByte() == 1;
            this.AnswerEnabled = reader.ReadByte() == 1;
            this.TimerEnabled = reader.ReadByte() == 1;
            this.StartStopEnabled = reader.ReadByte() == 1;
            this.NewRedoEnabled = reader.ReadByte() == 1;
            this.NextEnabled = reader.ReadByte() == 1;
            this.PreviousEnabled = reader.ReadByte() == 1;
            this.RecalculateEnabled = reader.ReadByte() == 1;
            this.ShortAnswerCorrect = reader.ReadString();
        }

        /// <summary>
        /// Write a packet that represents the message to the specified writer.
        /// </summary>
        /// <param name="writer"></param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(this.TotalUniqueVotes);
            writer.Write(this.TotalCorrect);
            writer.Write(this.TotalIncorrect);
            WriteBool(writer, this.ShowTag);
            WriteBool(writer, this.ShowTimer);
            WriteBool(writer, this.ShowGrid);
            WriteBool(writer, this.ShowChart);
            WriteBool(writer, this.ShowCorrectAnswer);
            writer.Write(this.Mode);
            writer.Write(this.Timer);
            WriteBool(writer, this.QuestionTimerEnabled);
            writer.Write(this.Title);
            WriteBool(writer, this.LetterEnabled);
            WriteBool(writer, this.GradeFormat);
            writer.Write(this.NumericCorrect);
            writer.Write(this.MarginOfError);
            writer.Write(this.QuestionType);
            writer.Write(this.QuestionState);
            writer.Write(this.AnswerSet);
            WriteBool(writer, this.QuestionTypeEnabled);
            WriteBool(writer, this.AnswerEnabled);
            WriteBool(writer, this.TimerEnabled);
            WriteBool(writer, this.StartStopEnabled);
            WriteBool(writer, this.NewRedoEnabled);
            WriteBool(writer, this.NextEnabled);
            WriteBool(writer, this.PreviousEnabled);
            WriteBool(writer, this.RecalculateEnabled);
            writer.Write(this.ShortAnswerCorrect);
        }

    } // QuestionZoneViewStateDeviceMessage

    /// <summary>
    /// Cursor position as two floats followed by one byte per mouse button: 10 bytes in all.
    /// </summary>
    public class MouseControlMessage : DeviceMessageBase {
        public MouseControlMessage()
            : base() {
        }

        /// <summary>
        /// Copies only the four payload fields into a new message.
        /// </summary>
        public MouseControlMessage(MouseControlMessage msg)
            : base() {
            X = msg.X;
            Y = msg.Y;
            IsLeftButtonDown = msg.IsLeftButtonDown;
            IsRightButtonDown = msg.IsRightButtonDown;
        }

        public override string ToString() {
            return String.Format("[MouseControlMessage: X={0}, Y={1}, IsLeftButtonDown={2}, IsRightButtonDown={3}]", X, Y, IsLeftButtonDown, IsRightButtonDown);
        }

        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.MouseControl; }
        }

        #region -- Moused Control Members --

        /// <summary>
        /// Get/Set the x coord of the mouse cursor.
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// Get/Set the y coord of the mouse cursor.
        /// </summary>
        public float Y { get; set; }

        /// <summary>
        /// Is the left mouse button down?
        /// </summary>
        /// <remarks>
        /// This is (currently) only set when the MouseControl device message is sent
        /// from the server, however, we will eventually use the client MPC to control
        /// it (and send the message to the server).
        /// </remarks>
        public bool IsLeftButtonDown { get; set; }

        /// <summary>
        /// Is the right mouse button down?
        /// </summary>
        public bool IsRightButtonDown { get; set; }

        #endregion

        /// <summary>
        /// Read a packet from the specified reader.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadPacket(BinaryReader reader) {
            this.X = reader.ReadSingle();
            this.Y = reader.ReadSingle();
            // Any byte other than 1 reads as not pressed.
            this.IsLeftButtonDown = (reader.ReadByte() == 1);
            this.IsRightButtonDown = (reader.ReadByte() == 1);
        }

        /// <summary>
        /// Write a packet that represents the message to the specified writer.
        /// </summary>
        /// <param name="writer"></param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(this.X);
            writer.Write(this.Y);
            // Buttons go out as explicit 0/1 bytes to match the byte comparison on read.
            byte temp = (byte) (IsLeftButtonDown ? 1 : 0);
            writer.Write(temp);
            temp = (byte) (IsRightButtonDown ? 1 : 0);
            writer.Write(temp);
        }

    }// MouseControlMessage

    public class VideoFrameDeviceMessage : DeviceMessageBase {

        public VideoFrameDeviceMessage() {
        }

        /// <summary>
        /// Device Message ID (Video Frame)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.VideoFrame; }
        }

        /// <summary>
        /// Frame width in pixels.
        /// </summary>
        public ushort FrameWidth { get; set; }

        /// <summary>
        /// Frame height in pixels.
        /// </summary>
        public ushort FrameHeight { get; set; }

        /// <summary>
        /// Frame data (as a byte array) of the remote image.
        /// </summary>
        public byte[] Buffer { get; set; }

        /// <summary>
        /// Length of the data in the buffer.
        /// </summary>
        public int BufferLength { get; set; }

        /// <summary>
        /// During transmission of the image back to the client, the buffer is
        /// compressed.  This contains the length of the buffer prior to compression.
        /// </summary>
        public int UncompressedBufferLength { get; set; }

        /// <summary>
        /// An integer that uniquely identifies an individual frame of video.
        /// </summary>
        public UInt32 FrameNumber { get; set; }

        /// <summary>
        /// The following are the min/max of the screen rectangle that bounds the machine cursor.
        /// </summary>
        public ushort MinX { get; set; }

        public ushort MaxX { get; set; }

        public ushort MinY { get; set; }

        public ushort MaxY { get; set; }

        /// <summary>
        /// Read a packet from the specified reader.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadPacket(BinaryReader reader) {
            // Layout: frame number, size, length-prefixed data, uncompressed length, then the
            // cursor box as MinX, MinY, MaxX, MaxY; the box order differs from the property order,
            // so keep it as written.
            this.FrameNumber = reader.ReadUInt32();
            this.FrameWidth = reader.ReadUInt16();
            this.FrameHeight = reader.ReadUInt16();
            this.BufferLength = reader.ReadInt32();
            // A negative length would make the buffer logic below misbehave, so it is rejected
            // before any allocation.
            if (this.BufferLength < 0) {
                throw new InvalidDataException("Invalid video frame buffer length.");
            }
            // The existing buffer is reused when large enough; otherwise a new one is built from
            // the data actually received.
            if (this.Buffer == null || this.Buffer.Length < this.BufferLength) {
                this.Buffer = ReadFrameData(reader, this.BufferLength);
            } else {
                // Bytes past BufferLength in a reused buffer keep stale content, so consumers must
                // honor BufferLength rather than Buffer.Length.
                int offset = 0;
                while (offset < this.BufferLength) {
                    int read = reader.Read(this.Buffer, offset, this.BufferLength - offset);
                    if (read <= 0) {
                        throw new EndOfStreamException();
                    }
                    offset += read;
                }
            }
            this.UncompressedBufferLength = reader.ReadInt32();
            this.MinX = reader.ReadUInt16();
            this.MinY = reader.ReadUInt16();
            this.MaxX = reader.ReadUInt16();
            this.MaxY = reader.ReadUInt16();
        }

        /// <summary>
        /// Reads the frame data in chunks so that memory grows only with the data actually received.
        /// </summary>
        private static byte[] ReadFrameData(BinaryReader reader, int length) {
            // Reading in fixed-size chunks means a huge declared length only grows memory as bytes
            // actually arrive, instead of allocating it all up front.
            const int chunkSize = 81920;
            using (MemoryStream data = new MemoryStream()) {
                // At least one byte so a zero length still yields a valid array; at most one chunk
                // size so small frames don't overallocate.
                byte[] chunk = new byte[Math.Min(chunkSize, Math.Max(length, 1))];
                int remaining = length;
                while (remaining > 0) {
                    int read = reader.Read(chunk, 0, Math.Min(chunk.Length, remaining));
                    // Read returns 0 at end of stream; without this check a truncated frame would
                    // loop forever.
                    if (read <= 0) {
                        throw new EndOfStreamException();
                    }
                    data.Write(chunk, 0, read);
                    remaining -= read;
                }
                return data.ToArray();
            }
        }

        /// <summary>
        /// Write a packet that represents the message to the specified writer.
        /// </summary>
        /// <param name="writer"></param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(this.FrameNumber);
            writer.Write(this.FrameWidth);
            writer.Write(this.FrameHeight);
            // The length prefix must equal the count written next, and Buffer must hold at least
            // BufferLength bytes or Write throws.
            writer.Write(BufferLength);
            writer.Write(this.Buffer, 0, BufferLength);
            writer.Write(UncompressedBufferLength);
            writer.Write(this.MinX);
            writer.Write(this.MinY);
            writer.Write(this.MaxX);
            writer.Write(this.MaxY);
        }

    }// VideoFrameDeviceMessage

    public class VideoQualityDeviceMessage : DeviceMessageBase {

        public VideoQualityDeviceMessage() {
        }

        /// <summary>
        /// Device Message ID (Remote Video Quality)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.RemoteVideoQuality; }
        }

        /// <summary>
        /// Get/Set the quality of the integral video feed (frame skipping rate)
        /// </summary>
        public byte QualityLevel { get; set; }


        /// <summary>
        /// Read a packet from the specified reader.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadPacket(BinaryReader reader) {
            this.QualityLevel = reader.ReadByte();
        }

        /// <summary>
        /// Write a packet that represents the message to the specified writer.
        /// </summary>
        /// <param name="writer"></param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(this.QualityLevel);
        }

    }// VideoQualityDeviceMessage

    public class ControlVideoFeedDeviceMessage : DeviceMessageBase {

        public ControlVideoFeedDeviceMessage() {
        }

        /// <summary>
        /// Device Message ID (Control Video Feed)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.ControlVideoFeed; }
        }

        /// <summary>
        /// Get/Set whether to open the video feed or not.
        /// </summary>
        public bool OpenFeed { get; set; }

        /// <summary>
        /// Read a packet from the specified reader.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadPacket(BinaryReader reader) {
            // Any byte other than 1 means close the feed.
            this.OpenFeed = (reader.ReadByte() == 1);
        }

        /// <summary>
        /// Write a packet that represents the message to the specified writer.
        /// </summary>
        /// <param name="writer"></param>
        public override void WritePacket(BinaryWriter writer) {
            byte temp = (byte)(this.OpenFeed ? 1 : 0);
            writer.Write(temp);
        }

    } // ControlVideoFeedDeviceMessage

    public class VideoFeedChangeViewBoxDeviceMessage : DeviceMessageBase {

        public VideoFeedChangeViewBoxDeviceMessage() {
        }

        /// <summary>
        /// Device Message ID (Video Feed Change View Box)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.VideoFeedChangeViewBox; }
        }

        /// <summary>
        /// Width in remote machine coordinates of the viewing rectangle.
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// Height in remote machine coordinates of the viewing rectangle.
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// X cooord of the upper left corner of the viewing rectangle in remote machine
        /// coordinates.
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// Y cooord of the upper left corner of the viewing rectangle in remote machine
        /// coordinates.
        /// </summary>
        public float Y { get; set; }

        /// <summary>
        /// Read a packet from the specified reader.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadPacket(BinaryReader reader) {
            // Width and height come before X and Y on the wire, opposite to how a rectangle is
            // usually listed.
            this.Width = reader.ReadSingle();
            this.Height = reader.ReadSingle();
            this.X = reader.ReadSingle();
            this.Y = reader.ReadSingle();
        }

        /// <summary>
        /// Write a packet that represents the message to the specified writer.
        /// </summary>
        /// <param name="writer"></param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(this.Width);
            writer.Write(this.Height);
            writer.Write(this.X);
            writer.Write(this.Y);
        }

    } // VideoFeedChangeViewBoxDeviceMessage

    public class VideoFrameAckDeviceMessage : DeviceMessageBase {

        public VideoFrameAckDeviceMessage() {
        }

        /// <summary>
        /// Device Message ID (Video Frame Ack)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.VideoFrameAck; }
        }

        /// <summary>
        /// An integer that uniquely identifies an individual frame of video that is
        /// being acknowledged as received.
        /// </summary>
        public UInt32 FrameNumber { get; set; }

        /// <summary>
        /// Read a packet from the specified reader.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadPacket(BinaryReader reader) {
            this.FrameNumber = reader.ReadUInt32();
        }

        /// <summary>
        /// Write a packet that represents the message to the specified writer.
        /// </summary>
        /// <param name="writer"></param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(this.FrameNumber);
        }

    } // VideoFrameAckDeviceMessage

    /// <summary>
    /// Both packet methods are empty, so this message carries nothing through the BinaryReader
    /// path; its content travels by the protobuf route it marks itself for.
    /// </summary>
    public class StartConstructedResponseDeviceMessage : DeviceMessageBase, IProtoBufSerialization {
        public StartConstructedResponseDeviceMessage() {
            // Defaults keep the command list non-null and the template type defined for a newly
            // built message.
            this.AnnotationMetaCommands = new List<IAnnotationMetaCommand>(0);
            this.TemplateType = ConstructedResponseBackgroundTemplateType.None;
        }

        public override DeviceMessageId MessageId {
            get {
                return DeviceMessageId.StartConstructedResponseDeviceMessage;
            }
        }
        public Guid DataID { get; set; }
        public string Name { get; set; }
        public uint DataLength { get; set; }
        public uint PacketNumber { get; set; }
        public uint TotalPackets { get; set; }
        public IList<byte> DataBuffer { get; set; }

        public BulkDataDeviceMessage.ContentBelongsTo ContentOwner { get; set; }
        /// <summary>
        /// Annotation commands to be applied to the background image.
        /// </summary>
        public IList<IAnnotationMetaCommand> AnnotationMetaCommands { get; set; }

        public ConstructedResponseBackgroundTemplateType TemplateType { get; set; }

        public override void ReadPacket(BinaryReader reader) {
        }

        public override void WritePacket(BinaryWriter writer) {
        }
    }

    [ProtoContract]
    public class EndConstructedResponseDeviceMessage : DeviceMessageBase, IProtoBufSerialization {
        public EndConstructedResponseDeviceMessage() {
        }

        public override DeviceMessageId MessageId {
            get {
                return DeviceMessageId.EndConstructedResponseDeviceMessage;
            }
        }

        public override void ReadPacket(BinaryReader reader) {
        }

        public override void WritePacket(BinaryWriter writer) {
        }
    }

    /// <summary>
    /// Only the protobuf path can carry this message; the binary methods throw so a wrong dispatch
    /// fails loudly instead of sending an empty packet.
    /// </summary>
    public class DataUpdateDeviceMessage : DeviceMessageBase, IProtoBufSerialization {

        public DataUpdateDeviceMessage() {
            this.DeltaEntityList = new List<MobileEntityBase>(0);
        }

        // this is a protobuf serializable object
        public IList<MobileEntityBase> DeltaEntityList { get; set; }

        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.DataUpdateDeviceMessage; }
        }

        public override void ReadPacket(BinaryReader reader) {
            throw new NotSupportedException();
        }

        public override void WritePacket(BinaryWriter writer) {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// This message encapsulates parameters required to pass pointer
    /// messages across the message bus.
    /// </summary>
    public class PointerDeviceMessage : DeviceMessageBase {
        public PointerDeviceMessage() {
        }

        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.Pointer; }
        }

        /// <summary>
        /// Get/Set the pointer ID from the system
        /// </summary>
        public uint PointerDeviceId { get; set; }

        /// <summary>
        /// Get/Set the x coord of the pen.
        /// </summary>
        public short X { get; set; }

        /// <summary>
        /// Get/Set the y coord of the pen.
        /// </summary>
        public short Y { get; set; }


        /// <summary>
        /// Is the left mouse button down?
        /// </summary>
        public bool IsLeftButtonDown { get; set; }

        /// <summary>
        /// Is the right mouse button down?
        /// </summary>
        public bool IsRightButtonDown { get; set; }
        /// <summary>
        /// Coordinates are 16-bit here, unlike the int and float coordinates of other messages, so
        /// values beyond the short range cannot be sent.
        /// </summary>
        public override void ReadPacket(BinaryReader reader) {
            PointerDeviceId = reader.ReadUInt32();
            X = reader.ReadInt16();
            Y = reader.ReadInt16();
            // Button flags use ReadBoolean, so they must stay paired with the Write(bool) calls in
            // WritePacket.
            IsLeftButtonDown = reader.ReadBoolean();
            IsRightButtonDown = reader.ReadBoolean();
        }

        public override void WritePacket(BinaryWriter writer) {
            writer.Write(this.PointerDeviceId);
            writer.Write(this.X);
            writer.Write(this.Y);
            writer.Write(this.IsLeftButtonDown);
            writer.Write(this.IsRightButtonDown);
        }
    } // Pointer
    /// <summary>
    /// Layout is three leading bytes, then the inherited nine annotation-tool bytes, then this
    /// class's flags and counts.
    /// </summary>
    public class InitialLessonZoneStateDeviceMessage : AnnotationStateDeviceMessageBase {
        public InitialLessonZoneStateDeviceMessage() { }

        #region -- public properties

        /// <summary>
        /// Returns the device message ID appropriate for the class.
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.InitialLessonZoneState; }
        }

        /// <summary>
        /// SelectedView: 0:VideoView, 1:DocumentView, 2:WebView, 3:MultiUserView
        /// </summary>
        public byte SelectedView { get; set; }

        /// <summary>
        /// MultiUserMode: 0:Off, 1:Active, 2:Forced
        /// </summary>
        public byte MultiUserMode { get; set; }

        public byte CurrentTool { get; set; }
        public bool CurtainOn { get; set; }
        public bool ClearButtonEnabled { get; set; }
        public bool HideButtonEnabled { get; set; }
        public bool ShowClosedEye { get; set; }
        public bool SelectViewButtonEnabled { get; set; }


        /// <summary>
        /// Get/Set whether the undo button is enabled or not.
        /// </summary>
        public bool UndoButtonEnabled { get; set; }

        /// <summary>
        /// Get/Set whether the redo button is enabled or not.
        /// </summary>
        public bool RedoButtonEnabled { get; set; }

        /// <summary>
        /// Get/Set whether the ScreenSorter is enabled or not.
        /// </summary>
        public bool ScreenSorterOn { get; set; }

        /// <summary>
        /// Returns whether the MultiUser1 view is selected or not.
        /// </summary>
        public bool MultiUser1ViewSelected { get; set; }

        /// <summary>
        /// Returns whether the MultiUser2 view is selected or not.
        /// </summary>
        public bool MultiUser2ViewSelected { get; set; }

        /// <summary>
        /// Returns whether the MultiUser3 view is selected or not.
        /// </summary>
        public bool MultiUser3ViewSelected { get; set; }

        /// <summary>
        /// Returns whether the MultiUser4 view is selected or not.
        /// </summary>
        public bool MultiUser4ViewSelected { get; set; }

        /// <summary>
        /// Returns whether the layer of the active MultiUser1 view is locked or not.
        /// </summary>
        public bool MultiUser1LockSelected { get; set; }

        /// <summary>
        /// Returns whether the layer of the active MultiUser2 view is locked or not.
        /// </summary>
        public bool MultiUser2LockSelected { get; set; }

        /// <summary>
        /// Returns whether the layer of the active MultiUser3 view is locked or not.
        /// </summary>
        public bool MultiUser3LockSelected { get; set; }

        /// <summary>
        /// Returns whether the layer of the active MultiUser4 view is locked or not.
        /// </summary>
        public bool MultiUser4LockSelected { get; set; }

        /// <summary>
        /// Returns the number of pads which are active.
        /// </summary>
        public int NumberOfPadsActive { get; set; }


        /// <summary>
        /// Returns whether the MultiUser1 zoom mode is selected or not.
        /// </summary>
        public bool MultiUser1ZoomSelected { get; set; }

        /// <summary>
        /// Returns whether the MultiUser2 zoom mode is selected or not.
        /// </summary>
        public bool MultiUser2ZoomSelected { get; set; }

        /// <summary>
        /// Returns whether the MultiUser3 zoom mode is selected or not.
        /// </summary>
        public bool MultiUser3ZoomSelected { get; set; }

        /// <summary>
        /// Returns whether the MultiUser4 zoom mode is selected or not.
        /// </summary>
        public bool MultiUser4ZoomSelected { get; set; }

        /// <summary>
        /// Returns the number of Screenshots stored in the LessonZone.
        /// </summary>
        public int NumberOfScreenshots { get; set; }

        /// <summary>
        /// Returns the index of the Screenshot being displayed in the LessonZone.
        /// </summary>
        public int CurrentScreenshot { get; set; }

        public int SRSDeviceCount { get; set; }
        #endregion

        #region -- NetworkedMessage overrides --

        /// <summary>
        /// Read a packet from the specified reader.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadPacket(BinaryReader reader) {
            byte tempByte;

            this.SelectedView = reader.ReadByte();
            this.MultiUserMode = reader.ReadByte();
            this.CurrentTool = reader.ReadByte();

            // Must come after the three leading bytes and before the flags, matching where
            // WritePacket writes the base block.
            base.ReadPacket(reader);

            tempByte = reader.ReadByte();
            this.CurtainOn = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.ClearButtonEnabled = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.HideButtonEnabled = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.ShowClosedEye = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.SelectViewButtonEnabled = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.UndoButtonEnabled = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.RedoButtonEnabled = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.ScreenSorterOn = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.MultiUser1ViewSelected = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.MultiUser2ViewSelected = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.MultiUser3ViewSelected = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.MultiUser4ViewSelected = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.MultiUser1LockSelected = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.MultiUser2LockSelected = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.MultiUser3LockSelected = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.MultiUser4LockSelected = (tempByte == 1);
            // A four-byte count sits between the lock flags and the zoom flags, so reads and
            // writes must keep this position.
            this.NumberOfPadsActive = reader.ReadInt32();
            tempByte = reader.ReadByte();
            this.MultiUser1ZoomSelected = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.MultiUser2ZoomSelected = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.MultiUser3ZoomSelected = (tempByte == 1);
            tempByte = reader.ReadByte();
            this.MultiUser4ZoomSelected = (tempByte == 1);
            this.NumberOfScreenshots = reader.ReadInt32();
            this.CurrentScreenshot = reader.ReadInt32();
            this.SRSDeviceCount = reader.ReadInt32();
        }

        /// <summary>
        /// Write a packet that represents the message to the specified writer.
        /// </summary>
        /// <param name="writer"></param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(this.SelectedView);
            writer.Write(this.MultiUserMode);
            writer.Write(this.CurrentTool);
            // The base block sits in the middle of this packet; moving the call changes the wire
            // layout.
            base.WritePacket(writer);

            WriteBool(writer, CurtainOn);
            WriteBool(writer, ClearButtonEnabled);
            WriteBool(writer, HideButtonEnabled);
            WriteBool(writer, ShowClosedEye);
            WriteBool(writer, SelectViewButtonEnabled);
            WriteBool(writer, UndoButtonEnabled);
            WriteBool(writer, RedoButtonEnabled);
            WriteBool(writer, ScreenSorterOn);
            WriteBool(writer, MultiUser1ViewSelected);
            WriteBool(writer, MultiUser2ViewSelected);
            WriteBool(writer, MultiUser3ViewSelected);
            WriteBool(writer, MultiUser4ViewSelected);
            WriteBool(writer, MultiUser1LockSelected);
            WriteBool(writer, MultiUser2LockSelected);
            WriteBool(writer, MultiUser3LockSelected);
            WriteBool(writer, MultiUser4LockSelected);
            writer.Write(this.NumberOfPadsActive);
            WriteBool(writer, MultiUser1ZoomSelected);
            WriteBool(writer, MultiUser2ZoomSelected);
            WriteBool(writer, MultiUser3ZoomSelected);
            WriteBool(writer, MultiUser4ZoomSelected);
            writer.Write(this.NumberOfScreenshots);
            writer.Write(this.CurrentScreenshot);
            writer.Write(this.SRSDeviceCount);
        }
        #endregion

    } // InitialLessonZoneStateDeviceMessage

    public class GeneralPurposeErrorDeviceMessage : DeviceMessageBase {

        public GeneralPurposeErrorDeviceMessage() {
        }
        /// <summary>
        /// Device Message ID (General Purpose Error)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.GeneralPurposeError; }
        }
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Gets or sets the first button text.
        /// </summary>
        /// <value>The first button text.</value>
        public string FirstButtonText { get; set; }
        /// <summary>
        /// Gets or sets the second button text.
        /// </summary>
        /// <value>The second button text.</value>
        public string SecondButtonText { get; set; }

        /// <summary>
        /// Reads the packet.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void ReadPacket(BinaryReader reader) {
            this.Title = reader.ReadString();
            this.ErrorMessage = reader.ReadString();
            this.FirstButtonText = reader.ReadString();
            this.SecondButtonText = reader.ReadString();
        }
        /// <summary>
        /// Writes the packet.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(this.Title);
            writer.Write(this.ErrorMessage);
            writer.Write(this.FirstButtonText);
            writer.Write(this.SecondButtonText);
        }
    }

    /// <summary>
    /// Sent back to report which of the two buttons was chosen.
    /// </summary>
    public class GeneralPurposeErrorDeviceResultMessage : DeviceMessageBase {
        public enum Result { button1, button2 }
        public GeneralPurposeErrorDeviceResultMessage() {
        }
        /// <summary>
        /// Device Message ID (General Purpose Error Result)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.GeneralPurposeErrorResult; }
        }
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        public Result result { get; set; }

        /// <summary>
        /// Reads the packet.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void ReadPacket(BinaryReader reader) {
            // The byte is cast without a range check, so values other than 0 or 1 produce an
            // undefined Result.
            this.result = (Result)reader.ReadByte();
        }
        /// <summary>
        /// Writes the packet.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write((byte)this.result);
        }
    }
    public class LanguageDeviceMessage : DeviceMessageBase {

        public LanguageDeviceMessage() {
        }

        /// <summary>
        /// Device Message ID (Language)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.Language; }
        }

        /// <summary>
        /// Get/Set the language code
        /// </summary>
        public string LanguagueCode { get; set; }

        /// <summary>
        /// Reads the packet.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void ReadPacket(BinaryReader reader) {
            this.LanguagueCode = reader.ReadString();
        }
        /// <summary>
        /// Writes the packet.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void WritePacket(BinaryWriter writer) {
            writer.Write(this.LanguagueCode);
        }


    }
}
