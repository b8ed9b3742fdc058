/*
 * Defines the concrete device messages, each reporting one fixed DeviceMessageId and using one of
 * two encodings. Classes that implement IProtoBufSerialization leave ReadPacket and WritePacket
 * empty; where they are marked with ProtoContract, their payload sits in numbered ProtoMember
 * properties. The other classes encode their fields by hand with BinaryWriter and decode them with
 * BinaryReader, and ReadPacket must consume exactly the bytes WritePacket produced, in the same
 * order, or every later field is misread. Most flags take one byte each and read back as true only
 * when that byte is 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Services.ServiceModel.Starfish;
using garviNo.Cornerstone.Utility;
using ProtoBuf;

namespace garviNo.Device.DeviceMessages
{
    /// <summary>
    /// Carries desktop settings as protobuf fields tagged 1 to 8. The tags, not the property order,
    /// identify each field, so an existing tag must keep its number and type once messages are
    /// exchanged.
    /// </summary>
    [ProtoContract]
    public class RequestDesktopInfoDeviceMessage:DeviceMessageBase, IProtoBufSerialization
    {
        public RequestDesktopInfoDeviceMessage()
        { }
        [ProtoMember(1)]
        public bool IsStickerIDRequired { get; set; }
        [ProtoMember(2)]
        public bool IsJoinCodeRequired { get; set; }
        [ProtoMember(3)]
        public bool IsClassOrTestRunning { get; set; }
        [ProtoMember(4)]
        public bool IsClassSessionGuestOnly { get; set; }
        [ProtoMember(5)]
        public bool EnableStudentTablet { get; set; }
        [ProtoMember(6)]
        public string BroadCastName { get; set; }
        [ProtoMember(7)]
        public string DesktopID { get; set; }
        [ProtoMember(8)]
        public string HostName { get; set; }

        #region DeviceMessageBase
        public override DeviceMessageId MessageId { get { return DeviceMessageId.RequestDesktopInfoDeviceMessage; } }
        public override void ReadPacket(BinaryReader reader) { }
        public override void WritePacket(BinaryWriter writer) { }
        /// <summary>
        /// Builds a one-line log description: the base text first, then the flags and names in
        /// brackets.
        /// </summary>
        public override string ToString()
        {
            return string.Format("RequestDesktopInfoDeviceMessage: {0} IsStickerIDRequired[{1}] IsJoinCodeRequired[{2}] IsClassOrTestRunning[{3}] IsClassSessionGuestOnly[{4}] EnableStudentTablet[{5}] BroadCastName[{6}] DesktopID[{7}]",
                base.ToString(),
                IsStickerIDRequired,
                IsJoinCodeRequired,
                IsClassOrTestRunning,
                IsClassSessionGuestOnly,
                EnableStudentTablet,
                BroadCastName,
                DesktopID);
        }
        #endregion DeviceMessageBase
    }

    /// <summary>
    /// Identifies a student by the database Guid at protobuf tag 1. ReadPacket and WritePacket move
    /// no bytes, so the Guid is this message's only data.
    /// </summary>
    [ProtoContract]
    public class StudentConfirmedIdentityMessage : DeviceMessageBase, IProtoBufSerialization
    {
        public StudentConfirmedIdentityMessage()
        {}

        [ProtoMember(1)]
        public Guid StudentDatabaseID{get;set;}

        #region DeviceMessageBase
        public override DeviceMessageId MessageId{get{return DeviceMessageId.StudentConfirmedIdentityMessage;}}
        public override void ReadPacket(BinaryReader reader){}
        public override void WritePacket(BinaryWriter writer){}
        #endregion
    }

    /// <summary>
    /// Same shape as StudentConfirmedIdentityMessage: one Guid at tag 1 and empty binary packet
    /// methods.
    /// </summary>
    [ProtoContract]
    public class TeacherConfirmedStudentRejoinMessage : DeviceMessageBase, IProtoBufSerialization
    {
        public TeacherConfirmedStudentRejoinMessage()
        {}

        [ProtoMember(1)]
        public Guid StudentDatabaseID{get;set;}

        #region DeviceMessageBase
        public override DeviceMessageId MessageId{get{return DeviceMessageId.TeacherConfirmedStudentRejoinMessage;}}
        public override void ReadPacket(BinaryReader reader){}
        public override void WritePacket(BinaryWriter writer){}
        #endregion
    }

    /// <summary>
    /// Holds a student's database Guid and a list of annotation commands. ReadPacket and
    /// WritePacket read and write nothing.
    /// </summary>
    public class MobileApplicationAnnotationDataDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        public MobileApplicationAnnotationDataDeviceMessage()
        {}
        public override DeviceMessageId MessageId { get { return DeviceMessageId.MobileApplicationAnnotationDataDeviceMessage; } }
        public Guid StudentDatabaseID{get;set;}
        public IList<IAnnotationMetaCommand> AnnotationCommands { get; set; }

        #region DeviceMessageBase
        public override void ReadPacket(BinaryReader reader)
        {
        }
        public override void WritePacket(BinaryWriter writer)
        {
        }

        public override string ToString()
        {
            return String.Format("Student Database ID={0}; Annotaotin Data={1}", 
                StudentDatabaseID, 
                AnnotationCommands);
        }
        #endregion
    }

    /// <summary>
    /// Reports whether a join succeeded, plus a text message, at protobuf tags 1 and 2.
    /// </summary>
    [ProtoContract]
    public class OnStudentJoinDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        /// <summary>
        /// A new message starts as not joined with empty text, so Message is not null unless a
        /// caller sets it to null.
        /// </summary>
        public OnStudentJoinDeviceMessage()
        {
            IsJoined = false;
            Message = string.Empty;
        }

        [ProtoMember(1)]
        public bool IsJoined {get;set;}
        [ProtoMember(2)]
        public string Message{get;set;}

        #region DeviceMessageBase
        public override DeviceMessageId MessageId{get{return DeviceMessageId.OnStudentJoinDeviceMessage;}}
        public override void ReadPacket(BinaryReader reader){}
        public override void WritePacket(BinaryWriter writer){}

        public override string ToString()
        {
            return String.Format("OnStudentJoinDeviceMessage: {0} IsJoined[{1}] Message[{2}]",
                base.ToString(), IsJoined, Message);
        }
        #endregion
    }

    /// <summary>
    /// Hand-encoded reply to a logical-class request: one found flag followed by three strings.
    /// </summary>
    public class LogicalClassInfoDeviceMessage : DeviceMessageBase
    {
        /// <summary>
        /// The empty-string defaults matter because BinaryWriter.Write(string) throws
        /// ArgumentNullException on null, and WritePacket writes all three names even when
        /// LogicalClassFound is false.
        /// </summary>
        public LogicalClassInfoDeviceMessage()
        {
            ClassName = string.Empty;
            ClassTime = string.Empty;
            ClassPeriod = string.Empty;
        }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.LogicalClassInfo; }
        }

        public bool LogicalClassFound { get; set; }
        public string ClassName { get; set; }
        public string ClassTime { get; set; }
        public string ClassPeriod { get; set; }

        /// <summary>
        /// Reads in the same order WritePacket writes: flag byte, ClassName, ClassTime,
        /// ClassPeriod. Any byte other than 1 means not found. Each string carries a length prefix,
        /// so each read stops in the right place without a delimiter.
        /// </summary>
        public override void ReadPacket(BinaryReader reader)
        {
            byte found = reader.ReadByte();
            LogicalClassFound = (found == 1);
            ClassName = reader.ReadString();
            ClassTime = reader.ReadString();
            ClassPeriod = reader.ReadString();
        }

        /// <summary>
        /// Example: found, with names "Math", "9:00" and "P1", gives byte 1, then 0x04 "Math", 0x04
        /// "9:00", 0x02 "P1". That is 14 bytes, and each string is preceded by its UTF-8 byte
        /// length.
        /// </summary>
        public override void WritePacket(BinaryWriter writer)
        {
            if (LogicalClassFound)
                writer.Write((byte)1);            
            else
                writer.Write((byte)0);

            writer.Write(ClassName);
            writer.Write(ClassTime);
            writer.Write(ClassPeriod);
        }
    }
    /// <summary>
    /// Sends the screenshot result as one byte: 1 for success, 0 otherwise. On read, any value
    /// except 1 counts as failure.
    /// </summary>
    public class CaptureScreenshotStatusDeviceMessage : DeviceMessageBase
    {
        public CaptureScreenshotStatusDeviceMessage()
        { }

        public bool Success { get; set; }

        public override DeviceMessageId MessageId { get { return DeviceMessageId.CaptureScreenshotStatus; } }
        
        public override void ReadPacket(BinaryReader reader)
        {
            byte success = reader.ReadByte();
            this.Success = (success == 1);
        }

        public override void WritePacket(BinaryWriter writer)
        {
            if (Success)
                writer.Write((byte)1);
            else
                writer.Write((byte)0);
        }
    }
    /// <summary>
    /// Carries no data. WritePacket emits one filler byte of 1, and ReadPacket consumes one byte
    /// without checking it, so both sides agree on a one-byte payload.
    /// </summary>
    public class EndClassDeviceMessage : DeviceMessageBase
    {
        public EndClassDeviceMessage() { }
        public override DeviceMessageId MessageId { get { return DeviceMessageId.EndClassDeviceMessage; } }
        public override void ReadPacket(BinaryReader reader)
        {
            reader.ReadByte();
        }
        public override void WritePacket(BinaryWriter writer)
        {
            writer.Write((byte)1);
        }

    }
    /// <summary>
    /// Same one-byte filler payload as EndClassDeviceMessage.
    /// </summary>
    public class MixedResponsePadsDetectedDeviceMessage : DeviceMessageBase
    {
        public MixedResponsePadsDetectedDeviceMessage()
        { }

        public override DeviceMessageId MessageId { get { return DeviceMessageId.MixedResponsePadsDetected; } }

        public override void ReadPacket(BinaryReader reader)
        {
            reader.ReadByte();
        }

        public override void WritePacket(BinaryWriter writer)
        {
            writer.Write((byte) 1);
        }

    }

    /// <summary>
    /// Wraps a course list result at protobuf tag 1. The binary packet methods are empty.
    /// </summary>
    [ProtoContract]
    public class ClassesDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        public ClassesDeviceMessage()
        { }

        public override DeviceMessageId MessageId { get { return DeviceMessageId.Classes; } }

        [ProtoMember(1)]
        public CourseListServiceResult Courses { get; set; }

        public override void ReadPacket(BinaryReader reader)
        {
        }

        public override void WritePacket(BinaryWriter writer)
        {
        }
    }

    /// <summary>
    /// Holds its rows in a Data list created in the constructor, so callers can add items without a
    /// null check. The list travels at protobuf tag 1.
    /// </summary>
    [ProtoContract]
    public class AnswerDistributionReportDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        public AnswerDistributionReportDeviceMessage()
        {
            Data = new List<AnswerDistributionItemDTO>();
        }

        public override DeviceMessageId MessageId{ get { return DeviceMessageId.AnswerDistributionReport; } }

        [ProtoMember(1)]
        public List<AnswerDistributionItemDTO> Data { get; set; }

        #region ReadPacket

        public override void ReadPacket(BinaryReader reader)
        {}

        public override void WritePacket(BinaryWriter writer)
        {}

        #endregion
    }

    /// <summary>
    /// Same layout as the answer distribution report, with student performance rows at tag 1.
    /// </summary>
    [ProtoContract]
    public class StudentPerformanceReportDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        public StudentPerformanceReportDeviceMessage()
        {
            Data = new List<StudentPerformanceItemDTO>();
        }

        public override DeviceMessageId MessageId { get { return DeviceMessageId.StudentPerformanceReport; } }

        [ProtoMember(1)]
        public List<StudentPerformanceItemDTO> Data { get; set; }


        #region ReadPacket

        public override void ReadPacket(BinaryReader reader)
        {
        }

        public override void WritePacket(BinaryWriter writer)
        {
        }

        #endregion
    }

    /// <summary>
    /// Tag 1 holds the question count, and tag 2 holds the summary rows, which start as an empty
    /// list.
    /// </summary>
    [ProtoContract]
    public class PerformanceSummaryReportDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        public PerformanceSummaryReportDeviceMessage()
        {
            Data = new List<PerformanceSummaryItemDTO>();
        }

        public override DeviceMessageId MessageId { get { return DeviceMessageId.PerformanceSummaryReport; } }

        [ProtoMember(1)]
        public int NumberOfQuestions { get; set; }

        [ProtoMember(2)]
        public List<PerformanceSummaryItemDTO> Data { get; set; }

        #region ReadPacket

        public override void ReadPacket(BinaryReader reader)
        {
        }

        public override void WritePacket(BinaryWriter writer)
        {
        }

        #endregion
    }

    /// <summary>
    /// Has four protobuf fields, tagged 1 to 4: class size, the average as text, an empty flag, and
    /// the item rows.
    /// </summary>
    [ProtoContract]
    public class ItemSummaryReportDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        public ItemSummaryReportDeviceMessage()
        {
            Data = new List<ItemSummaryItemDTO>();
        }

        public override DeviceMessageId MessageId { get { return DeviceMessageId.ItemSummaryReport; } }

        [ProtoMember(1)]
        public int ClassSize { get; set; }

        [ProtoMember(2)]
        public string ClassAverageText { get; set;}

        [ProtoMember(3)]
        public bool IsEmpty { get; set; }

        [ProtoMember(4)]
        public List<ItemSummaryItemDTO> Data { get; set; }

        #region ReadPacket

        public override void ReadPacket(BinaryReader reader)
        {
        }

        public override void WritePacket(BinaryWriter writer)
        {
        }

        #endregion
    }

    /// <summary>
    /// Hand-encoded timer state: two 4-byte little-endian integers, then one flag byte, 9 bytes in
    /// all.
    /// </summary>
    public class QuestionTimerDeviceMessage : DeviceMessageBase
    {
        public QuestionTimerDeviceMessage()
        { }

        public int MinutesRemaining { get; set; }

        public int SecondsRemaining { get; set; }

        public bool IsTimerRunning { get; set; }

        public override DeviceMessageId MessageId { get { return DeviceMessageId.QuestionTimer; } }

        /// <summary>
        /// Example: 2 minutes 30 seconds, running, reads 02 00 00 00, then 1E 00 00 00, then 01.
        /// Values are not normalised, so a SecondsRemaining above 59 or a negative count passes
        /// through unchanged.
        /// </summary>
        public override void ReadPacket(BinaryReader reader)
        {
            this.MinutesRemaining = reader.ReadInt32();
            this.SecondsRemaining = reader.ReadInt32();
            this.IsTimerRunning = reader.ReadByte() == 1;
        }

        /// <summary>
        /// ReadPacket takes a single byte for the flag, so WriteBool must emit exactly one byte
        /// here to keep the 9-byte layout.
        /// </summary>
        public override void WritePacket(BinaryWriter writer)
        {
            writer.Write(this.MinutesRemaining);
            writer.Write(this.SecondsRemaining);
            WriteBool(writer, this.IsTimerRunning);
        }
    }

    /// <summary>
    /// Sends layout and region state as twelve one-byte flags.
    /// </summary>
    public class MultiUserControlStatusDeviceMessage : DeviceMessageBase
    {
        public MultiUserControlStatusDeviceMessage()
        {}

        public override DeviceMessageId MessageId { get { return DeviceMessageId.MultiUserControlStatus; } }

        public bool IsSharedLayout{ get; set;}
        public bool IsSplitLayout{ get; set;}
        public bool IsQuadLayout{ get; set;}
        public bool Region1Locked{ get; set;}
        public bool Region2Locked { get; set; }
        public bool Region3Locked { get; set; }
        public bool Region4Locked { get; set; }
        public bool Region1Visible { get; set; }
        public bool Region2Visible { get; set; }
        public bool Region3Visible { get; set; }
        public bool Region4Visible { get; set; }
        public bool UseFixedBackground { get; set; }

        /// <summary>
        /// Reads twelve bytes in the fixed order WritePacket writes them. Adding or reordering a
        /// flag means changing both methods together; otherwise every later flag shifts by one
        /// byte.
        /// </summary>
        public override void ReadPacket(BinaryReader reader)
        {
            this.IsSharedLayout = reader.ReadByte() == 1;
            this.IsSplitLayout = reader.ReadByte() == 1;
            this.IsQuadLayout = reader.ReadByte() == 1;
            this.Region1Locked = reader.ReadByte() == 1;
            this.Region2Locked= reader.ReadByte() == 1;
            this.Region3Locked= reader.ReadByte() == 1;
            this.Region4Locked= reader.ReadByte() == 1;
            this.Region1Visible = reader.ReadByte() == 1;
            this.Region2Visible= reader.ReadByte() == 1;
            this.Region3Visible= reader.ReadByte() == 1;
            this.Region4Visible = reader.ReadByte() == 1;
            this.UseFixedBackground = reader.ReadByte() == 1;
        }

        public override void WritePacket(BinaryWriter writer)
        {
            WriteBool(writer, this.IsSharedLayout);
            WriteBool(writer, this.IsSplitLayout);
            WriteBool(writer, this.IsQuadLayout);
            WriteBool(writer, this.Region1Locked);
            WriteBool(writer, this.Region2Locked);
            WriteBool(writer, this.Region3Locked);
            WriteBool(writer, this.Region4Locked);
            WriteBool(writer, this.Region1Visible);
            WriteBool(writer, this.Region2Visible);
            WriteBool(writer, this.Region3Visible);
            WriteBool(writer, this.Region4Visible);
            WriteBool(writer, this.UseFixedBackground);
        }
    }

    /// <summary>
    /// A single flag byte, and only the value 1 reads back as RequestAll.
    /// </summary>
    public class RequestFavoritesDeviceMessage : DeviceMessageBase
    {
        public RequestFavoritesDeviceMessage()
        {
        }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.RequestFavorites; }
        }

        public bool RequestAll { get; set; }

        public override void ReadPacket(BinaryReader reader)
        {
            byte reqAll = reader.ReadByte();
            this.RequestAll = (reqAll == 1);
        }

        public override void WritePacket(BinaryWriter writer)
        {            
            WriteBool(writer, this.RequestAll);           
        }
    }

    public class RequestLessonZoneStatusDeviceMessage : DeviceMessageBase
    {
        public RequestLessonZoneStatusDeviceMessage()
        {}

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.RequestLessonZoneStatus; }
        }

        public override void ReadPacket(BinaryReader reader)
        {
            reader.ReadByte();
        }

        public override void WritePacket(BinaryWriter writer)
        {
            writer.Write((byte)1);
        }
    }

    public class RequestLogicalClassDeviceMessage : DeviceMessageBase
    {
        public RequestLogicalClassDeviceMessage()
        {}

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.RequestLogicalClass; }
        }

        public override void ReadPacket(BinaryReader reader)
        {
            reader.ReadByte();
        }

        public override void WritePacket(BinaryWriter writer)
        {
            writer.Write((byte)1);
        }
    }

    public class RequestNotesDeviceMessage : DeviceMessageBase
    {
        public RequestNotesDeviceMessage()
        {}

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.RequestNotes; }
        }

        public override void ReadPacket(BinaryReader reader)
        {
            reader.ReadByte();
        }

        public override void WritePacket(BinaryWriter writer)
        {
            writer.Write((byte)1);
        }
    }

    public class RequestStatusBarUpdateDeviceMessage : DeviceMessageBase
    {
        public RequestStatusBarUpdateDeviceMessage()
        { }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.RequestStatusBarUpdate; }
        }

        public override void ReadPacket(BinaryReader reader)
        {
            reader.ReadByte();
        }

        public override void WritePacket(BinaryWriter writer)
        {
            writer.Write((byte)1);
        }
    }

    /// <summary>
    /// Packs button and scroll state into one byte, with one bit per property.
    /// </summary>
    public class MouseButtonStateMessage : DeviceMessageBase
    {
        public MouseButtonStateMessage()
        {}

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.MouseButtonState; }
        }

        public bool LeftButtonDown { get; set; }

        public bool RightButtonDown { get; set; }

        public bool MiddleButtonDown { get; set; }

        public bool ScrollUp { get; set; }

        public bool ScrollDown { get; set; }

        /// <summary>
        /// Bit 0 is left, 1 right, 2 middle, 3 scroll up and 4 scroll down; bits 5 to 7 are
        /// ignored. Example: byte 17, binary 10001, sets LeftButtonDown and ScrollDown and clears
        /// the rest.
        /// </summary>
        public override void ReadPacket(BinaryReader reader)
        {
            byte state = reader.ReadByte();
            LeftButtonDown = (state & (1 << 0)) > 0;
            RightButtonDown = (state & (1 << 1)) > 0;
            MiddleButtonDown = (state & (1 << 2)) > 0;
            ScrollUp = (state & (1 << 3)) > 0;
            ScrollDown = (state & (1 << 4)) > 0;
        }

        /// <summary>
        /// Starts from 0 and ORs in each set bit, so bits 5 to 7 are never set in the output. Left
        /// plus scroll down gives 1 | 16 = 17.
        /// </summary>
        public override void WritePacket(BinaryWriter writer)
        {
            byte state = 0;
            if (LeftButtonDown)
                state |= 1 << 0;
            if (RightButtonDown)
                state |= 1 << 1;
            if (MiddleButtonDown)
                state |= 1 << 2;
            if (ScrollUp)
                state |= 1 << 3;
            if (ScrollDown)
                state |= 1 << 4;
            writer.Write(state);
        }
    }

    /// <summary>
    /// Pointer range and mode: two unsigned 16-bit maxima, each 0 to 65535, plus a relative-mode
    /// flag, 5 bytes in all.
    /// </summary>
    public class PointerSetupDeviceMessage : DeviceMessageBase
    {
        public PointerSetupDeviceMessage()
        { }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.PointerSetup; }
        }

        public ushort MaxX { get; set; }

        public ushort MaxY { get; set; }

        public bool IsRelative { get; set; }

        /// <summary>
        /// The order must match WritePacket: MaxX, then MaxY, then the flag, where only byte 1
        /// means relative.
        /// </summary>
        public override void ReadPacket(BinaryReader reader)
        {
            MaxX = reader.ReadUInt16();
            MaxY = reader.ReadUInt16();
            IsRelative = (reader.ReadByte() == 1);
        }

        public override void WritePacket(BinaryWriter writer)
        {
            writer.Write(MaxX);
            writer.Write(MaxY);
            if (IsRelative)
                writer.Write((byte)1);
            else
                writer.Write((byte)0);
        }
    }

    /// <summary>
    /// The numeric answer and its tolerance travel as text, followed by a grade-format flag byte.
    /// </summary>
    public class NumericCorrectAnswerMessage : DeviceMessageBase
    {
        public NumericCorrectAnswerMessage()
        {} 

        public string NumericCorrectAnswerValue { get; set; }

        public string MarginOfErrorValue { get; set; }

        public bool GradeFormat { get; set; }

        public override DeviceMessageId MessageId { get { return DeviceMessageId.NumericCorrectAnswerInfo; } }

        public override void ReadPacket(BinaryReader reader)
        {
            this.NumericCorrectAnswerValue = reader.ReadString();
            this.MarginOfErrorValue = reader.ReadString();
            this.GradeFormat = reader.ReadByte() == 1;
        }

        /// <summary>
        /// Both strings must be set before this call. The constructor leaves them null, and
        /// BinaryWriter.Write(string) throws ArgumentNullException on null.
        /// </summary>
        public override void WritePacket(BinaryWriter writer)
        {
            writer.Write(this.NumericCorrectAnswerValue);
            writer.Write(this.MarginOfErrorValue);
            WriteBool(writer, this.GradeFormat);
        }
    }

    /// <summary>
    /// Holds a selected course. Its ReadPacket and WritePacket read and write nothing.
    /// </summary>
    public class SelectClassDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        public SelectClassDeviceMessage()
        { }

        public override DeviceMessageId MessageId{get { return DeviceMessageId.RequestSelectClassZone; }}

        public CourseDTO SelectedCourse { get; set; }

        public override void ReadPacket(BinaryReader reader)
        { }

        public override void WritePacket(BinaryWriter writer)
        { }
    }

    /// <summary>
    /// One student Guid at protobuf tag 1, with no binary payload.
    /// </summary>
    [ProtoContract]
    public class StudentAllowReconnectDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        public StudentAllowReconnectDeviceMessage()
        { }
        [ProtoMember(1)]
        public Guid StudentDatabaseID { get; set; }
        public override DeviceMessageId MessageId { get { return DeviceMessageId.StudentAllowReconnectDeviceMessage; } }

        public override void ReadPacket(BinaryReader reader)
        { }

        public override void WritePacket(BinaryWriter writer)
        { }
    }

    /// <summary>
    /// The favorite id travels as length-prefixed text rather than as 16 raw bytes.
    /// </summary>
    public class OpenFavoriteDeviceMessage : DeviceMessageBase
    {
        public OpenFavoriteDeviceMessage()
        {}

        public Guid FavoriteId { get; set; }

        public override DeviceMessageId MessageId { get { return DeviceMessageId.OpenFavorite; } }

        /// <summary>
        /// new Guid(string) throws FormatException when the text is not a recognised Guid form, so
        /// a malformed packet fails at this point.
        /// </summary>
        public override void ReadPacket(BinaryReader reader)
        {
            // favoriteID should be GUID
            FavoriteId = new Guid(reader.ReadString());
        }

        /// <summary>
        /// Guid.ToString() gives the 36-character hyphenated form, which the Guid(string)
        /// constructor in ReadPacket parses back to the same value.
        /// </summary>
        public override void WritePacket(BinaryWriter writer)
        {
            writer.Write(FavoriteId.ToString());
        }
    }

    /// <summary>
    /// One length-prefixed string. WritePacket throws ArgumentNullException if the value was never
    /// set, since it starts as null.
    /// </summary>
    public class ShortAnswerCorrectAnswerMessage : DeviceMessageBase
    {
        public ShortAnswerCorrectAnswerMessage()
        {}

        public string ShortAnswerCorrectAnswerValue { get; set; }

        public override DeviceMessageId MessageId { get { return DeviceMessageId.ShortAnswerCorrectAnswerInfo; } }

        public override void ReadPacket(BinaryReader reader)
        {
            this.ShortAnswerCorrectAnswerValue = reader.ReadString();
        }

        public override void WritePacket(BinaryWriter writer)
        {
            writer.Write(this.ShortAnswerCorrectAnswerValue);
        }
    }
}
