/*
 * Stores the shared state of a device record (Vid, Pid, identifier, firmware and naming text, type
 * strings, connection status, last-connection time and an update flag) as virtual properties whose
 * setters all go through the base SetProperty. InitializeNewInstance supplies the defaults for a
 * new record. Subclasses either extend it, as PulseReceiver does, or only add fields of their own.
 * CanEditChannel is a read-only hook that is false here and overridden by PulseReceiver.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Entities {
    public class DeviceEntity : Entity, IDeviceEntity {
        private int vid;
        private int pid;
        private string uniqueIdentifier;
        private string firmwareVersion;
        private string friendlyName;
        private ConnectionStatus connectionStatus;
        private string deviceType;
        private string deviceSubType;
        private DateTime lastConnectionDate;
        private bool firmwareUpdateAvailable;


        /// <summary>
        /// The constructor sets nothing and the defaults live in InitializeNewInstance. An instance
        /// that skips that call keeps CLR defaults: null strings, 0 for Vid and Pid, and the zero
        /// value of ConnectionStatus.
        /// </summary>
        public DeviceEntity() { }

        public override void InitializeNewInstance() {
            // The base call comes first so base entity state is set before this class's fields;
            // PulseReceiver follows the same order on top of this method.
            base.InitializeNewInstance();
            vid = 0;
            pid = 0;
            // Strings start empty rather than null, so a new device can be read, trimmed or
            // compared without a null check.
            uniqueIdentifier = "";
            firmwareVersion = "";
            friendlyName = "";
            deviceSubType = "";
            deviceType = "";
            // This is local clock time at creation, not UTC. firmwareUpdateAvailable is not
            // assigned here and stays false.
            lastConnectionDate = DateTime.Now;
            connectionStatus = ConnectionStatus.NotConnected;
        }

        #region Properties

        public virtual int Vid {
            get { return vid; }
            // The string passed to SetProperty is the property's own name; the validator
            // dictionaries in this namespace key their rules by these same names.
            set { SetProperty("Vid", ref vid, value); }
        }

        public virtual int Pid {
            get { return pid; }
            set { SetProperty("Pid", ref pid, value); }
        }

        public virtual string UniqueIdentifier {
            get { return uniqueIdentifier; }
            set { SetProperty("UniqueIdentifier", ref uniqueIdentifier, value); }
        }

        public virtual string FirmwareVersion {
            get { return firmwareVersion; }
            set { SetProperty("FirmwareVersion", ref firmwareVersion, value); }
        }

        public virtual string FriendlyName {
            get { return friendlyName; }
            set { SetProperty("FriendlyName", ref friendlyName, value); }
        }

        public virtual ConnectionStatus ConnectionStatus {
            get { return connectionStatus; }
            set { SetProperty("ConnectionStatus", ref connectionStatus, value); }
        }

        public virtual string DeviceType {
            get { return deviceType; }
            set { SetProperty("DeviceType", ref deviceType, value); }
        }

        public virtual string DeviceSubType {
            get { return deviceSubType; }
            set { SetProperty("DeviceSubType", ref deviceSubType, value); }
        }

        public virtual DateTime LastConnectionDate {
            get { return lastConnectionDate; }
            set { SetProperty("LastConnectionDate", ref lastConnectionDate, value); }
        }

        public virtual bool FirmwareUpdateAvailable {
            get { return firmwareUpdateAvailable; }
            set { SetProperty("FirmwareUpdateAvailable", ref firmwareUpdateAvailable, value); }
        }

        /// <summary>
        /// Always false for a plain device; PulseReceiver overrides it to depend on
        /// ConnectionStatus.
        /// </summary>
        public virtual bool CanEditChannel {
            get { return false; }
        }
        #endregion

    }
}
