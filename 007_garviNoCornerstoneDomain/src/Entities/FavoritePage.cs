/*
 * Represents a named page of at most eight favorites, each placed in a slot numbered 0 through 7
 * by its SequenceOrder. AddFavorite and RemoveFavorite set or clear the favorite's FavoritePage as
 * they change the set. Free slots come from removing the sequence numbers in use from the full
 * range. During schema generation, CreatePages saves four default pages, then
 * CreateDefaultFavorites adds three web-link favorites to the first one through repositories from
 * ApplicationContainer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Domain.Entities
{
    public class FavoritePage : Entity, IFavoritePage
    {
        /// <summary>
        /// IsFull, GetAvailableFavoriteSlotIndexes and GetMaximumNumberOfFavoritesPerPage all read
        /// this value, and slot indexes run from 0 to one less than it.
        /// </summary>
        private const int MaximumNumberOfFavoritesPerPage = 8;

        #region Constructors

        public FavoritePage()
        {
            // Starts with an empty HashSet so Count and Add work on a new page. The setter can
            // swap in another ISet.
            Favorites = new HashSet<IFavorite>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Resolved once, when the type is first initialized, so ILogManager must be resolvable
        /// from ApplicationContainer before FavoritePage is first used.
        /// </summary>
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(FavoritePage));

        private string pageName;

        public virtual string PageName { get { return pageName; } set { SetProperty("PageName", ref pageName, value); } }

        /// <summary>
        /// This method keeps the favorite collection in sync and is the recommended method to use for adding a favorite.
        /// </summary>
        /// <param name="favorite"></param>
        public virtual void AddFavorite(IFavorite favorite)
        {
            // The back-reference is set even when the set already holds this favorite, since
            // adding a duplicate to a set changes nothing.
            favorite.FavoritePage = this;
            Favorites.Add(favorite);
        }

        /// <summary>
        /// This method keeps the favorite collection in sync and is the recommended method to use for removing a favorite.
        /// </summary>
        /// <param name="favorite"></param>
        public virtual void RemoveFavorite(IFavorite favorite)
        {
            favorite.FavoritePage = null;
            Favorites.Remove(favorite);
        }

        public virtual ISet<IFavorite> Favorites { get; set; }

        /// <summary>
        /// Returns remaining favorite slot index values in ascending order if a favorite slot is available, or null
        /// if there is no remaining favorite slot available.
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<int> GetAvailableFavoriteSlotIndexes()
        {
            // Example: favorites at slots 0, 2 and 5 give 1, 3, 4, 6, 7. With eight or more
            // favorites the result stays null rather than empty, so callers must check for null.
            IEnumerable<int> availableSlots = null;
            var allSlotIndexValues = Enumerable.Range(0, MaximumNumberOfFavoritesPerPage).ToArray();
            // A favorite at -1 adds to the count but blocks no index. Two favorites sharing a slot
            // block that index once, since Except works on distinct values.
            var usedSlotIndexValues = Favorites.OrderBy(f => f.SequenceOrder).Select(f => f.SequenceOrder).ToArray();

            if (Favorites.Count < MaximumNumberOfFavoritesPerPage)
            {
                availableSlots = allSlotIndexValues.Except(usedSlotIndexValues).ToArray();
            }

            return availableSlots;
        }

        public virtual int GetMaximumNumberOfFavoritesPerPage()
        {
            return MaximumNumberOfFavoritesPerPage;
        }

        public virtual bool IsFull
        {
            // The test uses >= so a page holding more than eight favorites still reports full.
            get { return Favorites.Count >= MaximumNumberOfFavoritesPerPage; }
        }

        #endregion

        [SchemaGenerationMethod(Order = 25)]
        public static void CreatePages(IPersistenceSession session)
        {
            // Page names come from DomainStrings.FavoritePageEntityDefaultName formatted with i
            // from 1 to 4. Each page is saved before CreateDefaultFavorites reads them all back.
            for (int i = 1; i <= 4; i++)
            {
                IFavoritePage favoritePage = ApplicationContainer.Instance.ResolveConcrete<IFavoritePageRepository>().Create();
                favoritePage.PageName = string.Format(DomainStrings.FavoritePageEntityDefaultName, i);
                ApplicationContainer.Instance.ResolveConcrete<IFavoritePageRepository>().Save(favoritePage);
            }
            CreateDefaultFavorites();
        }

        private static void CreateDefaultFavorites()
        {
            var pages = ApplicationContainer.Instance.ResolveConcrete<IFavoritePageRepository>().GetAll();
            foreach (var favoritePage in pages)
            {
                // The first page is found by matching its name against the same format with index
                // 1. A page named otherwise gets no defaults.
                if (favoritePage.PageName == string.Format(DomainStrings.FavoritePageEntityDefaultName, 1))
                {
                    log.Info("Creating default favorites Thread name [" + Thread.CurrentThread.Name + "] UICulture [" + Thread.CurrentThread.CurrentUICulture +"] Culture [" + Thread.CurrentThread.CurrentCulture +"]");
                    CreateFavorite(0, DomainStrings.DefaultFavoriteGarvinoWeb, FavoriteIcon.WebLink, @"http://www.vendor.example/", favoritePage);
                    CreateFavorite(1, DomainStrings.DefaultFavoriteTutorials, FavoriteIcon.WebLink, @"http://www.vendor.example/mobi-favorites/insight-360/tutorials/", favoritePage);
                    CreateFavorite(2, DomainStrings.DefaultFavoriteExamples, FavoriteIcon.WebLink, @"http://www.vendor.example/insight360/Samples-Examples", favoritePage);
                 
                    
                    ApplicationContainer.Instance.ResolveConcrete<IFavoritePageRepository>().Save(favoritePage);
                }
            }
        }

        private static void CreateFavorite(int seqNum, string label, FavoriteIcon icon, string path, IFavoritePage favoritePage)
        {
            var favorite = ApplicationContainer.Instance.ResolveConcrete<IFavoriteRepository>().Create();
            favorite.SequenceOrder = seqNum;
            favorite.Label = label;
            favorite.Icon = icon;
            // This setter recomputes Icon from the path, so the icon assigned just above is
            // replaced by the one derived from the path.
            favorite.FilePath = path;
            favorite.FavoritePage = favoritePage;
            // Links both sides directly, the same as AddFavorite, before saving the favorite.
            favoritePage.Favorites.Add(favorite);
            ApplicationContainer.Instance.ResolveConcrete<IFavoriteRepository>().Save(favorite);
        }

        protected override IEntityValidator GetEntityValidator()
        {
            return Rules.Instance;
        }

        public class Rules : EntityValidator
        {
            Rules()
            { }

            private static readonly Rules instance = new Rules();
            public static Rules Instance
            {
                get { return instance; }
            }

            public override Dictionary<string, IValidationRuleSet> GetPropertyRules()
            {
                return new Dictionary<string, IValidationRuleSet>()
                       {
                           {"PageName", CreateValidationRuleSet<IFavoritePage>(GetPropertyLengthRule<IFavoritePage>("PageName", "Page Name", 1, 20))},
                       };
            }
        }
    }
}
