/*
 * Defines the abstract contract for a learning-management-system client. It lists cached course,
 * group, class pack and user collections, URL getters, and login and connection handling. It also
 * covers fetching courses, groups, users and class packs, and uploading session results with
 * optional progress callbacks. Subclasses supply the server-specific behavior.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;
using FlowDomain;
using Newtonsoft.Json;

namespace garviNo.Flow.Services
{
    public abstract class ILMSClient
    {
        public abstract List<LMSCourse> Courses { get; set; }
        public abstract List<LMSGroup> Groups { get; set; }
        public abstract List<LMSClassPack> ClassPacks { get; set; }
        public abstract List<LMSUser> Users { get; set; }

        public abstract string ServerURL { get; set; }
        public abstract string getLoginURL();
        public abstract string getUploadURL();
        public abstract string getUpdateDevicesURL();
        public abstract List<LMSCourse> getCourses();
        public abstract List<LMSGroup> getGroups();
        public abstract List<LMSClassPack> getClassPacks();
        public abstract List<LMSUser> getUsers(string StudentId);
        /// <summary>
        /// Callbacks that uploadResults may invoke, signalling start, a progress value and the end
        /// with a status and a message.
        /// </summary>
        public delegate void UploadStart();
        public delegate void UploadUpdate(int progress);
        public delegate void UploadEnd(int endStatus, string message);

        /// <summary>
        /// All callbacks default to null, so callers can upload without progress reporting. The two
        /// report flags default to true.
        /// </summary>
        public abstract bool uploadResults(
            FlowSession liteSession,
            string courseId,
            string description,
            bool saveToGradeBook,
            UploadStart us = null,
            UploadUpdate uu = null,
            UploadEnd ue = null,
            bool PersonalReports = true,
            bool Images = true
            );

        public abstract List<LMSCourse> getLMSCourses();
        public abstract List<LMSGroup> loadGroups(string idCourse);
        public abstract LMSClientType getServerType();
        public abstract object getLMSUser(string studentId);
        public abstract string getLoggedUserName();
        public abstract List<LMSClassPack> getLMSClasspacks();
        public abstract bool login(string userName, string passWord);
        public abstract void setLMSBaseUrl(string serverUrl);
        public abstract string getLMSBaseUrl();
        public abstract void disconnect();
        public abstract bool isConnected();
        public abstract bool allowsParticipantDeviceUpdate();
        /// <summary>
        /// Returns an int count or status rather than a bool. allowsParticipantDeviceUpdate tells
        /// callers whether this is supported.
        /// </summary>
        public abstract int updateParticipantDevice(string courseId, List<FlowParticipant> users);
        public abstract List<LMSUser> getLMSUsers(string idCourse, string idGroup);
    }
}
