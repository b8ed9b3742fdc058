/*
 * Tracks a multi-user annotation session. It records which devices may act as presenter and which
 * student annotation devices are connected. It also records the screen region each student device
 * occupies and per-device lock, visibility and zoom flags keyed by multi-user name. Devices enter
 * and leave through the Add/Remove methods, which update the device lists, place the device in a
 * region and send a shared connection message through the message router. Setting MultiUserMode
 * rebroadcasts each student device's stored lock and visibility, clears state, reassigns every
 * region and announces the change; EndSession ends in that reset too. Losing the presenter starts
 * a background thread that, after a delay, offers presentership to each candidate if none has been
 * chosen by then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Messaging;
using Lightwave.Core.Presenters;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Device.DeviceMessages;
using System.Threading;

namespace Lightwave.Core
{
    public class MultiUserSession : IMultiUserSession
    {
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(MultiUserSession));
        private PresenterDevicePresenter presenter;
        /// <summary>
        /// Milliseconds passed to Thread.Sleep in DelayOfferPresentership, so candidates are
        /// offered presentership 15 seconds after the presenter becomes null.
        /// </summary>
        private static readonly int OFFER_PRESENTERSHIP_DELAY = 15000; // 15 seconds before offering presentership
        private MultiUserMode multiUserMode;
        /// <summary>
        /// Device id of the most recent non-null presenter; MakePresenter(null) leaves it unchanged
        /// so it still names the last presenter, and only EndSession resets it to 0.
        /// </summary>
        public uint PreviousPresenterDeviceId { get; protected set; }
        /// <summary>
        /// Devices that can hold presentership; removing the current presenter from this list
        /// clears the presenter and starts the delayed offer.
        /// </summary>
        private ICollection<PresenterDevicePresenter> potentialPresenters = new List<PresenterDevicePresenter>();
        /// <summary>
        /// Connected student annotation devices, kept in the order they were added; this list is
        /// also the lock object for most reads and writes of device state.
        /// </summary>
        private ICollection<StudentAnnotationDevicePresenter> potentialStudentDevices = new List<StudentAnnotationDevicePresenter>();
        /// <summary>
        /// One message instance is reused for every connect, disconnect and presenter-change
        /// broadcast; fields not set by a given broadcast, such as DeviceId in MakePresenter, keep
        /// the value from the previous one.
        /// </summary>
        private StudentDeviceConnectionMessage studentDeviceConnectionMessage = new StudentDeviceConnectionMessage();
        /// <summary>
        /// Maps each region to the student devices placed in it. A region key can remain with an
        /// empty list after removals, and AssignDeviceRegions clears and rebuilds the whole map.
        /// </summary>
        private readonly Dictionary<MultiUserRegion, ICollection<StudentAnnotationDevicePresenter>> studentDeviceAssignments = new Dictionary<MultiUserRegion, ICollection<StudentAnnotationDevicePresenter>>();
        /// <summary>
        /// The three flag maps are keyed by a device's multi-user name and are filled by incoming
        /// router messages or by the first query for a name, which stores the default.
        /// </summary>
        private readonly Dictionary<string, bool> deviceVisibilities = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> deviceLocks = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> deviceZooms = new Dictionary<string, bool>();

        /// <summary>
        /// Raised from MakePresenter on the caller's thread while the candidate list is locked, and
        /// only when the new presenter is found among the candidates.
        /// </summary>
        public event Action<PresenterDevicePresenter> OnPresenterChanged;

        public MultiUserSession()
        {
            multiUserMode = MultiUserMode.None;

            // These handlers only record the latest flag per name in the maps; they do not change
            // any device directly.
            IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.AddHandler<StudentDeviceLockMessage>(HandleStudentDeviceLockMessage);
            messageRouter.AddHandler<StudentDeviceVisibleMessage>(HandleStudentDeviceVisibleMessage);
            messageRouter.AddHandler<StudentDeviceZoomMessage>(HandleStudentDeviceZoomMessage);
            // Only stored here; no member of this class reads these two flags.
            ShowAllDevices = true;
            LockAllDevices = false;
        }

        private void HandleStudentDeviceLockMessage(StudentDeviceLockMessage lockMessage)
        {
            lock (deviceLocks)
            {
                // The last message wins, and a name seen for the first time is added.
                deviceLocks[lockMessage.MultiUserName] = lockMessage.IsLocked;
            }
        }

        private void HandleStudentDeviceVisibleMessage(StudentDeviceVisibleMessage visibleMessage)
        {
            lock (deviceVisibilities)
            {
                deviceVisibilities[visibleMessage.MultiUserName] = visibleMessage.IsVisible;
            }
        }

        private void HandleStudentDeviceZoomMessage(StudentDeviceZoomMessage zoomMessage)
        {
            lock (deviceZooms)
            {
                deviceZooms[zoomMessage.MultiUserName] = zoomMessage.IsZoomed;
            }
        }

        /// <summary>
        /// A name never mentioned in a visibility message defaults to visible, and that default is
        /// written into the map, so later reads and the mode setter see the same value.
        /// </summary>
        public bool IsDeviceVisible(string multiUserName)
        {
            lock (deviceVisibilities)
            {
                if (!deviceVisibilities.ContainsKey(multiUserName))
                {
                    deviceVisibilities[multiUserName] = true;
                }

                return deviceVisibilities[multiUserName];
            }
        }

        /// <summary>
        /// A name never mentioned in a lock message defaults to unlocked, and the default is stored
        /// on first query.
        /// </summary>
        public bool IsDeviceLocked(string multiUserName)
        {
            lock (deviceLocks)
            {
                if (!deviceLocks.ContainsKey(multiUserName))
                {
                    deviceLocks[multiUserName] = false;
                }

                return deviceLocks[multiUserName];
            }
        }

        /// <summary>
        /// A name never mentioned in a zoom message defaults to not zoomed, and the default is
        /// stored on first query.
        /// </summary>
        public bool IsDeviceZoomed(string multiUserName)
        {
            lock (deviceZooms)
            {
                if (!deviceZooms.ContainsKey(multiUserName))
                {
                    deviceZooms[multiUserName] = false;
                }

                return deviceZooms[multiUserName];
            }
        }

        /// <summary>
        /// Takes the same lock that the Add/Remove methods already hold when they call this; C#
        /// monitor locks are re-entrant on one thread, so that nested call does not block.
        /// </summary>
        public int NumberOfConnectedStudentDevices
        {
            get
            {
                lock (potentialStudentDevices)
                {
                    return potentialStudentDevices.Count;
                }
            }
        }

        /// <summary>
        /// Returns Inactive when no connected student device has a messenger with this id; devices
        /// with a null messenger are skipped rather than dereferenced.
        /// </summary>
        public MultiUserRegion GetAssignedRegionForStudentDevice(uint deviceId)
        {
            lock (potentialStudentDevices)
            {
                MultiUserRegion assignedRegion = MultiUserRegion.Inactive;
                StudentAnnotationDevicePresenter studentDevice = potentialStudentDevices.FirstOrDefault(p => p.DeviceMessenger != null && p.DeviceMessenger.DeviceId == deviceId);
                if (studentDevice != null)
                {
                    assignedRegion = studentDevice.Region;
                }

                return assignedRegion;
            }
        }

        /// <summary>
        /// Ignores duplicates and devices with no messenger, because the id is needed for logging
        /// and the broadcast. A new device is told it is not presenter when a presenter already
        /// exists. It is then placed in a region by the current mode's rules, and a DeviceConnected
        /// message with the updated count is sent while the device lock is still held.
        /// </summary>
        public void AddPotentialStudentAnnotationDevice(StudentAnnotationDevicePresenter potentialPresenter)
        {
            lock (potentialStudentDevices)
            {
                if (!potentialStudentDevices.Contains(potentialPresenter) && potentialPresenter.DeviceMessenger != null)
                {
                    log.Debug("Adding potential student device id " + potentialPresenter.DeviceMessenger.DeviceId);
                    potentialStudentDevices.Add(potentialPresenter);

                    if (presenter != null)
                    {
                        potentialPresenter.IsPresenter = false;
                    }

                    AssignDeviceRegion(potentialPresenter);

                    studentDeviceConnectionMessage.NumberOfConnectedStudentDevices = NumberOfConnectedStudentDevices;
                    studentDeviceConnectionMessage.DeviceId = potentialPresenter.DeviceMessenger.DeviceId;
                    studentDeviceConnectionMessage.ConnectionEventType = StudentDeviceConnectionEventType.DeviceConnected;

                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(studentDeviceConnectionMessage);
                }
            }
        }

        /// <summary>
        /// Also strips the device from every region list so GetStudentDevicesInRegion stops
        /// yielding it; its Region property is left as it was. The DeviceDisconnected broadcast
        /// uses id 0 when the device has no messenger.
        /// </summary>
        public void RemovePotentialStudentAnnotationDevice(StudentAnnotationDevicePresenter potentialPresenter)
        {
            lock (potentialStudentDevices)
            {
                if (potentialStudentDevices.Contains(potentialPresenter))
                {
                    if (potentialPresenter.DeviceMessenger == null)
                    {
                        log.Debug("Removing potential student device");
                    }
                    else
                    {
                        log.Debug("Removing potential student device [" + potentialPresenter.DeviceMessenger.DeviceId + "]");
                    }
                    potentialStudentDevices.Remove(potentialPresenter);

                    lock (studentDeviceAssignments)
                    {
                        foreach (ICollection<StudentAnnotationDevicePresenter> presenterList in studentDeviceAssignments.Values)
                        {
                            presenterList.Remove(potentialPresenter);
                        }
                    }

                    studentDeviceConnectionMessage.NumberOfConnectedStudentDevices = NumberOfConnectedStudentDevices;
                    studentDeviceConnectionMessage.DeviceId = potentialPresenter.DeviceMessenger != null ? potentialPresenter.DeviceMessenger.DeviceId : 0;
                    studentDeviceConnectionMessage.ConnectionEventType = StudentDeviceConnectionEventType.DeviceDisconnected;

                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(studentDeviceConnectionMessage);
                }
            }
        }

        /// <summary>
        /// Candidates without a messenger are ignored. Unlike student devices, adding a candidate
        /// sends no message and touches no region; it only clears IsPresenter when a presenter is
        /// already chosen.
        /// </summary>
        public void AddPotentialPresenter(PresenterDevicePresenter potentialPresenter)
        {
            lock (potentialPresenters)
            {
                if (!potentialPresenters.Contains(potentialPresenter) && potentialPresenter.DeviceMessenger != null)
                {
                    log.Debug("Adding potential presenter device " + potentialPresenter.DeviceMessenger.DeviceId);
                    potentialPresenters.Add(potentialPresenter);
                    if (presenter != null)
                    {
                        potentialPresenter.IsPresenter = false;
                    }
                }
            }
        }

        /// <summary>
        /// Removing the active presenter calls MakePresenter(null) while this lock is held.
        /// MakePresenter locks the same list again, which the re-entrant lock allows, and starts
        /// the delayed offer to the remaining candidates.
        /// </summary>
        public void RemovePotentialPresenter(PresenterDevicePresenter potentialPresenter)
        {
            lock (potentialPresenters)
            {
                if (potentialPresenters.Contains(potentialPresenter))
                {
                    if (potentialPresenter.DeviceMessenger == null)
                    {
                        log.Debug("Removing potential presenter");
                    }
                    else
                    {
                        log.Debug("Removing potential presenter [" + potentialPresenter.DeviceMessenger.DeviceId + "]");
                    }
                    potentialPresenters.Remove(potentialPresenter);

                    if (potentialPresenter == presenter)
                    {
                        MakePresenter(null);
                    }
                }
            }
        }

        public PresenterDevicePresenter Presenter
        {
            get
            {
                return presenter;
            }
        }

        public bool LockAllDevices { get; set; }
        public bool ShowAllDevices { get; set; }
        public bool UseFixedBackground { get; set; }

        /// <summary>
        /// Whether to support the generic Multi-User feature set.
        /// </summary>
        public MultiUserMode MultiUserMode
        {
            get
            {
                return multiUserMode;
            }
            // Stored states are broadcast before anything is cleared, so each student device is
            // told its last known lock and visibility even when the new mode is None. The two
            // message objects are reused, with only the name and flag changing per device.
            set
            {
                multiUserMode = value;
                log.Debug("MultiUserMode set to " + multiUserMode);
                //when the user moves to multiuser mode, we revert the device status to the prior global commands
                IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                StudentDeviceLockMessage studentDeviceLockMessage = new StudentDeviceLockMessage();
                studentDeviceLockMessage.IsLocked = false;
                StudentDeviceVisibleMessage studentDeviceVisibleMessage = new StudentDeviceVisibleMessage();
                studentDeviceVisibleMessage.IsVisible = true;
                lock (potentialStudentDevices)
                {
                    foreach (StudentAnnotationDevicePresenter device in potentialStudentDevices)
                    {
                        studentDeviceLockMessage.MultiUserName = device.View.MultiUserName;
                        // IsDeviceLocked and IsDeviceVisible lock their own maps while
                        // potentialStudentDevices is held, and they insert defaults for names
                        // never queried before.
                        studentDeviceLockMessage.IsLocked = IsDeviceLocked(device.View.MultiUserName);
                        messageRouter.HandleMessage(studentDeviceLockMessage);
                        studentDeviceVisibleMessage.MultiUserName = device.View.MultiUserName;
                        studentDeviceVisibleMessage.IsVisible = IsDeviceVisible(device.View.MultiUserName);
                        messageRouter.HandleMessage(studentDeviceVisibleMessage);
                    }
                }
                // Lock and visibility survive a switch between multi-user modes but are forgotten
                // on None; zoom is forgotten on every mode change.
                if (multiUserMode == MultiUserMode.None)
                {
                    //there are a few commands that should reset the status of the board devices under 'none'
                    deviceLocks.Clear();
                    deviceVisibilities.Clear();
                }
                deviceZooms.Clear();//always reset the zoom state when we go into multi-user
                // Regions are rebuilt only after state is reset, and the mode-changed message goes
                // out after the new assignments are in place.
                AssignDeviceRegions();
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                    new MultiUserModeChangedMessage
                    {
                        MultiUserMode = multiUserMode
                    });
            }
        }

        /// <summary>
        /// The lock is taken inside an iterator, so it is held from the first MoveNext until the
        /// enumeration finishes or is disposed. Other methods that lock this list wait during that
        /// time.
        /// </summary>
        public IEnumerable<StudentAnnotationDevicePresenter> StudentDevices
        {
            get
            {
                lock (potentialStudentDevices)
                {
                    foreach (StudentAnnotationDevicePresenter studentDevice in potentialStudentDevices)
                    {
                        yield return studentDevice;
                    }
                }
            }
        }

        /// <summary>
        /// Regions for the current mode in a fixed order: one for OneUser, two for TwoUsers and
        /// four for FourUsers. None or any other value yields nothing.
        /// </summary>
        public IEnumerable<MultiUserRegion> ActiveRegions
        {
            get
            {
                if (multiUserMode == MultiUserMode.OneUser)
                {
                    yield return MultiUserRegion.Sandbox;
                }
                else if (multiUserMode == MultiUserMode.TwoUsers)
                {
                    yield return MultiUserRegion.DualSplitLeft;
                    yield return MultiUserRegion.DualSplitRight;
                }
                else if (multiUserMode == MultiUserMode.FourUsers)
                {
                    yield return MultiUserRegion.QuadSplitUpperLeft;
                    yield return MultiUserRegion.QuadSplitUpperRight;
                    yield return MultiUserRegion.QuadSplitLowerLeft;
                    yield return MultiUserRegion.QuadSplitLowerRight;
                }
            }
        }

        /// <summary>
        /// Copies the region's list under the lock and yields from the copy, so the lock is
        /// released before the caller's loop body runs and later reassignments do not disturb an
        /// enumeration in progress. An unknown region yields nothing.
        /// </summary>
        public IEnumerable<StudentAnnotationDevicePresenter> GetStudentDevicesInRegion(MultiUserRegion region)
        {
            ICollection<StudentAnnotationDevicePresenter> devices = null;
            lock (studentDeviceAssignments)
            {
                if (studentDeviceAssignments.ContainsKey(region))
                {
                    // Iterate through a copy of the list since the active list may change
                    devices = new List<StudentAnnotationDevicePresenter>(studentDeviceAssignments[region]);
                }
            }

            if (devices != null)
            {
                foreach (StudentAnnotationDevicePresenter studentDevice in devices)
                {
                    yield return studentDevice;
                }
            }
        }
        /// <summary>
        /// Ends the session on every student device first, then clears the presenter directly
        /// instead of through MakePresenter, so no delayed offer thread starts and no
        /// PresenterChanged message is sent. Setting MultiUserMode to None then runs the full
        /// setter: flag broadcasts, clearing, region reset and the mode-changed message. The
        /// session-ended message comes after all of that.
        /// </summary>
        public void EndSession()
        {
            lock (potentialStudentDevices)
            {
                foreach (StudentAnnotationDevicePresenter studentDevice in potentialStudentDevices)
                {
                    studentDevice.HandleSessionEnded();
                }
            }

            if (presenter != null)
            {
                presenter.IsPresenter = false;
            }

            presenter = null;
            PreviousPresenterDeviceId = 0;
            // Reset to default state
            MultiUserMode = MultiUserMode.None;

            // Notify everyone of user leaving multi-user mode
            IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.HandleMessage(new MultiUserSessionEndedMessage());
        }

        /// <summary>
        /// Does nothing when the presenter is unchanged, and returns true either way. A null
        /// presenter starts the delayed offer and shows every candidate a disconnection message. A
        /// non-null one updates PreviousPresenterDeviceId, sets IsPresenter on every candidate,
        /// raises OnPresenterChanged if it is one of them, and marks student devices that share its
        /// messenger. A PresenterChanged broadcast follows in both cases.
        /// </summary>
        public bool MakePresenter(PresenterDevicePresenter newPresenter)
        {
            if (presenter != newPresenter)
            {
                presenter = newPresenter;

                if (newPresenter == null)
                {
                    log.Debug("Presenter device is now null - no presenter");
                    // A background thread, so the 15-second wait neither blocks the caller nor
                    // keeps the process running at exit.
                    Thread delayThread = new Thread(delegate()
                    {
                        DelayOfferPresentership();
                    });
                    delayThread.IsBackground = true;
                    delayThread.Name = "Offer Presentership Thread";
                    delayThread.Start();
                }
                else
                {
                    // Reads the messenger id directly, so a non-null presenter passed here needs a
                    // messenger; AddPotentialPresenter only accepts candidates that have one.
                    PreviousPresenterDeviceId = newPresenter.DeviceMessenger.DeviceId;
                    log.Debug("Presenter is now device " + PreviousPresenterDeviceId);
                }

                lock (potentialPresenters)
                {
                    foreach (PresenterDevicePresenter potentialPresenter in potentialPresenters)
                    {
                        if (presenter == null)
                        {
                            potentialPresenter.ShowPresenterDisconnectionMessage();
                        }
                        else
                        {
                            potentialPresenter.IsPresenter = potentialPresenter == presenter;
                            if (potentialPresenter.IsPresenter)
                            {
                                if (OnPresenterChanged != null)
                                {
                                    OnPresenterChanged(newPresenter);
                                }
                            }
                        }
                    }
                }
                lock (potentialStudentDevices)
                {
                    foreach (StudentAnnotationDevicePresenter potentialStudentDevice in potentialStudentDevices)
                    {
                        // Student presenter flags change only when a new presenter is named, by
                        // comparing messengers with ==; a null presenter leaves them as they were.
                        if (newPresenter != null)
                        {
                            potentialStudentDevice.IsPresenter = (potentialStudentDevice.DeviceMessenger == newPresenter.DeviceMessenger);
                        }
                    }
                }

                studentDeviceConnectionMessage.NumberOfConnectedStudentDevices = NumberOfConnectedStudentDevices;
                studentDeviceConnectionMessage.ConnectionEventType = StudentDeviceConnectionEventType.PresenterChanged;

                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(studentDeviceConnectionMessage);
            }

            return true;
        }

        /// <summary>
        /// Runs on the delay thread. After the sleep, presenter is checked again for each candidate
        /// under the candidate lock, so no offer is made if someone became presenter during the
        /// wait.
        /// </summary>
        private void DelayOfferPresentership()
        {
            Thread.Sleep(OFFER_PRESENTERSHIP_DELAY);
            lock (potentialPresenters)
            {
                foreach (PresenterDevicePresenter potentialPresenter in potentialPresenters)
                {
                    if (presenter == null)
                    {
                        potentialPresenter.OfferPresenter();
                    }
                }
            }
        }

        /// <summary>
        /// Inactive removes the device from every region list. Any other region creates that
        /// region's list when missing and adds the device once, without removing it from other
        /// regions. The callers either clear all lists first (AssignDeviceRegions) or pass a device
        /// that was just added (AssignDeviceRegion). Region is set on the device after the lock is
        /// released.
        /// </summary>
        private void AssignStudentToRegion(StudentAnnotationDevicePresenter studentDevice, MultiUserRegion region)
        {
            log.Debug("Assigning student to region " + region);
            lock (studentDeviceAssignments)
            {
                ICollection<StudentAnnotationDevicePresenter> studentDevs = null;

                if (region == MultiUserRegion.Inactive)
                {
                    // Remove from any prior region assignments
                    foreach (ICollection<StudentAnnotationDevicePresenter> presenters in studentDeviceAssignments.Values)
                    {
                        presenters.Remove(studentDevice);
                    }
                }
                else
                {
                    if (studentDeviceAssignments.ContainsKey(region))
                    {
                        studentDevs = studentDeviceAssignments[region];
                    }
                    else
                    {
                        studentDevs = new List<StudentAnnotationDevicePresenter>();
                        studentDeviceAssignments[region] = studentDevs;
                    }
                    if (!studentDevs.Contains(studentDevice))
                    {
                        studentDevs.Add(studentDevice);
                    }
                }
            }

            studentDevice.Region = region;
        }

        /// <summary>
        /// Returns 0 for a region that has no list yet, and reads the dictionary without taking its
        /// lock.
        /// </summary>
        public int GetNumberOfStudentDevicesInRegion(MultiUserRegion region)
        {
            int numStudentDevices = 0;
            if (studentDeviceAssignments.ContainsKey(region))
            {
                numStudentDevices = studentDeviceAssignments[region].Count;
            }

            return numStudentDevices;
        }

        /// <summary>
        /// Places one newly joined device without moving anyone else. OneUser admits up to four
        /// devices to Sandbox, TwoUsers fills left then right, and FourUsers fills the quadrants in
        /// order. When no region is free the device gets no assignment and its Region is left
        /// unchanged.
        /// </summary>
        private void AssignDeviceRegion(StudentAnnotationDevicePresenter studentDev)
        {
            log.Debug("Assigning joined device to a region if possible");
            if (multiUserMode == MultiUserMode.None)
            {
                AssignStudentToRegion(studentDev, MultiUserRegion.Inactive);
            }
            else if (multiUserMode == MultiUserMode.OneUser)
            {
                if (GetNumberOfStudentDevicesInRegion(MultiUserRegion.Sandbox) < 4)
                {
                    AssignStudentToRegion(studentDev, MultiUserRegion.Sandbox);
                }
            }
            else if (multiUserMode == MultiUserMode.TwoUsers)
            {
                if (GetNumberOfStudentDevicesInRegion(MultiUserRegion.DualSplitLeft) == 0)
                {
                    AssignStudentToRegion(studentDev, MultiUserRegion.DualSplitLeft);
                }
                else if (GetNumberOfStudentDevicesInRegion(MultiUserRegion.DualSplitRight) == 0)
                {
                    AssignStudentToRegion(studentDev, MultiUserRegion.DualSplitRight);
                }
            }
            else if (multiUserMode == MultiUserMode.FourUsers)
            {
                // A dual-board priority device can only take a lower quadrant. Example: with only
                // upper-left taken, such a device skips upper-right and takes lower-left if that
                // is empty.
                if (GetNumberOfStudentDevicesInRegion(MultiUserRegion.QuadSplitUpperLeft) == 0 && !isDualBoardPriorityDevice(studentDev))
                {
                    AssignStudentToRegion(studentDev, MultiUserRegion.QuadSplitUpperLeft);
                }
                else if (GetNumberOfStudentDevicesInRegion(MultiUserRegion.QuadSplitUpperRight) == 0 && !isDualBoardPriorityDevice(studentDev))
                {
                    AssignStudentToRegion(studentDev, MultiUserRegion.QuadSplitUpperRight);
                }
                else if (GetNumberOfStudentDevicesInRegion(MultiUserRegion.QuadSplitLowerLeft) == 0)
                {
                    AssignStudentToRegion(studentDev, MultiUserRegion.QuadSplitLowerLeft);
                }
                else if (GetNumberOfStudentDevicesInRegion(MultiUserRegion.QuadSplitLowerRight) == 0)
                {
                    AssignStudentToRegion(studentDev, MultiUserRegion.QuadSplitLowerRight);
                }
            }
        }

        /// <summary>
        /// Rebuilds all region assignments from scratch for the current mode.
        /// </summary>
        private void AssignDeviceRegions()
        {
            log.Debug("Assigning devices to regions");

            // Clears assignments before the mode check, so under None every list is emptied and
            // each device is then marked Inactive.
            studentDeviceAssignments.Clear();
            if (multiUserMode == MultiUserMode.None)
            {
                lock (potentialStudentDevices)
                {
                    foreach (StudentAnnotationDevicePresenter potentialStudentDevice in potentialStudentDevices)
                    {
                        AssignStudentToRegion(potentialStudentDevice, MultiUserRegion.Inactive);
                    }
                }
            }
            else if (potentialStudentDevices.Count > 0)
            {
                // Uses 0 when there is no presenter; the student device whose id matches the
                // presenter's messenger is kept out of every region.
                uint presenterDeviceId = presenter != null && presenter.DeviceMessenger != null ? presenter.DeviceMessenger.DeviceId : 0;

                lock (potentialStudentDevices)
                {
                    // Order the devices in multi-user priority then in connection time.
                    var orderedStudentDevices = potentialStudentDevices
                                                    // Ignore anyone using a presenter pen
                                                    .Where(dev => dev.DeviceMessenger != null && dev.DeviceMessenger.DeviceId != presenterDeviceId)
                                                    .OrderBy(dev => dev.MultiUserPriority)
                                                    .ThenBy(dev => dev.ConnectionTime);

                    if (multiUserMode == MultiUserMode.OneUser)
                    {
                        // Example: with six eligible devices, the first four in priority order go
                        // to Sandbox and the other two become Inactive.
                        for (int i = 0; i < orderedStudentDevices.Count(); ++i)
                        {
                            if (i < 4)
                            {
                                AssignStudentToRegion(orderedStudentDevices.ElementAt(i), MultiUserRegion.Sandbox);
                            }
                            else
                            {
                                AssignStudentToRegion(orderedStudentDevices.ElementAt(i), MultiUserRegion.Inactive);
                            }
                        }
                    }
                    else if (multiUserMode == MultiUserMode.TwoUsers)
                    {
                        // The first two devices in order take left and right; every later one
                        // becomes Inactive.
                        if (orderedStudentDevices.Count() > 0)
                        {
                            AssignStudentToRegion(orderedStudentDevices.ElementAt(0), MultiUserRegion.DualSplitLeft);
                        }
                        if (orderedStudentDevices.Count() > 1)
                        {
                            AssignStudentToRegion(orderedStudentDevices.ElementAt(1), MultiUserRegion.DualSplitRight);
                        }
                        for(int i = 2; i < orderedStudentDevices.Count(); ++i)
                        {
                            AssignStudentToRegion(orderedStudentDevices.ElementAt(i), MultiUserRegion.Inactive);
                        }
                    }
                    else if (multiUserMode == MultiUserMode.FourUsers)
                    {
                        // Four null slots let Insert shift entries so a dual-board device lands in
                        // a lower quadrant when fewer than four devices take part. Example:
                        // ordered A (normal) then D (DualBoardPriority). A is inserted at 0,
                        // giving [A,null,null,null,null]; D is inserted at 2, giving
                        // [A,null,D,null,null,null]. A takes upper-left, D lower-left, and
                        // upper-right stays empty. A DualBoardSecondaryPriority device is inserted
                        // at 3 instead.
                        List<StudentAnnotationDevicePresenter> sortedDevices = new List<StudentAnnotationDevicePresenter>() { null, null, null, null };
                        if (orderedStudentDevices.Count() < 4)
                        {
                            //we need to insert any dual board priority students higher in the highest priority devices
                            for (int i = 0; i < orderedStudentDevices.Count(); i++)
                            {
                                if (isDualBoardPriorityDevice(orderedStudentDevices.ElementAt(i)))
                                {
                                    sortedDevices.Insert(orderedStudentDevices.ElementAt(i).MultiUserPriority == MultiUserPriority.DualBoardPriority ? 2 : 3, orderedStudentDevices.ElementAt(i));
                                }
                                else
                                {
                                    sortedDevices.Insert(i, orderedStudentDevices.ElementAt(i));
                                }
                            }
                        }
                        else
                        {
                            // With four or more devices the dual-board placement is skipped, and
                            // the first four in priority order take the quadrants.
                            sortedDevices = orderedStudentDevices.ToList();
                        }

                        // Only the first four slots are read, and a null slot leaves its quadrant
                        // empty.
                        if (sortedDevices.ElementAt(0) != null) AssignStudentToRegion(sortedDevices.ElementAt(0), MultiUserRegion.QuadSplitUpperLeft);
                        if (sortedDevices.ElementAt(1) != null) AssignStudentToRegion(sortedDevices.ElementAt(1), MultiUserRegion.QuadSplitUpperRight);
                        if (sortedDevices.ElementAt(2) != null) AssignStudentToRegion(sortedDevices.ElementAt(2), MultiUserRegion.QuadSplitLowerLeft);
                        if (sortedDevices.ElementAt(3) != null) AssignStudentToRegion(sortedDevices.ElementAt(3), MultiUserRegion.QuadSplitLowerRight);
                        // Does work only in the four-or-more case, because with fewer devices the
                        // count never reaches 4.
                        for (int i = 4; i < orderedStudentDevices.Count(); ++i)
                        {
                            AssignStudentToRegion(orderedStudentDevices.ElementAt(i), MultiUserRegion.Inactive);
                        }
                    }
                    else
                    {
                        log.Error("Unsupported multiuser mode selected");
                    }
                }
            }
        }

        /// <summary>
        /// True for either of the two dual-board priority levels; a null device gives false.
        /// </summary>
        private bool isDualBoardPriorityDevice(StudentAnnotationDevicePresenter device)
        {
            bool isDualBoardPriority = false;
            if (device != null)
            {
                isDualBoardPriority = device.MultiUserPriority == MultiUserPriority.DualBoardPriority || device.MultiUserPriority == MultiUserPriority.DualBoardSecondaryPriority;
            }
            return isDualBoardPriority;
        }

        /// <summary>
        /// Returns 0 when no student device has this id, and searches without taking the device
        /// lock.
        /// </summary>
        public int GetMultiUserPriorityForStudentDevice(uint deviceId)
        {
            int multiUserPriority = 0;
            StudentAnnotationDevicePresenter studentDevice = potentialStudentDevices.FirstOrDefault(p => p.DeviceMessenger != null && p.DeviceMessenger.DeviceId == deviceId);
            if (studentDevice != null)
            {
                multiUserPriority = studentDevice.MultiUserPriority;
            }

            return multiUserPriority;
        }
    }
}
