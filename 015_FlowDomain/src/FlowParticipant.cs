using System;
using System.Collections.Generic;
using System.Xml;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace FlowDomain
{
    /// <summary>
    /// The FlowParticipant class represents the students related with TeachingSession.
    /// </summary>
    /// <remarks>
    /// This class uses FlowDevice and FlowStudent. Nevertheless, it adds additional aggregation info like for instance it's status.
    /// </remarks>
    public class FlowParticipant : TeachingSessionStudent
    {
        // Constructor
        public FlowParticipant()
        {
            Id = Guid.NewGuid();
            // New participants start anonymous and visible, and IsMatched starts null, meaning no
            // match result yet.
            IsAnonymous = true;
            IsVisible = true;
            IsMatched = null;
            FlowDevice = new FlowDevice();
            // Student is a FlowStudent here, which getStudent relies on when it casts.
            Student = new FlowStudent();
            this.StudentIdInputForSession = string.Empty;
            FlowParticipantStatus = FlowParticipantStatus.Unknown;
        }

        public FlowDevice FlowDevice
        {
            get;
            set;
        }

        public FlowParticipantStatus FlowParticipantStatus
        {
            get;
            set;
        }

        /// <summary>
        /// DefaultId: is used to track the user inside the original roster just in case the student changes his userId
        /// </summary>
        public String DefaultId
        {
            get;
            set;
        }

        /// <summary>
        /// DefaultFirstName: is used to track the user inside the original roster just in case the student changes his firstname
        /// </summary>
        public String DefaultFirstName
        {
            get;
            set;
        }

        /// <summary>
        /// DefaultLastName: is used to track the user inside the original roster just in case the student changes his lastname
        /// </summary>
        public String DefaultLastName
        {
            get;
            set;
        }

        public String MsgBuffer
        {
            get;
            set;
        }


        public bool IsAnonymous { get; set; }

        /// <summary>
        /// InternalId is a number, not the string InternalId on FlowAnswer.
        /// </summary>
        public int InternalId { get; set; }

        public int? IsMatched { get; set; }

        public bool IsVisible { get; set; }

        public FlowStudent getStudent()
        {
            return (FlowStudent)base.Student;
        }

        public void ChangeParticipantStatusToConnected()
        {
            FlowParticipantStatus = FlowParticipantStatus.Connected;
        }

        public void ChangeParticipantStatusToDisConnected()
        {
            FlowParticipantStatus = FlowParticipantStatus.Disconected;
        }

        /// <summary>
        /// Appends msg and keeps only the last lenght characters, e.g. "abcdef" with lenght 4
        /// becomes "cdef". A null buffer is treated as empty.
        /// </summary>
        public String AddToBuffer(String msg, int lenght)
        {
            MsgBuffer = MsgBuffer + msg;

            if (MsgBuffer.Length > lenght)
                MsgBuffer = MsgBuffer.Substring(MsgBuffer.Length - lenght);
            return MsgBuffer;
        }

        public String GetBuffer()
        {
            return MsgBuffer;
        }


        public void addUsers(String xmlData, List<FlowParticipant> users)
        {
            XmlDocument doc = new XmlDocument();
            // No resolver, so external entities and DTDs in the input are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(xmlData);

            XmlNodeList userId = doc.GetElementsByTagName("userid");
            XmlNodeList id = doc.GetElementsByTagName("studentid");
            XmlNodeList name = doc.GetElementsByTagName("name");
            XmlNodeList surname = doc.GetElementsByTagName("surname");
            XmlNodeList device = doc.GetElementsByTagName("deviceid");

            // Loops over the name elements; if another tag has fewer elements, indexing it gives
            // null and throws.
            for (int ax = 0; ax <= name.Count - 1; ax++)
            {
                // Each participant built by addUser is added to users; this participant is unchanged.
                users.Add(addUser(id[ax].InnerText, name[ax].InnerText, surname[ax].InnerText, device[ax].InnerText, userId[ax].InnerText));
            }
        }


        public FlowParticipant addUser(String id, String name, String surname, String device, String lmsuserid)
        {
            // Only the name, surname and device are set; id and lmsuserid are ignored. The object
            // initializer writes into the Student and FlowDevice that the constructor creates.
            return new FlowParticipant() { Student = { FirstName = name, LastName = surname }, FlowDevice = { name = device }, IsAnonymous = false };
        }
    }
}
