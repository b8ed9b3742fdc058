/*
 * Keeps the studio's session code for web and tablet students and controls whether the
 * session-code panel is shown. Start must run first: it sets the license manager, the web clicker
 * URIs and the cached mobile settings that the other members read, clears a stored code that no
 * longer matches, announces the current code and begins a background download when none is stored.
 * The cached mobileSettings field is shared between message handlers and the download thread, and
 * is replaced by that thread and by MobileSettingsTranslator events.
 */
using System;
using System.ServiceModel;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Services.ServiceModel;
using static garviNo.Cornerstone.DomainLibrary.SessionWork;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Services;
using garviNo.Cornerstone.DomainLibrary;
using Newtonsoft.Json;
using System.Net.Sockets;
using garviNo.Desktop.SRS;
using System.Net;
using garviNo.Cornerstone.Domain;
using SteamPunk.HostSystemUtility;
using SteamPunkMessaging;

namespace garviNo.Desktop
{
    public class SessionControlManager : ISessionControlManager
    {
        ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SessionControlManager));

        private IMobileSettings mobileSettings;
        /// <summary>
        /// Thread polling the server for a code; it is created at most once per instance and then
        /// left assigned.
        /// </summary>
        private Thread downloadSessionCodeThread;
        private string serviceUri;
        /// <summary>
        /// Host and path of the web clicker URI without its scheme, saved with a downloaded code so
        /// a later Start can tell whether the configured URL changed.
        /// </summary>
        private string schemelessUri;
        private ILicenseManager licenseManager;

        public SessionControlManager() { }


        public void Start()
        {
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<SessionStateChangeMessage>(HandleSessionStateChange);

            licenseManager = ApplicationContainer.Instance.ResolveConcrete<ILicenseManager>();

            try
            {
                IHostSettings hostSettings = ApplicationContainer.Instance.ResolveConcrete<IHostSettings>();
                this.serviceUri = hostSettings.WebClickerUri;
                if (!serviceUri.EndsWith("/"))
                {
                    serviceUri += "/";
                }
                Uri uri = new Uri(serviceUri);
                this.schemelessUri = uri.Host + uri.PathAndQuery;
                if (!schemelessUri.EndsWith("/"))
                {
                    schemelessUri += "/";
                }
            }
            catch (Exception)
            {
                log.Error("Invalid WebClickerUri in configuration - will not be able to get session code");
                // With serviceUri null, GetSessionCodeAsync only logs and no download is
                // attempted.
                serviceUri = null;
            }

            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, (IPersistenceSession session) =>
            {
                mobileSettings = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().GetMobileSettings();
                // Because && binds before ||, the code is cleared when a non-empty code was
                // obtained under a different machine fingerprint, or whenever the stored URL
                // differs from schemelessUri.
                if (!string.IsNullOrEmpty(mobileSettings.SessionCode) &&
                mobileSettings.FingerprintUsedForSessionCode != ApplicationContainer.Instance.ResolveConcrete<IFingerprint>().FingerprintValue ||
                    mobileSettings.UrlUsedForSessionCode != schemelessUri)
                {
                    mobileSettings.SessionCode = string.Empty;    // Remove old session code if the studio configuration has changed
                }
            });

            // Refresh runs first so a stored code is announced at once; GetSessionCodeAsync then
            // announces again or starts polling.
            Refresh();

            GetSessionCodeAsync();

            // Settings changed elsewhere replace the cached object and re-run Refresh; the
            // download loop reads this same field, so a code arriving this way also ends its
            // polling at the next check.
            MobileSettingsTranslator.OnEntityTranslated += delegate (IMobileSettings newSettings)
            {
                mobileSettings = newSettings;
                Refresh();
            };
        }

        public void ShowSessionControl()
        {
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            var showSessionControlVisibilityMessage = new SessionControlVisibilityMessage();
            showSessionControlVisibilityMessage.IsVisible = true;
            router.HandleMessage(showSessionControlVisibilityMessage);
        }

        private void Refresh()
        {
            AnnounceSessionCode();
            if (ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().CurrentTeachingSession != null)
            {
                ShowSessionControlIfAppropriate();
            }
        }

        private bool IsSessionCodeUseful
        {
            get
            {
                // True when web students are licensed and allowed, or tablets are licensed and a
                // session code is required; otherwise the panel is not shown and announcements
                // carry IsUseful false.
                return ((licenseManager.EnableCloudDevice && mobileSettings.AllowWebStudents) || (licenseManager.EnableStudentTablet && mobileSettings.RequireSessionCode));
            }
        }

        private void ShowSessionControlIfAppropriate()
        {
            if (!ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().IsTestStarted && IsSessionCodeUseful)
            {
                ShowSessionControl();
            }
        }

        public void HandleSessionStateChange(SessionStateChangeMessage stateChangeMsg)
        {
            if (stateChangeMsg.State == SessionStateChangeMessage.SessionState.Ended)
            {
                IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                var hideSessionControl = new SessionControlVisibilityMessage();
                hideSessionControl.IsVisible = false;
                router.HandleMessage(hideSessionControl);
            }
            else if (stateChangeMsg.State == SessionStateChangeMessage.SessionState.Started)
            {
                Refresh();

                // Self-paced sessions do not get this further show request after Refresh.
                if (!stateChangeMsg.TeachingSession.IsSelfPaced)
                {
                    ShowSessionControlIfAppropriate();
                }
            }
        }

        /// <summary>
        /// OnSessionCodeReceived is a broadcast that will trigger any subscriber with the sessioncode 
        /// whenever it is changed
        /// </summary>
        public event Action<string> OnSessionCodeReceived;

        /// <summary>
        /// Both the event and the routed message carry the cached code, which may be empty, with an
        /// empty Status, unlike the error statuses the download thread sends. The download thread
        /// also calls this, so subscribers can run on a background thread.
        /// </summary>
        private void AnnounceSessionCode()
        {
            log.Debug("Announcing existing session code");
            if (OnSessionCodeReceived != null)
            {
                OnSessionCodeReceived(this.mobileSettings.SessionCode);
            }
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new SessionCodeMessage() { SessionCode = this.mobileSettings.SessionCode, Status = string.Empty, IsUseful = IsSessionCodeUseful });
        }

        public void GetSessionCodeAsync()
        {
            log.Debug("Getting session code from server");
            if (serviceUri != null)
            {
                lock (this)   // To avoid creating two threads to download the code
                {
                    // A stored code is announced instead of downloaded; otherwise a thread starts
                    // only if none exists yet.
                    if (!string.IsNullOrEmpty(mobileSettings.SessionCode))
                    {
                        AnnounceSessionCode();
                    }
                    else if (this.downloadSessionCodeThread == null)
                    {
                        string fingerprint = ApplicationContainer.Instance.ResolveConcrete<IFingerprint>().FingerprintValue;
                        // The fingerprint is escaped into the query string and captured so the
                        // saved code can be tied to it.
                        Uri uri = new Uri(serviceUri + "api/SessionCode?fp=" + Uri.EscapeUriString(fingerprint));
                        this.downloadSessionCodeThread = new Thread(() =>
                        {
                            // Runs until the cached settings hold a code; each failed attempt
                            // waits 10 seconds, so retries continue for as long as the server
                            // fails.
                            while (String.IsNullOrEmpty(mobileSettings.SessionCode))
                            {
                                try
                                {
                                    log.Debug("Attempting download of session code...");
                                    using (WebClient client = new WebClient())
                                    {
                                        string result = client.DownloadString(uri);
                                        if (!String.IsNullOrEmpty(result))
                                        {
                                            StringServiceResult serviceResult = null;
                                            try
                                            {
                                                serviceResult = JsonConvert.DeserializeObject<StringServiceResult>(result);
                                            }
                                            catch (Exception)
                                            {
                                                // A body that is not valid JSON becomes an
                                                // InvalidOperationException, which the outer catch
                                                // reports with the internal error status before
                                                // retrying.
                                                throw new InvalidOperationException("Unexpected response from server: [" + result + "]");
                                            }

                                            if (serviceResult.Success)
                                            {
                                                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, delegate (IPersistenceSession session)
                                                {
                                                    // Settings are reloaded inside the transaction
                                                    // before writing, and the fingerprint and URL are
                                                    // saved with the code for Start's staleness check;
                                                    // assigning mobileSettings here also ends the loop.
                                                    mobileSettings = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().GetMobileSettings();
                                                    mobileSettings.SessionCode = serviceResult.Value;
                                                    mobileSettings.FingerprintUsedForSessionCode = fingerprint;
                                                    mobileSettings.UrlUsedForSessionCode = schemelessUri;
                                                });
                                                log.Info("Downloaded session code [" + mobileSettings.SessionCode + "]");
                                                AnnounceSessionCode();
                                            }
                                            else
                                            {
                                                log.Error("Error downloading session code due to service error: " + serviceResult.Message);
                                                Thread.Sleep(10000);
                                            }
                                        }
                                        else
                                        {
                                            log.Error("Empty result from server for session code");
                                            Thread.Sleep(10000);
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Network-type failures route the unreachable-server status,
                                    // anything else the internal error status; both messages keep
                                    // the cached code and are followed by the wait.
                                    if (e is ProtocolException || e is WebException || e is EndpointNotFoundException || e is CommunicationException || e is SocketException)
                                    {
                                        log.Debug("Unable to reach server for a session code - will try again", e);
                                        ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new SessionCodeMessage() { SessionCode = this.mobileSettings.SessionCode, Status = DomainStrings.UnableToReachSessionCodeServer, IsUseful = IsSessionCodeUseful });
                                    }
                                    else
                                    {
                                        log.Error("Error while downloading session code", e);
                                        ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new SessionCodeMessage() { SessionCode = this.mobileSettings.SessionCode, Status = DomainStrings.InternalErrorSessionCodeServer, IsUseful = IsSessionCodeUseful });
                                    }
                                    Thread.Sleep(10000);
                                }
                            }

                            log.Debug("Finished downloading session code");
                        });
                        downloadSessionCodeThread.Name = "Download Session Code";
                        // As a background thread it does not keep the process alive on exit while
                        // still retrying.
                        downloadSessionCodeThread.IsBackground = true;
                        downloadSessionCodeThread.Start();
                    }
                }
            }
        }


    }
}
