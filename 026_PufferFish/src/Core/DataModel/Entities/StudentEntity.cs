/*
 * Holds one student's state as lock-guarded nullable properties, records each change into a
 * pending delta entity, and converts a student to and from a fixed-layout byte packet. Every
 * property setter compares under syncMutex, stores the value, copies it into the lazily created
 * deltaEntity when CollectDeltas is set, and then raises a change notification. GetDeltaEntity
 * hands out a copy of the changes gathered so far and clears deltaEntity, so the next call sees
 * only later changes. CreateBytePacketFromStudentEntity writes the fields in a fixed order, and
 * CreateInstanceFromPacket reads them back in the same order. In both, bit 0 of the header byte
 * picks between a sticker ID and a length-prefixed student ID. Copy rebuilds an entity property by
 * property, and GetDeltaEntity uses it to snapshot the delta.
 */
using System;
using System.Collections.Generic;
using System.Text;
using garviNo.Cornerstone.Utility;
using PufferFish.Domain;

namespace PufferFish.Core.DataModel.Entities
{
    public class StudentEntity : MobileEntityBase, IMobileEntityBase, IStudentEntity
    {
        /// <summary>
        /// Size that the writer pads every packet up to with zero bytes.
        /// </summary>
        public const int KMaxPacketSize = 443;

        /// <summary>
        /// Field widths the reader uses to step its offset and the writer uses to size fields. Each
        /// string field has a 4-byte length prefix (_kStringLengthSize) in front of its UTF-8
        /// bytes.
        /// </summary>
        private const int HeaderByteIndex = 0;
        private const int _kHeaderByteSize = 1;
        private const int _kApplicationIDSize = 4;
        private const int _kSessionCodeSize = 4;
        private const int _kStickerIDSize = 4;
        private const int _kSessionIDSize = 16;
        private const int _kStringLengthSize = 4;
        private const int _kStudentIDMaxSize = 256;
        private const int _kUniqueDeviceIDSize = 16;
        private const int _kStudentNameMaxStringSize = 128;
        private const int _kGuestBoolSize = 1;
        private const int _kRequestDesktopBoolSize = 1;
        /// <summary>
        /// Bit 0 of the header byte. When it is set, the packet carries a 4-byte sticker ID instead
        /// of a length-prefixed student ID.
        /// </summary>
        private const int _kStickerIDSetFlag = 1;

        /// <summary>
        /// Holds the changes since the last GetDeltaEntity call. It is null until the first
        /// recorded change and becomes null again after each GetDeltaEntity call.
        /// </summary>
        private StudentEntity deltaEntity;
        private Guid? studentDatabaseID = null;
        private string studentName = null;
        private StudentConnectionState? connectionState = null;
        private ushort? joinCount = null;
        private StudentApplicationState? applicationState = null;
        private AnnotationDataEntity annotationData = null;
        private bool? annotationsLocked = null;
        private SharedRegion? region = null;
        /// <summary>
        /// Written as the packet's first byte. Only the StickerId setter changes it, and Copy does
        /// not copy it directly.
        /// </summary>
        private byte HeaderByte = 0;
        private string studentId = null;
        private int? stickerId = null;
        private string applicationId = null;
        private Guid? sessionId = null;
        private string joinCode = null;
        private Guid? uniqueDeviceID = null;
        private bool? guest = null;
        private bool? requestDesktopInfo = null;

        /// <summary>
        /// CollectDeltas is turned on before JoinCount is set, so the assignment goes through the
        /// setter (null differs from 0). A new entity therefore already has a pending delta holding
        /// JoinCount 0.
        /// </summary>
        public StudentEntity()
        {
            CollectDeltas = true;
            deltaEntity = null;
            JoinCount = 0;
        }

        /// <summary>
        /// Builds an entity that carries an existing InstanceId, for InitializeDelta and Copy. It
        /// does not set CollectDeltas or JoinCount, so JoinCount stays null here.
        /// </summary>
        public StudentEntity(ulong instanceId)
            : base(instanceId)
        {
        }

        /// <summary>
        /// All properties below follow this pattern: compare and assign under syncMutex, create the
        /// delta on the first recorded change, copy the new value into it, and raise the
        /// notification. Assigning the value a property already holds records and announces
        /// nothing.
        /// </summary>
        public string JoinCode
        {
            get
            {
                lock (syncMutex)
                {
                    return joinCode;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (joinCode != value)
                    {
                        joinCode = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.JoinCode = value;
                        }
                        OnPropertyChanged("JoinCode");
                    }
                }
            }
        }

        public StudentApplicationState? ApplicationState
        {
            get
            {
                lock (syncMutex)
                {
                    return applicationState;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (applicationState != value)
                    {
                        applicationState = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.ApplicationState = value;
                        }
                        OnPropertyChanged("ApplicationState");
                    }
                }
            }
        }

        public Guid? StudentDatabaseID
        {
            get
            {
                lock (syncMutex)
                {
                    return studentDatabaseID;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (studentDatabaseID != value)
                    {
                        studentDatabaseID = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.StudentDatabaseID = value;
                        }
                        OnPropertyChanged("StudentDatabaseID");
                    }
                }
            }
        }

        public string StudentName
        {
            get
            {
                lock (syncMutex)
                {
                    return studentName;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (studentName != value)
                    {
                        studentName = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.StudentName = value;
                        }
                        OnPropertyChanged("StudentName");
                    }
                }
            }
        }

        public string StudentId
        {
            get
            {
                lock (syncMutex)
                {
                    return studentId;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (studentId != value)
                    {
                        studentId = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.StudentId = value;
                        }
                        OnPropertyChanged("StudentId");
                    }
                }
            }
        }

        public int? StickerId
        {
            get
            {
                lock (syncMutex)
                {
                    return stickerId;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (stickerId != value)
                    {
                        stickerId = value;
                        // The flag is only ever OR-ed in and never cleared. After any change, even
                        // one back to null, the writer takes the sticker branch and writes -1 for
                        // a null value.
                        HeaderByte |= _kStickerIDSetFlag;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.StickerId = value;
                        }
                        OnPropertyChanged("StickerId");
                    }
                }
            }
        }

        public string ApplicationId
        {
            get
            {
                lock (syncMutex)
                {
                    return applicationId;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (applicationId != value)
                    {
                        applicationId = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.ApplicationId = value;
                        }
                        OnPropertyChanged("ApplicationId");
                    }
                }
            }
        }

        public Guid? SessionId
        {
            get
            {
                lock (syncMutex)
                {
                    return sessionId;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (sessionId != value)
                    {
                        sessionId = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.SessionId = value;
                        }
                        OnPropertyChanged("SessionId");
                    }
                }
            }
        }

        public Guid? UniqueDeviceID
        {
            get
            {
                lock (syncMutex)
                {
                    return uniqueDeviceID;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (uniqueDeviceID != value)
                    {
                        uniqueDeviceID = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.UniqueDeviceID = value;
                        }
                        OnPropertyChanged("UniqueDeviceIDGuid");
                    }
                }
            }
        }

        public StudentConnectionState? ConnectionState
        {
            get
            {
                lock (syncMutex)
                {
                    return connectionState;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (connectionState != value)
                    {
                        connectionState = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.ConnectionState = value;
                        }
                        OnPropertyChanged("ConnectionState");
                    }
                }
            }
        }

        public ushort? JoinCount
        {
            get
            {
                lock (syncMutex)
                {
                    return joinCount;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (joinCount != value)
                    {
                        // 65535 is stored as 65534, so the count never reaches ushort.MaxValue.
                        // The inequality test above runs on the unclamped value, so setting 65535
                        // while the count is already 65534 passes that test, reassigns 65534 and
                        // notifies.
                        if (value == ushort.MaxValue)
                        {
                            value = (ushort)(value.Value - 1);
                        }
                        joinCount = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            // Writes the delta's field directly, so the delta's own setter (clamp
                            // and notification) is skipped. The value was already clamped above.
                            deltaEntity.joinCount = value;
                        }
                        OnPropertyChanged("JoinCount");
                    }
                }
            }
        }

        public AnnotationDataEntity AnnotationData
        {
            get
            {
                lock (syncMutex)
                {
                    return annotationData;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    // Compared by reference, not by content. Changing the contents of the same
                    // AnnotationDataEntity is not seen here, which is why the meta-command methods
                    // put it into the delta themselves.
                    if (!ReferenceEquals(annotationData, value))
                    {
                        annotationData = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.AnnotationData = value;
                        }
                        OnPropertyChanged("AnnotationData");
                    }
                }
            }
        }

        public bool? AnnotationsLocked
        {
            get
            {
                lock (syncMutex)
                {
                    return annotationsLocked;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (annotationsLocked != value)
                    {
                        annotationsLocked = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.annotationsLocked = value;
                        }
                        OnPropertyChanged("AnnotationsLocked");
                    }
                }
            }
        }

        public SharedRegion? Region
        {
            get
            {
                lock (syncMutex)
                {
                    return region;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (region != value)
                    {
                        region = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.region = value;
                        }
                        OnPropertyChanged("Region");
                    }
                }
            }
        }

        public bool? Guest
        {
            get
            {
                lock (syncMutex)
                {
                    return guest;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (guest != value)
                    {
                        guest = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.guest = value;
                        }
                        OnPropertyChanged("Guest");
                    }
                }
            }
        }

        public bool? RequestDesktopInfo
        {
            get
            {
                lock (syncMutex)
                {
                    return requestDesktopInfo;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (requestDesktopInfo != value)
                    {
                        requestDesktopInfo = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.requestDesktopInfo = value;
                        }
                        OnPropertyChanged("RequestDesktopInfo");
                    }
                }
            }
        }

        /// <summary>
        /// Appends commands to the annotation data, creating it on first use. It then marks the
        /// annotation data in the delta even when CollectDeltas is off.
        /// </summary>
        public void AddAnnotationMetaCommands(IList<IAnnotationMetaCommand> newMetaCommands)
        {
            lock (syncMutex)
            {
                // Null input returns before anything is created or marked.
                if (newMetaCommands == null)
                {
                    return;
                }

                if (annotationData == null)
                {
                    // Goes through the property setter, so with CollectDeltas on, the new object
                    // is also recorded and announced.
                    AnnotationData = new AnnotationDataEntity();
                }
                if (deltaEntity == null)
                {
                    InitializeDelta();
                }

                AnnotationData.AddAnnotationMetaCommands(newMetaCommands);
                // The delta gets the same instance, not a copy. The contents changed in place, so
                // the AnnotationData setter's reference check would not have recorded them.
                deltaEntity.AnnotationData = AnnotationData;
            }
        }

        /// <summary>
        /// Same flow as AddAnnotationMetaCommands. An absent annotation object is created just to
        /// be cleared, so the delta always carries annotation data afterwards.
        /// </summary>
        public void ClearAllAnnotationMetaCommands()
        {
            lock (syncMutex)
            {
                if (annotationData == null)
                {
                    AnnotationData = new AnnotationDataEntity();
                }
                if (deltaEntity == null)
                {
                    InitializeDelta();
                }

                AnnotationData.ClearAllAnnotationMetaCommands();
                deltaEntity.AnnotationData = AnnotationData;
            }
        }

        /// <summary>
        /// The delta carries this entity's InstanceId and starts with every property null, so it
        /// holds only what setters copy into it.
        /// </summary>
        private void InitializeDelta()
        {
            deltaEntity = new StudentEntity(InstanceId);
        }

        /// <summary>
        /// With no recorded changes, it still returns an entity that carries only InstanceId.
        /// Because the lock is held across the copy and the reset, a setter on another thread lands
        /// either in the returned delta or in the next one.
        /// </summary>
        public override MobileEntityBase GetDeltaEntity()
        {
            lock (syncMutex)
            {
                if (deltaEntity == null)
                {
                    InitializeDelta();
                }

                var delta = Copy(deltaEntity);
                deltaEntity = null;
                return delta;
            }
        }

        public override MobileEntityType GetEntityType()
        {
            return MobileEntityType.StudentEntityType;
        }

        /// <summary>
        /// Parses a packet in the writer's layout. A field running past the end makes ReadBytes
        /// throw ArgumentException, an empty array fails on the header index, and bytes after the
        /// device GUID (the padding) are ignored. The new entity has CollectDeltas on, so each
        /// parsed value that goes through a setter is also in its pending delta. Example with a
        /// sticker ID and a 6-byte join code: the offset moves 1, 5, 9, 25, 29, 35, 36, 37 and ends
        /// at 53.
        /// </summary>
        public static StudentEntity CreateInstanceFromPacket(byte[] inboundBuffer)
        {
            if (inboundBuffer == null)
            {
                throw new ArgumentNullException("The argument for inboundBuffer must never be null.");
            }

            var student = new StudentEntity();
            var offset = 0;

            var buffer = new byte[inboundBuffer.Length];
            Array.Copy(inboundBuffer, buffer, buffer.Length);

            // Only bit 0 is tested, and any other header bits are ignored.
            var stickerIdSet = (buffer[HeaderByteIndex] & _kStickerIDSetFlag) == _kStickerIDSetFlag;
            offset += _kHeaderByteSize;

            // The application ID is fixed at 4 bytes, as the writer emits it, without a prefix.
            student.ApplicationId = Encoding.UTF8.GetString(ReadBytes(buffer, offset, _kApplicationIDSize));
            offset += _kApplicationIDSize;

            if (stickerIdSet)
            {
                student.StickerId = BitConverter.ToInt32(ReadBytes(buffer, offset, _kStickerIDSize), 0);
                offset += _kStickerIDSize;
            }
            else
            {
                // The prefix counts UTF-8 bytes, not characters. Zero or a negative value reads no
                // bytes and leaves StudentId null.
                var studentIdLength = BitConverter.ToInt32(ReadBytes(buffer, offset, _kStringLengthSize), 0);
                offset += _kStringLengthSize;
                if (studentIdLength > 0)
                {
                    student.StudentId = Encoding.UTF8.GetString(ReadBytes(buffer, offset, studentIdLength));
                    offset += studentIdLength;
                }
            }

            student.SessionId = new Guid(ReadBytes(buffer, offset, _kSessionIDSize));
            offset += _kSessionIDSize;

            var joinCodeLength = BitConverter.ToInt32(ReadBytes(buffer, offset, _kStringLengthSize), 0);
            offset += _kStringLengthSize;
            // As with the student ID, a zero or negative length leaves JoinCode null.
            if (joinCodeLength > 0)
            {
                student.JoinCode = Encoding.UTF8.GetString(ReadBytes(buffer, offset, joinCodeLength));
                offset += joinCodeLength;
            }

            // Any non-zero byte counts as guest. The name length and name follow only in that
            // case, as the writer emits them.
            var guestFlag = ReadBytes(buffer, offset, _kGuestBoolSize)[0];
            offset += _kGuestBoolSize;
            if (guestFlag == 0)
            {
                student.Guest = false;
            }
            else
            {
                student.Guest = true;
                var nameLength = BitConverter.ToInt32(ReadBytes(buffer, offset, _kStringLengthSize), 0);
                offset += _kStringLengthSize;
                if (nameLength > 0)
                {
                    // Assigned to the field, not the property, so unlike the other parsed values
                    // the name is neither recorded in the delta nor announced.
                    student.studentName = Encoding.UTF8.GetString(ReadBytes(buffer, offset, nameLength));
                    offset += nameLength;
                }
            }

            var requestDesktopFlag = ReadBytes(buffer, offset, _kRequestDesktopBoolSize)[0];
            offset += _kRequestDesktopBoolSize;
            // Any non-zero byte means true.
            student.RequestDesktopInfo = requestDesktopFlag != 0;

            // Guid(byte[]) takes exactly the 16 bytes that Guid.ToByteArray wrote, so the device
            // ID round-trips.
            student.UniqueDeviceID = new Guid(ReadBytes(buffer, offset, _kUniqueDeviceIDSize));
            offset += _kUniqueDeviceIDSize;

            return student;
        }

        /// <summary>
        /// Returns a separate array holding count bytes from offset onward.
        /// </summary>
        private static byte[] ReadBytes(byte[] buffer, int offset, int count)
        {
            // Comparing count with Length - offset, rather than offset + count with Length, avoids
            // int overflow for huge counts. Example: with Length 52, offset 50 and count 4, 4 > 2,
            // so it throws.
            if (count < 0 || offset < 0 || offset > buffer.Length || count > buffer.Length - offset)
            {
                throw new ArgumentException("The packet is too short for the field being read.");
            }

            var bytes = new byte[count];
            Array.Copy(buffer, offset, bytes, 0, count);
            return bytes;
        }

        /// <summary>
        /// Layout: header byte, 4-byte application ID, then either a 4-byte sticker ID or a
        /// length-prefixed student ID, then a 16-byte session GUID, a length-prefixed join code, a
        /// guest byte (followed by a length-prefixed name when it is 1), a desktop-request byte,
        /// and a 16-byte device GUID. Zero padding follows. Lengths and integers use BitConverter's
        /// machine byte order.
        /// </summary>
        public static byte[] CreateBytePacketFromStudentEntity(StudentEntity student)
        {
            if (student == null)
            {
                throw new ArgumentNullException("The argument for student must never be null.");
            }

            // The capacity is only a starting size. The list grows past KMaxPacketSize when the
            // content needs it.
            var packet = new List<byte>(KMaxPacketSize);
            packet.Add(student.HeaderByte);
            // Throws if ApplicationId is null, because Encoding.GetBytes rejects a null string.
            // The ID takes the reader's fixed 4 bytes: a shorter one is zero-padded, a longer one
            // cut, so the fields after it stay in place.
            var applicationId = Encoding.UTF8.GetBytes(student.ApplicationId);
            Array.Resize(ref applicationId, _kApplicationIDSize);
            packet.AddRange(applicationId);

            // The branch follows the header flag, not whether StickerId has a value, so the reader
            // takes the same branch.
            if ((student.HeaderByte & _kStickerIDSetFlag) == _kStickerIDSetFlag)
            {
                packet.AddRange(BitConverter.GetBytes(student.StickerId ?? -1));
            }
            else
            {
                AddLengthPrefixedString(packet, student.StudentId);
            }

            // A null session ID is written as 16 zero bytes, which the reader returns as
            // Guid.Empty rather than null.
            packet.AddRange((student.SessionId ?? Guid.Empty).ToByteArray());

            AddLengthPrefixedString(packet, student.JoinCode);

            // A null Guest counts as false. StudentName is written only for guests, so a
            // non-guest's name does not travel in the packet.
            if (student.Guest ?? false)
            {
                packet.Add(1);
                AddLengthPrefixedString(packet, student.StudentName);
            }
            else
            {
                packet.Add(0);
            }

            // Null counts as false.
            if (!student.RequestDesktopInfo.HasValue || !student.RequestDesktopInfo.Value)
            {
                packet.Add(0);
            }
            else
            {
                packet.Add(1);
            }

            packet.AddRange((student.UniqueDeviceID ?? Guid.Empty).ToByteArray());

            // Pads with zeros up to KMaxPacketSize. Content already at or over that size gets no
            // padding and is returned at full length.
            while (packet.Count < KMaxPacketSize)
            {
                packet.Add(0);
            }

            return packet.ToArray();
        }

        /// <summary>
        /// Writes a 4-byte length in BitConverter order, then the UTF-8 bytes. Null and empty both
        /// give length 0, which the reader turns back into null. Example: "é" is one character but
        /// two UTF-8 bytes, so the prefix is 2.
        /// </summary>
        private static void AddLengthPrefixedString(List<byte> packet, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                packet.AddRange(BitConverter.GetBytes(0));
                return;
            }

            var bytes = Encoding.UTF8.GetBytes(value);
            packet.AddRange(BitConverter.GetBytes(bytes.Length));
            packet.AddRange(bytes);
        }

        /// <summary>
        /// Builds a new instance with the same InstanceId and assigns each property through its
        /// setter.
        /// </summary>
        public static StudentEntity Copy(StudentEntity student)
        {
            if (student == null)
            {
                throw new ArgumentException("Copy parameter must not be null.");
            }

            StudentEntity copy;
            // The source lock is held for the whole read, so the copy is one consistent snapshot.
            // Each getter takes the same lock again, which Monitor allows on the same thread.
            lock (student.syncMutex)
            {
                copy = new StudentEntity(student.InstanceId);
                copy.ConnectionState = student.ConnectionState;
                copy.ApplicationId = student.ApplicationId;
                copy.JoinCode = student.JoinCode;
                copy.SessionId = student.SessionId;
                // A non-null sticker ID sets the copy's header flag. A null one leaves the flag
                // clear even when the source's flag is set.
                copy.StickerId = student.StickerId;
                copy.StudentId = student.StudentId;
                copy.StudentDatabaseID = student.StudentDatabaseID;
                copy.StudentName = student.StudentName;
                copy.UniqueDeviceID = student.UniqueDeviceID;
                copy.ApplicationState = student.ApplicationState;
                copy.JoinCount = student.JoinCount;
                // The copy gets whatever AnnotationDataEntity.GetDeltaEntity returns, not the
                // source's annotation reference.
                copy.AnnotationData = student.AnnotationData != null
                    ? (AnnotationDataEntity)student.AnnotationData.GetDeltaEntity()
                    : null;
                copy.AnnotationsLocked = student.AnnotationsLocked;
                copy.Region = student.Region;
                copy.Guest = student.Guest;
                copy.RequestDesktopInfo = student.RequestDesktopInfo;
            }
            return copy;
        }
    }
}
