/*
 * Loads the teacher's favorite pages from the teaching service, converts them into device favorite
 * entries and shows them on the view either one non-empty page at a time or all at once, and opens
 * a chosen favorite. Opening goes through the ExamView reader for ExamView favorites, asking first
 * when another ExamView file is already loaded, and through FileUtility for the rest; each open is
 * recorded in the usage log. Activate registers four message router handlers for device requests,
 * button clicks, open requests and change notices, and Deactivate (also run by Dispose) removes
 * them. The instance fields carry the last fetched page list, the favorites of the last shown page
 * and its one-based number between these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop.SRS;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;
using garviNo.Starfish.Services.ServiceModel;
using garviNo.Starfish.UsageReporting;
using Lightwave.Core;
using Lightwave.Core.Presenters;
using SteamPunkMessaging;

namespace garviNo.Desktop
{
    public class DesktopFavoritesPresenter : FavoritesPresenterBase
    {
        /// <summary>
        /// These static loggers and the usage repository are resolved from the container once, when
        /// the type is first initialized, so the container must already hold these registrations by
        /// then.
        /// </summary>
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DesktopFavoritesPresenter));
        private static readonly IUsageLog usageLog = ApplicationContainer.Instance.ResolveConcrete<IUsageLog>();
        private static readonly Cornerstone.Domain.Repositories.IUsageRepository usageRepository = ApplicationContainer.Instance.ResolveConcrete<Cornerstone.Domain.Repositories.IUsageRepository>();
        /// <summary>
        /// One-based number of the page last shown; FindNext/FindPrevious turn it back into a
        /// zero-based index.
        /// </summary>
        private int pageNumber;

        /// <summary>
        /// Favorites of the page last shown by GetFavoritesPage; button-based opens look up
        /// sequence orders only in this list, so it must be filled before a favorite button is
        /// handled.
        /// </summary>
        private List<FavoriteDTO> favorites;
        /// <summary>
        /// Page list from the most recent service call; PageUp and PageDown read its count, so a
        /// page load must have happened before either is called.
        /// </summary>
        private FavoritePageListServiceResult favoritePages;

        public DesktopFavoritesPresenter(Lightwave.Core.Views.IFavoritesView view, IDeviceTransceiver deviceMessenger)
            : base(view, deviceMessenger)
        {
            pageNumber = 1;
        }

        public override void GetFavorites(bool getAll)
        {
            log.Debug("getAll [" + getAll + "]");
            if (getAll)
            {
                GetAllFavorites();
            }
            else
            {
                // Starts at page 1 searching forward, so the first non-empty page is shown.
                GetFavoritesPage(1, true);
            }
        }

        public override void PageUp()
        {
            // At the first page, paging up wraps to the last page and searches backward from
            // there.
            if (pageNumber > 1)
            {
                GetFavoritesPage(--pageNumber, false);
            }
            else
            {
                GetFavoritesPage(favoritePages.FavoritePages.Count, false);
            }
        }

        public override void PageDown()
        {
            // Past the last page, paging down wraps to page 1 and searches forward.
            if (pageNumber < favoritePages.FavoritePages.Count)
            {
                GetFavoritesPage(++pageNumber, true);
            }
            else
            {
                GetFavoritesPage(1, true);
            }
        }

        /// <summary>
        /// requestedPage is one-based on entry and becomes a zero-based index after the search. If
        /// no page has favorites, an empty list and page number and count of 0 go to the view, and
        /// favorites and pageNumber keep their old values.
        /// </summary>
        private void GetFavoritesPage(int requestedPage, bool searchDown)
        {
            var favsToSendToDevice = new List<FavoritesDeviceMessage.Favorite>();
            FavoritePageDTO favoritePage = null;
            NavigationInfo info = new NavigationInfo();

            // Get first favorite favoritePages page in display order that contains favorites
            favoritePages = ApplicationContainer.Instance.ResolveConcrete<ITeachingService>().GetFavoritePages();

            // Example with favorite counts [0, 3, 0, 2] and requestedPage 3 searching down: index
            // 2 is empty, so index 3 is chosen, pageNumber becomes 4 and the view shows page 2 of
            // 2.
            requestedPage = searchDown ? FindNextPageWithFavorites(requestedPage) : FindPreviousPageWithFavorites(requestedPage);
            // The Count check guards ElementAt, because the search returns -1 both when the list
            // is empty and when every page is empty.
            if (favoritePages.FavoritePages.Count > 0 && requestedPage > -1)
            {
                favoritePage = favoritePages.FavoritePages.ElementAt(requestedPage);
                log.Debug("Getting favorite page index: " + requestedPage + " Page name: " + favoritePage.PageName);

                // IsBrokenLink is set from the file path check on this path only; GetAllFavorites
                // does not set it.
                favsToSendToDevice = favoritePage.Favorites.Select(favorite =>
                                                                   new FavoritesDeviceMessage.Favorite
                                                                       {
                                                                           Id = favorite.Id,
                                                                           SequenceOrder = favorite.SequenceOrder,
                                                                           Icon = (int)favorite.Icon,
                                                                           Label = favorite.Label,
                                                                           PageTitle = favoritePage.PageName,
                                                                           IsBrokenLink = (!favorite.IsFilePathValid)
                                                                       }).ToList();

                favorites = favoritePage.Favorites;
                pageNumber = requestedPage + 1;
                info = GetNavigationInfo(requestedPage);
            }

            if (View != null)
            {
                // Hack as the device still requests each page even when it requested to get all favorites
                if (View.RequestIndividualPages)
                {
                    View.ShowFavorites(favsToSendToDevice, info.DisplayedPageNumber, info.DisplayedPageCount);
                }
                else
                {
                    // This routes through GetFavorites(true), which fetches the page list again
                    // and sends every favorite instead of the single page built above.
                    GetFavorites(true);
                }
            }
        }

        /// <summary>
        /// Page position as seen by the user, counting only pages that hold favorites.
        /// </summary>
        private struct NavigationInfo
        {
            public int DisplayedPageCount { get; set; }
            public int DisplayedPageNumber { get; set; }
        }

        /// <summary>
        /// Converts the one-based page to a zero-based index (0 stays 0), searches forward to the
        /// end, then wraps from index 0 up to but not including the start. Returns -1 when no page
        /// has favorites. Example with counts [0, 3, 0, 2]: requestedPage 1 gives index 0, which is
        /// empty, so 1 is returned.
        /// </summary>
        private int FindNextPageWithFavorites(int requestedPage)
        {
            if (requestedPage > 0)
            {
                --requestedPage;
            }
            for (int i = requestedPage; i < favoritePages.FavoritePages.Count; ++i)
            {
                if (favoritePages.FavoritePages.ElementAt(i).Favorites.Count > 0)
                {
                    return i;
                }
            }

            // Math.Min keeps the wrap-around loop inside the list when the start index is past its
            // end.
            for (int i = 0; i < Math.Min(requestedPage, favoritePages.FavoritePages.Count); i++)
            {
                if (favoritePages.FavoritePages.ElementAt(i).Favorites.Count > 0)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Converts the one-based page to a zero-based index, searches backward to index 0, then
        /// wraps from the last index downward. Example with counts [0, 3, 0, 2] and requestedPage
        /// 1: index 0 is empty, the first loop ends, and the second loop returns 3.
        /// </summary>
        private int FindPreviousPageWithFavorites(int requestedPage)
        {
            --requestedPage;
            // Math.Min clamps a start beyond the list to its last index; a start of -1 skips this
            // loop so only the wrap-around loop runs.
            for (int i = Math.Min(requestedPage, favoritePages.FavoritePages.Count - 1); i > -1; --i)
            {
                if (favoritePages.FavoritePages.ElementAt(i).Favorites.Count > 0)
                {
                    return i;
                }
            }

            for (int i = favoritePages.FavoritePages.Count - 1; i > -1; i--)
            {
                if (favoritePages.FavoritePages.ElementAt(i).Favorites.Count > 0)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Ranks the zero-based index among the non-empty pages. With counts [0, 3, 0, 2] and index
        /// 3, two non-empty pages are counted, index 3 is the second, so the result is page 2 of 2.
        /// An index that points at an empty page leaves DisplayedPageNumber at 0.
        /// </summary>
        private NavigationInfo GetNavigationInfo(int requestedPage)
        {
            int pageCount = 0;
            NavigationInfo info = new NavigationInfo();
            for (int i = 0; i < favoritePages.FavoritePages.Count(); ++i)
            {

                if (favoritePages.FavoritePages.ElementAt(i).Favorites.Count > 0)
                {
                    pageCount++;
                    if (i == requestedPage)
                    {
                        info.DisplayedPageNumber = pageCount;
                    }
                }
            }

            info.DisplayedPageCount = pageCount;

            return info;
        }

        /// <summary>
        /// Flattens the favorites of every page in list order into one list and sends it with page
        /// number 0 and the count of non-empty pages. It does not update favorites or pageNumber,
        /// so later button opens still use the last single page that was loaded.
        /// </summary>
        private void GetAllFavorites()
        {
            var favsToSendToDevice = new List<FavoritesDeviceMessage.Favorite>();

            int currentPageCount = 0;
            favoritePages = ApplicationContainer.Instance.ResolveConcrete<ITeachingService>().GetFavoritePages();



            foreach (var favPage in favoritePages.FavoritePages)
            {
                if (favPage.Favorites.Count > 0)
                {
                    ++currentPageCount;
                }

                foreach (var favorite in favPage.Favorites)
                {
                    favsToSendToDevice.Add(new FavoritesDeviceMessage.Favorite { Id = favorite.Id, Icon = (int)favorite.Icon, SequenceOrder = favorite.SequenceOrder, Label = favorite.Label, PageTitle = favPage.PageName });
                }
            }

            if (View != null)
            {
                View.ShowFavorites(favsToSendToDevice, 0, currentPageCount);
            }
        }

        /// <summary>
        /// The looked-up favorite goes to the static overload, which does nothing when it is null.
        /// </summary>
        public override void OpenFavorite(Guid favoriteId)
        {
            log.Debug("opening favorite by id [" + favoriteId + "]");
            var service = ApplicationContainer.Instance.ResolveConcrete<ITeachingService>();
            FavoriteDTO favorite = service.GetFavoriteById(favoriteId);
            OpenFavorite(favorite);
        }

        /// <summary>
        /// Opens every favorite on the current page whose SequenceOrder equals the mapped button
        /// number, so no match opens nothing and duplicates each open.
        /// </summary>
        public override void OpenFavorite(FavoritesButtonId buttonId)
        {
            int favoriteNumber = MapFavorite(buttonId);
            log.Debug("Handling request to open favorite with buttonId: " + buttonId);

            var array = favorites.Where(favorite => favorite.SequenceOrder == favoriteNumber);

            foreach (var favorite in array)
            {
                OpenFavorite(favorite);
            }

        }

        public static void OpenFavorite(FavoriteDTO favorite)
        {
            if (favorite != null)
            {
                try
                {
                    log.Debug("favorite path: " + favorite.FilePath);
                    // ExamView favorites go through the reader manager; every other icon is opened
                    // with FileUtility.
                    if (favorite.Icon == FavoriteIcon.ExamView)
                    {
                        var exrm = ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>();
                        // When a file is already loaded, the user is asked before it is replaced;
                        // the message text is formatted with the new file name first and the
                        // current file name second.
                        if (exrm.ExamViewFileLoaded)
                        {
                            var currentFile = ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().CurrentContentFileName;
                            var openingFile = System.IO.Path.GetFileName(favorite.FilePath);

                            var promptMessage = new GeneralPurposeErrorMessage() {
                                Title = Cornerstone.Domain.DomainStrings.DesktopWarning,
                                ErrorMessage = String.Format(Cornerstone.Domain.DomainStrings.OpenFavoriteMessage, openingFile, currentFile),
                                FirstButtonText =  Cornerstone.Domain.DomainStrings.DesktopYes,
                                FirstButtonHandler = () =>
                                {
                                    log.Debug("Message read and yes button tapped.");

                                    // The yes path hides the reader window, closes the current
                                    // file, ends a running question, opens the new file and
                                    // switches to the main annotation view, in that order. Each
                                    // handler returns true.
                                    var windowManager = ApplicationContainer.Instance.ResolveConcrete<RIAWindowManagerBase>();
                                    windowManager.HideWindow(RIAWindow.ExamViewReader);

                                    var examViewReaderManager = ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>();
                                    examViewReaderManager.Close();

                                    var ssc = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
                                    if (ssc.IsQuestionStarted)
                                    {
                                        ssc.EndQuestion();
                                    }

                                    examViewReaderManager.OpenFile(favorite.FilePath);

                                    ReturnToDesktopView();

                                    return true;
                                },
                                SecondButtonText = Cornerstone.Domain.DomainStrings.DesktopNo,
                                SecondButtonHandler = () =>
                                {
                                    log.Debug("Message read and no button tapped.");
                                    ReturnToDesktopView();
                                    return true;
                                }
                            };


                            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(promptMessage);
                        }
                        else
                        {
                            ReturnToDesktopView();
                            ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().OpenFile(favorite.FilePath);
                        }
                    }
                    else
                    {
                        FileUtility.OpenFile(favorite.FilePath);
                        ReturnToDesktopView();
                    }
                    // This usage entry is written after HandleMessage returns in the prompt
                    // branch, and after the open in the other two branches. The properties value
                    // has the form "[Icon] Id".
                    usageLog.Add(usageRepository.Create("SESSIONID", ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().CurrentTeachingSession.Id.ToString(), "FAVORITE_PROPERTIES", string.Format("[{0}] {1}", favorite.Icon.ToString(), favorite.Id.ToString())));
                }
                catch (Exception e)
                {
                    log.Debug("failed to open. Error: " + e);
                    // A bare throw rethrows the logged exception with its original stack trace.
                    throw;
                }
            }
        }

        /// <summary>
        /// Converts a favorites button to the zero-based sequence order used by the list lookup;
        /// any other id maps to 1, the same value as Favorites2.
        /// </summary>
        private static int MapFavorite(FavoritesButtonId buttonId)
        {
            switch (buttonId)
            {
                case FavoritesButtonId.Favorites1: return 0;
                case FavoritesButtonId.Favorites2: return 1;
                case FavoritesButtonId.Favorites3: return 2;
                case FavoritesButtonId.Favorites4: return 3;
                case FavoritesButtonId.Favorites5: return 4;
                case FavoritesButtonId.Favorites6: return 5;
                case FavoritesButtonId.Favorites7: return 6;
                case FavoritesButtonId.Favorites8: return 7;
                default: return 1;
            }
        }


        public override void Dispose()
        {
            // Deactivate runs first so the router handlers are removed before base disposal.
            Deactivate();
            base.Dispose();
        }

        /// <summary>
        /// Reloads from the current page searching forward, so if that page has become empty the
        /// next non-empty page is shown.
        /// </summary>
        private void HandleFavoritesChangedMessage(FavoritesChangedMessage msg)
        {
            GetFavoritesPage(pageNumber, true);
        }

        private void HandleRequestFavoritesMessage(RequestFavoritesDeviceMessage requestMsg)
        {
            // Only messages for this presenter's device are handled; the same check appears in the
            // open and button handlers.
            if (requestMsg.DeviceId == DeviceMessenger.DeviceId)
            {
                GetFavorites(requestMsg.RequestAll);
            }
        }

        private void HandleOpenFavoriteMessage(OpenFavoriteDeviceMessage openMsg)
        {
            if (openMsg.DeviceId == DeviceMessenger.DeviceId)
            {
                log.Debug("Handling opening of favorite");
                OpenFavorite(openMsg.FavoriteId);
            }
        }

        private void HandleButtonClickMessage(ButtonClickDeviceMessage buttonMsg)
        {
            // Only clicks on the favorites page are handled; PageUp and PageDown move between
            // pages, and every other button id is treated as a favorite button.
            if (buttonMsg.PageId == PageId.Favorites)
            {
                if (buttonMsg.DeviceId == DeviceMessenger.DeviceId)
                {
                    switch ((FavoritesButtonId) buttonMsg.ButtonId)
                    {
                        case FavoritesButtonId.PageUp:
                        {
                            log.Debug("Handling favorites page up : " + buttonMsg.ButtonId);
                            PageUp();
                            break;
                        }
                        case FavoritesButtonId.PageDown:
                        {
                            log.Debug("Handling favorites page down : " + buttonMsg.ButtonId);
                            PageDown();
                            break;
                        }
                        default:
                        {
                            OpenFavorite((FavoritesButtonId) buttonMsg.ButtonId);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches to the main annotation view when a lesson zone presenter exists, and does
        /// nothing otherwise.
        /// </summary>
        private static void ReturnToDesktopView()
        {
            var presenterManager = ApplicationContainer.Instance.ResolveConcrete<Lightwave.Core.Presenters.IPresenterManager>();
            if (presenterManager.LessonZonePresenter != null)
            {
                presenterManager.LessonZonePresenter.SelectAnnotationView(AnnotationViews.Main);
            }
        }

        public override void Activate()
        {
            base.Activate();
            // Handlers are registered with the same method groups that Deactivate passes to
            // RemoveHandler.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<RequestFavoritesDeviceMessage>(HandleRequestFavoritesMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<ButtonClickDeviceMessage>(HandleButtonClickMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<OpenFavoriteDeviceMessage>(HandleOpenFavoriteMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<FavoritesChangedMessage>(HandleFavoritesChangedMessage);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<RequestFavoritesDeviceMessage>(HandleRequestFavoritesMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<ButtonClickDeviceMessage>(HandleButtonClickMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<OpenFavoriteDeviceMessage>(HandleOpenFavoriteMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<FavoritesChangedMessage>(HandleFavoritesChangedMessage);
        }

    }
}
