/*
 * Polls an update service on a background thread and drives two small state machines: one for the
 * application software, one for the standards database. Each pass runs under a lock and reloads
 * registration and license state. It then asks the server for versions, downloads new items into a
 * staging directory and posts availability and progress messages through the message router.
 * Software packages arrive as numbered chunks from a service client. The standards database comes
 * from an asynchronous WebClient download, whose completion callback sets the standards status
 * outside the polling loop. An apply message launches a platform-specific deployer with the staged
 * file and exits the application if it started. UpdateCheckResult from the last successful check
 * is shared by the download and notify methods.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Net;
using System.IO;

using garviNo.Desktop.Support;

using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using static garviNo.Cornerstone.DomainLibrary.SessionWork;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Services.ServiceModel;

using global::SteamPunk.HostSystemUtility;
using System.ServiceModel;
using SteamPunkMessaging;

namespace garviNo.Desktop
{
	public class SoftwareUpdateManager : ISoftwareUpdateManager
	{
        /// <summary>
        /// Both state machines use these values. CheckForUpdate moves CheckingForUpdate to
        /// UpdateAvailable, a finished download moves it to DownloadComplete, and ApplyStagedUpdate
        /// sets DeployingUpdate. The manage methods do nothing while in DownloadingUpdate or
        /// DeployingUpdate.
        /// </summary>
        private enum Status { CheckingForUpdate, UpdateAvailable, DownloadingUpdate, DownloadComplete, DeployingUpdate };

        /// <summary>
        /// Resolved once when the type is first used, so the application container must already be
        /// configured by then.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SoftwareUpdateManager));

        /// <summary>
        /// Lets the polling thread wake before its five-minute timeout. Because it is auto-reset,
        /// each Set releases exactly one pending or next WaitOne and then clears itself.
        /// </summary>
        private AutoResetEvent updateEvent = new AutoResetEvent(false);

        private Thread updateThread = null;
        /// <summary>
        /// Stop clears this flag. The thread only sees the change after its current pass and wait
        /// finish, which can take up to five minutes.
        /// </summary>
        private bool continueRunning = false;
        /// <summary>
        /// Cached four-part assembly version string, built on first read of CurrentVersion.
        /// </summary>
        private string version = null;
        private string localStandardsVersion = null;

        /// <summary>
        /// Set when a software download finishes. It is also the version passed in the standards
        /// progress and availability messages.
        /// </summary>
        private string stagedUpdateVersion = null;
        /// <summary>
        /// Fixed in the constructor as the UpdateStaging folder under the platform's default data
        /// path. It is created on demand before any download.
        /// </summary>
        private string stagingDirName = null;
        private string stagedSoftwareDownloadFilename = null;
        private string stagedStandardsDownloadFilename = null;
        /// <summary>
        /// Reloaded at the start of every pass. It is null when the repository holds no
        /// registration.
        /// </summary>
        private IProductRegistration productRegistration = null;

        private Status softwareStatus;
        private Status standardsStatus;

        /// <summary>
        /// Serialises the passes of the polling loop. The message handlers and the WebClient
        /// callbacks run without taking it.
        /// </summary>
        private readonly object updateMutex = new object();

        enum UpdateType { Software, Standards };

		/// <summary>
		/// Registers the apply and shutdown handlers, then puts both state machines into
		/// CheckingForUpdate. Setting SoftwareStatus here already signals updateEvent. The first
		/// WaitOne after Start therefore returns at once, and a second pass follows the first
		/// immediately.
		/// </summary>
		public SoftwareUpdateManager()
        {
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<UpdateSoftwareMessage>(HandleUpdateSoftwareMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<UpdateStandardsMessage>(HandleUpdateStandardsDatabaseMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<ShutdownMessage>(HandleShutdownMessage);

            SoftwareStatus = Status.CheckingForUpdate;
            StandardsStatus = Status.CheckingForUpdate;

            stagingDirName = Path.Combine(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().DefaultDataPath, "UpdateStaging");
        }

        /// <summary>
        /// Replaced only when the server call returned a result, so a network failure keeps the
        /// previous result in place. It stays null until the first call returns.
        /// </summary>
        private SoftwareVersionServiceResult UpdateCheckResult {get; set;}
        
        /// <summary>
        /// Every assignment signals updateEvent, so a software transition causes an immediate extra
        /// pass instead of a five-minute wait. For example, CheckForUpdate setting UpdateAvailable
        /// makes the next pass start DownloadSoftwareUpdate right away.
        /// </summary>
        private Status SoftwareStatus 
        { 
            get 
            {
                return softwareStatus; 
            }
            set 
            { 
                softwareStatus = value;
                updateEvent.Set();
            } 
        }

        /// <summary>
        /// Unlike SoftwareStatus, assigning here does not signal updateEvent. Standards transitions
        /// are picked up at the next timed pass unless the caller calls Set itself, as
        /// DownloadStandards does when it skips a download.
        /// </summary>
        private Status StandardsStatus
        {
            get
            {
                return standardsStatus;
            }
            set
            {
                standardsStatus = value;
            }
        }

        /// <summary>
        /// Start thread that runs every 5 minutes for the purpose of checking for new software updates.
        /// </summary>
        public void Start()
        {
            continueRunning = true;

            // Each iteration does one pass under updateMutex and then waits.
            updateThread = new Thread(() => {
                while (continueRunning)
                {
                    try
                    {
                        lock (updateMutex)
                        {
                            productRegistration = LoadProductRegistration();
                            // The software step needs a valid license and either no stored
                            // registration or one that allows update connections. The standards
                            // step below runs in every case.
                            if (IsLicenseValid)
                            {
                                if (productRegistration == null || 
                                    productRegistration.AllowSoftwareUpdatesConnection)
                                {
                                    ManageSoftwareStatus();
                                }
                            }
                            ManageStandardsStatus();
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error("Error running software update manager", e);
                    }
                    // Waits at most 300000 ms, or less if a status change signals updateEvent.
                    updateEvent.WaitOne(300000);
                }
            });
            updateThread.Name = "Software Update";
            // A background thread does not keep the process alive on exit, so the loop needs no
            // join.
            updateThread.IsBackground = true;
            updateThread.Start();
        }

        /// <summary>
        /// One software step per pass, chosen by the current status. UpdateAvailable downloads and
        /// then notifies. DownloadComplete re-sends the staged-version message on every pass until
        /// an apply message arrives.
        /// </summary>
        private void ManageSoftwareStatus()
        {
            switch (SoftwareStatus)
            {
                case Status.CheckingForUpdate:
                    CheckForUpdate();
                    break;

                case Status.UpdateAvailable:
                    DownloadSoftwareUpdate();
                    // Runs after DownloadSoftwareUpdate returns, whether or not the download
                    // reached DownloadComplete.
                    NotifySoftwareUpdateAvailable();
                    break;

                case Status.DownloadingUpdate:
                    break;

                case Status.DownloadComplete:
                    NotifyStagedSoftwareVersionAvailable();
                    break;

                case Status.DeployingUpdate:
                    break;
            }

        }

        /// <summary>
        /// Reads the backing field directly. When both machines are in CheckingForUpdate, one pass
        /// calls CheckForUpdate twice, once from each manage method.
        /// </summary>
        private void ManageStandardsStatus()
        {
            log.Debug("Standard Status: "+standardsStatus);
            switch (standardsStatus)
            {
                case Status.CheckingForUpdate:
                    CheckForUpdate();
                    break;

                case Status.UpdateAvailable:
                    DownloadStandards();
                    break;

                case Status.DownloadingUpdate:
                    break;

                case Status.DownloadComplete:
                    NotifyStandardsUpdateAvailable();
                    break;

                case Status.DeployingUpdate:
                    break;
            }
        }

		/// <summary>
		/// Stop the software update checking.
		/// </summary>
		public void Stop()
		{
            // Only clears the flag. The thread is not joined and ends after its current wait.
            continueRunning = false;
		}

        /// <summary>
        /// Return the version of the software as a string using a dot (.) as the delimiter.
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                if (version == null)
                {
                    Version v = typeof(SoftwareUpdateManager).Assembly.GetName().Version;
                    version = string.Format("{0}.{1}.{2}.{3}", v.Major, v.Minor, v.Build, v.Revision);
                }
                return version;
            }
        }

        /// <summary>
        /// Returns the version number of the most recent downloaded standards database.
        /// If no previous standards database has been downloaded, a default value of
        /// 0 is returned.
        /// </summary>
        public string LocalStandardsVersion
        {
            get
            {
                // Computed on first read and cached for the life of this object. A standards file
                // deployed later is not seen by this property.
                if (localStandardsVersion == null)
                {
                    localStandardsVersion = GetLocalStandardsVersion();
                }
                return localStandardsVersion;
            }
        }
        
        /// <summary>
        /// Sends the platform name and current version to the update service and advances the state
        /// machines from the reply. No exception leaves this method: transport failures are logged
        /// as warnings and anything else as an error. For example, when the server reports
        /// standards "12", the local version is "11" and the standards status is CheckingForUpdate,
        /// the status becomes UpdateAvailable. When the local version is already "12", it stays
        /// unchanged.
        /// </summary>
        public void CheckForUpdate()
        {
            SoftwareVersionServiceResult versionCheckResult = null;
            try
            {
                log.Debug("Checking for available update from server");
                using (SteamPunkDesktop.StarfishSoftwareUpdateService.SoftwareUpdateServiceClient svcClient = ApplicationContainer.Instance.ResolveConcrete<IServiceFactory>().CreateStarfishSoftwareUpdateServiceClient())
                {
                    versionCheckResult = svcClient.GetVersionInformation(PlatformName, CurrentVersion);
                    if (!versionCheckResult.Success)
                    {
                        log.Warn("Server encountered an error while trying to check for software updates");
                    }
                    else 
                    {
                        // Limits the promotion to the first two states, so a download that is
                        // running, complete or being deployed is not pulled back to
                        // UpdateAvailable.
                        if (SoftwareStatus == Status.CheckingForUpdate ||
                            SoftwareStatus == Status.UpdateAvailable)
                        {
                            if (!String.IsNullOrEmpty(versionCheckResult.SoftwareVersion))
                            {
                                SoftwareStatus = Status.UpdateAvailable;
                            }
                        }

                        // Plain string comparison, so "12" and "012" count as different versions.
                        if (!String.IsNullOrEmpty(versionCheckResult.StandardsVersion) &&
                            versionCheckResult.StandardsVersion != LocalStandardsVersion &&
                            StandardsStatus == Status.CheckingForUpdate)
                        {
                            StandardsStatus = Status.UpdateAvailable;
                        }

                        log.Debug("CheckForUpdate: available software version = ["+versionCheckResult.SoftwareVersion+"] , availableStandardsVersion = ["+versionCheckResult.StandardsVersion+"]");
                    }
                }
            }
            catch (ProtocolException)
            {
                // ProtocolException and EndpointNotFoundException derive from
                // CommunicationException. Their clauses must stay ahead of its catch to get their
                // own messages.
                log.Warn("Protocol exception - can't reach software update service");
            }
            catch (EndpointNotFoundException )
            {
                log.Warn("Endpoint not found exception - can't reach software update service");
            }
            catch (WebException e)
            {
                log.Warn("Unable to check for software updates", e);
            }
            catch (CommunicationException)
            {
                log.Warn("Communication exception - can't reach software update service");
            }
            catch (Exception e)
            {
                log.Error("Error while checking for software updates", e);
            }
            // A null result means the call failed before returning, so the previous result is kept
            // for the download and notify methods.
            if (versionCheckResult != null)
            {
                UpdateCheckResult = versionCheckResult;
            }

        }


        /// <summary>
        /// Downloads the software package named in UpdateCheckResult into staging as
        /// UpdateV&lt;version&gt;.zip, for example UpdateV4.1.0.2.zip. It posts progress as it
        /// goes. The status moves to DownloadComplete only when the whole sequence succeeds and the
        /// file on disk is non-empty.
        /// </summary>
        public void DownloadSoftwareUpdate()
        {
            stagedSoftwareDownloadFilename = Path.Combine(stagingDirName, "UpdateV" + UpdateCheckResult.SoftwareVersion + ".zip");

            log.Debug("Downloading update");
            if (!String.IsNullOrEmpty(UpdateCheckResult.SoftwareVersion))
            {
                log.Debug("Downloading availableUpdateVersion [" + UpdateCheckResult.SoftwareVersion + "]");
            
                // First progress message at 0 with the downloading flag set, sent before any
                // network work.
                SendSoftwareUpdateAvailabilityMessage(UpdateCheckResult.SoftwareVersion, CurrentVersion, true, false, true, 0.00f);
                if (!Directory.Exists(stagingDirName))
                {
                    log.Debug("Creating staging directory [" + stagingDirName + "]");
                    Directory.CreateDirectory(stagingDirName);
                }
                bool okay = true;
                bool useStagedDownload = false;
                // HOME may be unset, in which case the trigger-file check is skipped and a fresh
                // download is always made.
                string homeFolder = System.Environment.GetEnvironmentVariable("HOME");

                // if we are using a staged download
                if (homeFolder != null)
                {
                    // Backslashes are turned into the platform separator and a trailing separator
                    // is added. For example, "/home/u" becomes "/home/u/UseStagedDownload.dat".
                    homeFolder = homeFolder.Replace("\\", "" + Path.DirectorySeparatorChar);
                    if (!homeFolder.EndsWith("" + Path.DirectorySeparatorChar))
                    {
                        homeFolder += "" + Path.DirectorySeparatorChar;
                    }
                    homeFolder = homeFolder + "UseStagedDownload.dat";
                    if (File.Exists(homeFolder))
                    {
                        log.Info("Found trigger for existing staged download");
                        useStagedDownload = true;
                    }
                }

                // Only the trigger file together with an existing staged file turns fetching off.
                bool fetchNewDownload = true;
                // if the file exists, don't overwrite it 
                if (File.Exists(stagedSoftwareDownloadFilename))
                {
                    log.Info("Found existing staged download");
                    if (useStagedDownload)
                    {
                       fetchNewDownload = false;
                    }
                    else
                    {
                        // Without the trigger, a leftover file from an earlier attempt is
                        // discarded and fetched again.
                        File.Delete(stagedSoftwareDownloadFilename);
                    }
                }
                else
                {
                    log.Info("No preexisting staged download at ["+ stagedSoftwareDownloadFilename+"]");
                }
                

                if (fetchNewDownload)
                {
                    log.Info("Downloading update");
                    // FileMode.Create creates or truncates the file. The finally block below
                    // closes it even when the download throws.
                    FileStream destinationStream = new FileStream(stagedSoftwareDownloadFilename, FileMode.Create, FileAccess.ReadWrite);
                    try
                    {

                       using (SteamPunkDesktop.StarfishSoftwareUpdateService.SoftwareUpdateServiceClient svcClient =
                            ApplicationContainer.Instance.ResolveConcrete<IServiceFactory>().CreateStarfishSoftwareUpdateServiceClient())
                        {
                            // timeout 20 seconds
                            if (Platform.isMac)
                            {
                                // Only the Mac gets a 20-second operation timeout. Other platforms
                                // keep the client's default.
                                svcClient.InnerChannel.OperationTimeout = new TimeSpan(0, 0, 20);
                            }
                            // The reply carries the download Id used for every chunk request and
                            // NumChunks, which is used for progress.
                            ChunkedDownloadServiceResult cdsr = svcClient.BeginDownloadDelta(PlatformName, ApplicationContainer.Instance.ResolveConcrete<IFingerprint>().FingerprintValue, CurrentVersion);
                            // On a server refusal, okay stays true but the file is left empty. The
                            // length check below then keeps the status at UpdateAvailable, so the
                            // next pass tries again.
                            if (!cdsr.Success)
                            {
                                log.Error("Error from server while trying to begin download of software update [" + cdsr.Message + "]");
                            }
                            else
                            {

                                bool isLastChunk = false;
                                int chunkNumber = 0;
                                while (okay && !isLastChunk)
                                {
                                    BinaryChunkServiceResult bcsr = null;
                                    try
                                    {
                                        // Chunks are requested in order starting at zero, and
                                        // chunkNumber only advances after a successful write.
                                        bcsr = svcClient.DownloadDeltaChunk(cdsr.Id, (chunkNumber));
                                    }
                                    catch (TimeoutException)
                                    {
                                        // On Windows the timeout propagates to the polling loop's
                                        // handler after the finally closes the stream. Elsewhere,
                                        // continue requests the same chunk number again.
                                        if (Platform.isWindows)
                                        {
                                            throw;
                                        }
                                        //want to start over for MAC
                                        continue;

                                    }

                                    // A failed chunk ends the loop with okay false, so
                                    // DownloadComplete is not reached. The partial file is deleted
                                    // on a later pass unless the trigger file exists.
                                    if (!bcsr.Success)
                                    {
                                        log.Error("Failed to download software update chunk #" + chunkNumber + ": " + bcsr.Message);
                                        okay = false;
                                        isLastChunk = true;
                                    }
                                    else
                                    {
                                        destinationStream.Write(bcsr.ChunkData, 0, bcsr.ChunkData.Length);
                                        isLastChunk = bcsr.IsLastChunk;
                                        // Post-increment sends progress after chunks 0, 5, 10 and
                                        // so on, using the incremented count. With 20 chunks, the
                                        // first message reports 1/20 = 0.05 and the next reports
                                        // 6/20 = 0.3.
                                        if (chunkNumber++ % 5 == 0)
                                        {
                                            SendSoftwareUpdateAvailabilityMessage(UpdateCheckResult.SoftwareVersion, CurrentVersion, true, false, true, 1.0f * chunkNumber / cdsr.NumChunks);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        destinationStream.Close();
                    }
                }
                else
                {
                    log.Info("Skipped download");
                }

                // All three conditions are needed. A skipped download passes only if the kept
                // staged file is non-empty.
                if (okay && File.Exists(stagedSoftwareDownloadFilename) && new FileInfo(stagedSoftwareDownloadFilename).Length>0)
                {
                    //update the version to be the staged version. The stagedUpdateVersion is 
                    //used when notifying, and the UpdateCheck.version is used when applying update.
                    stagedUpdateVersion = UpdateCheckResult.SoftwareVersion;

                    // The setter signals updateEvent, so the next pass immediately sends the
                    // staged-version message.
                    SoftwareStatus = Status.DownloadComplete;
                }

               
            }
        }

        /// <summary>
        /// Fetches StandardsV&lt;version&gt;.s3db into staging unless a non-empty copy is already
        /// there. The download is started asynchronously, so this method usually returns while the
        /// status is still DownloadingUpdate. The completion callback later sets DownloadComplete,
        /// or CheckingForUpdate on error.
        /// </summary>
        public void DownloadStandards()
        {
            // Captured by the progress handler so it can throttle messages across events.
            int counter = 0;
            stagedStandardsDownloadFilename = Path.Combine(stagingDirName, "StandardsV" + UpdateCheckResult.StandardsVersion + ".s3db");

            if (File.Exists(stagedStandardsDownloadFilename))
            {
                FileInfo info = new FileInfo(stagedStandardsDownloadFilename);
                if (info.Length > 0)
                {
                    log.Debug("DownloadStandards: Found the requested file in the staging directory. Skipping download.");
                    StandardsStatus = Status.DownloadComplete;
                    // The StandardsStatus setter does not signal, so this Set lets the next pass
                    // send the notification without a five-minute wait.
                    updateEvent.Set();
                    return;
                }
            }

            // Set before the download starts, so passes that run while it is in flight fall into
            // the idle DownloadingUpdate case.
            StandardsStatus = Status.DownloadingUpdate;
            if (UpdateCheckResult.Success && !String.IsNullOrEmpty(UpdateCheckResult.StandardsVersion))
            {
                if (!Directory.Exists(stagingDirName))
                {
                    log.Debug("Creating staging directory [" + stagingDirName + "]");
                    Directory.CreateDirectory(stagingDirName);
                }

                using (WebClient client = new WebClient())
                {
                    string uriPath = ApplicationContainer.Instance.ResolveConcrete<IHostSettings>().GarviNoServiceUri;
                    // Makes sure exactly one slash joins the parts. A base ending in "/svc"
                    // becomes ".../svc/StandardsDatabase/StandardsV12.s3db".
                    if (!uriPath.EndsWith("/")) uriPath += "/";
                    uriPath = uriPath + "StandardsDatabase/StandardsV" + UpdateCheckResult.StandardsVersion + ".s3db";

                    client.DownloadProgressChanged += (sender, e) =>
                    {
                        // Reports the 1st, 101st, 201st and later progress events only, to limit
                        // message traffic.
                        if (counter++ % 100 == 0)
                        {
                            SendStandardsUpdateAvailabilityMessage(stagedUpdateVersion, CurrentVersion, true, e.ProgressPercentage / 100f);
                        }

                    };

                    client.DownloadFileCompleted += (sender, e) =>
                    {
                        // On error the state machine goes back to CheckingForUpdate, so a later
                        // pass checks the server and can start over.
                        if (e.Error != null)
                        {
                            StandardsStatus = Status.CheckingForUpdate;
                            log.Debug("DownloadStandards: Error downloading standards database: " + e.Error.Message);
                        }
                        else
                        {
                            StandardsStatus = Status.DownloadComplete;
                            NotifyStandardsUpdateAvailable();
                        }
                   };

                    log.Debug("downloading Standards from [" + uriPath + "] to staging directory " + stagedStandardsDownloadFilename);

                    // Returns at once; progress and completion arrive through the handlers above.
                    client.DownloadFileAsync(new Uri(uriPath), stagedStandardsDownloadFilename);
                }

            }
            // True only when the completion callback had already succeeded by the time control
            // reaches this line.
            if (File.Exists(stagedStandardsDownloadFilename) && StandardsStatus == Status.DownloadComplete)
            {
                NotifyStagedStandardsVersionAvailable();
            }
        }

        /// <summary>
        /// Marks the chosen machine as deploying and starts a deployer process on the staged file.
        /// The application exits only if that launch reports success.
        /// </summary>
        private void ApplyStagedUpdate(UpdateType updateType)
        {
            // Clearing the software version makes any later NotifySoftwareUpdateAvailable report
            // that no update is available.
            UpdateCheckResult.SoftwareVersion = null;
            // CodeBase is a file URI. On Windows the directory comes back as "file:\C:\app", and
            // stripping the prefix leaves "C:\app". On the Mac the prefix "file:/" is removed
            // along with the root slash, which is why the Mac branch puts a leading slash back.
            string currentLoc = Path.GetDirectoryName(Assembly.GetAssembly(typeof(SoftwareUpdateManager)).CodeBase).Replace("file:\\", string.Empty).Replace("file:/", string.Empty);
            string deployerFilename = null;
            Process proc = null;
            
            log.Debug("Launching update deployer for update type: " + updateType);

            bool success = false;

            if(updateType == UpdateType.Software) 
            {
                // Going through the property signals updateEvent. The standards branch sets the
                // field directly and does not signal.
                SoftwareStatus = Status.DeployingUpdate;
            }
            else 
            {
                standardsStatus = Status.DeployingUpdate;
            }

            //Windows
            if (Platform.isWindows)
            {
                deployerFilename = Path.Combine(currentLoc, "SteamPunkUpdateDeployer\\SteamPunkUpdateDeployer.exe");

                string destinationPath = string.Empty;
                string fileToDeploy = string.Empty;

                //In Debug mode, the software lives in a subdirectory named "Debug", etc.
                string hostFilename = Path.Combine(currentLoc, "Insight 360 Director.exe");

                if (updateType == UpdateType.Software) 
                {
                    // A software package is deployed into the parent of the running directory. A
                    // standards file goes to the resources path.
                    destinationPath = currentLoc + "\\..\\";
                    fileToDeploy = stagedSoftwareDownloadFilename;
                }
                else 
                {
                    destinationPath = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().ResourcesPath;
                    fileToDeploy = stagedStandardsDownloadFilename;
                }

                log.Debug("Launching with deployerFilename = [" + deployerFilename + "] hostFilename = [" + hostFilename + "] fileToDeploy = [" + fileToDeploy + "] destinationPath = [" + destinationPath + "]");

                // All three paths are packed into one argument: spaces become %20 and the parts
                // are joined with %40.
                string cmdLine = string.Format(@"{0}%40{1}%40{2}", fileToDeploy.Replace(" ", "%20"), destinationPath.Replace(" ", "%20"), hostFilename.Replace(" ", "%20"));

                log.Debug("Launching with cmdLine = [" + cmdLine + "]");
                ProcessStartInfo info = new ProcessStartInfo(deployerFilename, cmdLine);
                proc = Process.Start(info);
                // Success requires the process to have started and still be running at this
                // instant. A deployer that exits at once counts as a failure, and the application
                // keeps running.
                success = (proc != null) && (proc.HasExited == false);
            }
            //Mac
            else
            {
                string destinationPath = string.Empty;

                // Restores the root slash removed with the "file:/" prefix above.
                currentLoc = "/" + currentLoc;
                // The software destination on the Mac is four directory levels above the running
                // directory.
                string CurrentLocTemp = currentLoc + "/../../../../";


                if (updateType == UpdateType.Software) 
                {
                    destinationPath = CurrentLocTemp;
                }
                else 
                {
                    destinationPath = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().ResourcesPath;
                }

                deployerFilename = Path.Combine(currentLoc, "../../../MacUpdateDeployer.app/Contents/MacOS/MacUpdateDeployer");

                string hostFilename = Path.Combine(currentLoc + "/../../../", "Insight 360 Director.app");
                               
                // Spaces are escaped with backslashes here, and the path is also wrapped in quotes
                // in the argument list below.
                string fileToDeploy = (updateType == UpdateType.Software ? stagedSoftwareDownloadFilename : stagedStandardsDownloadFilename).Replace(" ", "\\ ");
                
                log.Debug("Launching with deployerFilename = [" + deployerFilename + "] hostFilename = [" + hostFilename + "] zipFilename = [" + fileToDeploy + "]");
                
                success = ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().LaunchElevatedProcess(deployerFilename,
                          new string[] { "-zipFilename", "\"" + fileToDeploy + "\"",
										 "-destinationPath", "\"" + destinationPath + "\"",
										 "-hostFilename", "\"" + hostFilename + "\"" });
            }

            if (success)
            {
                log.Debug("Shutting down");
                // Exits only after the deployer has been started.
                ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().ExitApplication();
            }
            else
            {
                log.Debug("The update deployer failed to launch.");
            }
        }
        
        /// <summary>
        /// Scans the resources directory for names that start with "Standard" and end in ".s3db".
        /// It takes the text between the first 'v' (either case) and the first dot. For
        /// "StandardsV12.s3db", 'V' is at index 9 and the dot at 12, giving "12". A matching name
        /// without any 'v' returns "0". If nothing matches, or the listing throws, the result is an
        /// empty string or the last version found before the error.
        /// </summary>
        private string GetLocalStandardsVersion()
        {
            string path = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().ResourcesPath;
            string standardsDBFilename = null;
            string localStandardsVersion = String.Empty;

            try
            {
                string[] fileNames = Directory.GetFiles(path);
                foreach (String fileName in fileNames)
                {
                    // Keeps only the part after the last separator, so the checks apply to the
                    // bare file name.
                    standardsDBFilename = fileName.Substring(fileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    if (standardsDBFilename.StartsWith("Standard") && standardsDBFilename.EndsWith(".s3db"))
                    {
                        log.Debug("Found local standards database [" + standardsDBFilename + "]");
                        int startPos = standardsDBFilename.ToLower().IndexOf("v") + 1;
                        int endPos = standardsDBFilename.IndexOf(".");
                        if (startPos == 0 || endPos == 0)
                        {
                            //Not a versioned file. Likely just 'Standards.s3db'.
                            //Default to 0
                            log.Debug("GetLocalStandardsVersion: the standards file does not contain a version number.");
                            return "0";
                        }

                        // A later matching file overwrites an earlier one, so with several
                        // versions the result depends on directory listing order.
                        localStandardsVersion = standardsDBFilename.Substring(startPos, endPos - startPos);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Error in GetLocalStandardsVersion", e);
            }
            return localStandardsVersion;
        }

        /// <summary>
        /// Any platform that is neither Windows nor Mac is reported to the server as Linux.
        /// </summary>
        private string PlatformName
        {
            get 
            {
                string platform = null;
                if (Platform.isWindows)
                {
                    platform = "Windows";
                }
                else if (Platform.isMac)
                {
                    platform = "Mac";
                }
                else
                {
                    platform = "Linux";
                }
                return platform;
            }
        }

        /// <summary>
        /// Runs from the message router without taking updateMutex, and may end the application.
        /// </summary>
        private void HandleUpdateSoftwareMessage(UpdateSoftwareMessage message)
        {
            if (message != null)
            {
                log.Debug("HandleUpdateSoftwareMessage: Handling request to apply staged update.");
                ApplyStagedUpdate(UpdateType.Software);
            }
        }

        private void HandleUpdateStandardsDatabaseMessage(UpdateStandardsMessage message)
        {
            if (message != null)
            {
                log.Debug("HandleUpdateStandardsDatabaseMessage: Handling request to apply staged update.");
                ApplyStagedUpdate(UpdateType.Standards);
            }
        }

        /// <summary>
        /// Only stops the polling loop; downloads already started are left to finish.
        /// </summary>
        private void HandleShutdownMessage(ShutdownMessage message)
        {
            if(message != null)
            {
                log.Debug("Handle ShutdownMessage!");
                Stop();
            }
        }

        private bool IsLicenseValid
        {
            get
            {
                return ApplicationContainer.Instance.ResolveConcrete<ILicenseManager>().IsLicenseValid;
            }
        }

        /// <summary>
        /// Opens a read-write transacted session and returns the first registration from the
        /// repository, or null when there is none.
        /// </summary>
        IProductRegistration LoadProductRegistration()
        {
            IProductRegistration registration = null;
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, delegate(IPersistenceSession session)
            {
                IProductRegistrationRepository productRegistrationRepository = ApplicationContainer.Instance.ResolveConcrete<IProductRegistrationRepository>();

                foreach (var reg in productRegistrationRepository.GetAll())
                {
                    registration = reg;
                    break;
                }
            });

            return registration;
        }
        /// <summary>
        /// An empty or null version sends a no-update message. Otherwise it announces the version
        /// as available but not yet downloaded.
        /// </summary>
        void NotifySoftwareUpdateAvailable()
        {
            if (String.IsNullOrEmpty(UpdateCheckResult.SoftwareVersion))
            {
                log.Debug("Notifying RIA that no update is available");
                SendSoftwareUpdateAvailabilityMessage(null, CurrentVersion, false, false, false, 0.00f);
            }
            else
            {
                log.Debug("Notifying RIA that update [" + UpdateCheckResult.SoftwareVersion + "] is available");
                SendSoftwareUpdateAvailabilityMessage(UpdateCheckResult.SoftwareVersion, CurrentVersion, true, false, false, 0.00f);
            }
        }

        /// <summary>
        /// Flags the update as both available and downloaded. It is sent on every pass while the
        /// software status is DownloadComplete.
        /// </summary>
        void NotifyStagedSoftwareVersionAvailable()
        {
            log.Debug("Sending staged software version available message to RIA");
            SendSoftwareUpdateAvailabilityMessage(stagedUpdateVersion, CurrentVersion, true, true, false, 0.00f);
        }

        /// <summary>
        /// Sends stagedUpdateVersion with the downloading flag off and zero progress.
        /// </summary>
        void NotifyStagedStandardsVersionAvailable()
        {
            log.Debug("Sending staged standards version available message to RIA");
            SendStandardsUpdateAvailabilityMessage(stagedUpdateVersion, CurrentVersion, false, 0.00f);
        }

        /// <summary>
        /// Chooses the no-update or update form from UpdateCheckResult.StandardsVersion, but both
        /// forms carry stagedUpdateVersion or null as the version argument.
        /// </summary>
        void NotifyStandardsUpdateAvailable()
        {
            if (String.IsNullOrEmpty(UpdateCheckResult.StandardsVersion))
            {
                log.Debug("Notifying RIA that no standards update is available");
                SendStandardsUpdateAvailabilityMessage(null, CurrentVersion, false, 0.00f);
            }
            else
            {
                log.Debug("Notifying RIA that update [" + UpdateCheckResult.StandardsVersion + "] is available");                
                SendStandardsUpdateAvailabilityMessage(stagedUpdateVersion, CurrentVersion, false, 0.00f);
            }
        }

        /// <summary>
        /// A percentage of exactly zero marks a status message and logs every flag. Any other value
        /// is logged as download progress. Both kinds are routed as the same message type.
        /// </summary>
        private void SendSoftwareUpdateAvailabilityMessage(string availableVersion, string currentVersion, bool isUpdateAvailable, bool isDownloaded, bool isDownloading, float percentDownloaded)
        {
            if (percentDownloaded == 0.00f)
            {
                log.Debug(string.Format("Sending SoftwareUpdateAvailabilityMessage. Available version[{0}] CurrentVersion[{1}], IsUpdateAvailable[{2}] IsDownloading[{3}] IsUpdateDownloaded[{4}]", availableVersion, currentVersion, isUpdateAvailable, isDownloading, isDownloaded));

            }
            else
            {
                log.Debug(string.Format("Sent software download progress message to RIA {0:n1}%", percentDownloaded * 100.00f));
            }
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new Messages.SoftwareUpdateAvailabilityMessage() { AvailableUpdateVersion = availableVersion, CurrentVersion = currentVersion,
                IsUpdateAvailable = isUpdateAvailable, IsUpdateDownloaded = isDownloaded, IsUpdateDownloading = isDownloading, PercentDownloaded = percentDownloaded });
        }

        /// <summary>
        /// Writes a debug log entry for nonzero progress only. Nothing is posted to the message
        /// router from here.
        /// </summary>
        private void SendStandardsUpdateAvailabilityMessage(string availableVersion, string currentVersion, bool isDownloading, float percentDownloaded)
        {
            if (percentDownloaded != 0.00f)
            {
                log.Debug(string.Format("Downloading new standards database. Percent download: [{0}%]", percentDownloaded * 100.00f));
            }
        }
    }
}
