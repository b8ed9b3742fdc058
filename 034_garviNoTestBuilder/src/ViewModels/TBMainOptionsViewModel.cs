/*
 * Backs the options popup in which the user picks the interface language. The constructor loads a
 * map from locale display names to indexes and selects the entry for the configured locale,
 * falling back to English. setNewLanguage records a choice. saveProperties persists it, switches
 * the thread cultures and broadcasts a ChangeLanguageMessage so localized view models reload their
 * texts. Both saveProperties and cancel close the popup through the parent, so SetParent must be
 * called first.
 */
using garviNo.Cornerstone.Domain;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBMainOptionsViewModel : TBViewModel
    {
        //locales
        private string twoLetterISOLanguageName = string.Empty;

        //parent
        private TBMainViewModel _parent;

        //options popup
        private bool _showOptionsPopup = false;
        /// <summary>
        /// Display name of the chosen locale, and a key of availableLocales.
        /// </summary>
        private string currentLanguage;
        /// <summary>
        /// Maps display names to indexes; each index keys LocalizationUtils.availableLocales to get
        /// a two-letter code.
        /// </summary>
        private Dictionary<string, int> availableLocales;

        private string textLanguage;
        private string textOk;
        private string textCancel;
        private string _textMainOptionsTitle;

        /// <summary>
        /// initLocales writes its fields directly, without change notifications.
        /// </summary>
        public TBMainOptionsViewModel()
        {
            availableLocales = LocalizationUtils.getAvailableLocales();
            initLocales();
        }

        public void SetParent(TBMainViewModel parent)
        {
            this._parent = parent;
        }

        public bool ShowOptionsPopup
        {
            get { return _showOptionsPopup; }
            set 
            { 
                SetProperty("ShowOptionsPopup", ref _showOptionsPopup, value);
                // Runs even when the value is unchanged, and dereferences the parent, so SetParent
                // must have run first.
                this._parent.UpdatePopupVisible();
            }
        }

        public string CurrentLanguage
        {
            get { return currentLanguage; }
            set { SetProperty("CurrentLanguage", ref currentLanguage, value); }
        }

        public IEnumerable<KeyValuePair<string, int>> AvailableLocales
        {
            get
            {
                lock (AvailableLocales)
                {
                    foreach (var availableLocale in availableLocales)
                    {
                        yield return availableLocale;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the display name to an index, then the index to a two-letter code. If a lookup
        /// fails, the catch leaves both fields unchanged. The change is raised either way, because
        /// currentLanguage is written directly and a bound selector must re-read it.
        /// </summary>
        public void setNewLanguage(string newLanguage)
        {
            try
            {
                this.twoLetterISOLanguageName = LocalizationUtils.availableLocales[this.availableLocales[newLanguage]];
                currentLanguage = newLanguage;
            }
            catch (Exception)
            {
            }

            RaisePropertyChanged("CurrentLanguage");
        }

        public void saveProperties()
        {
            // Turns the two-letter code back into a full culture name. It is saved and set as the
            // thread's UI and formatting culture before the message goes out, so handlers reload
            // texts under the new culture.
            string disambiguatedLanguage = LocalizationUtils.fromAmbiguougToDisambiguated[this.twoLetterISOLanguageName];
            TBGlobalConfig.setLocale(disambiguatedLanguage, false);

            Thread.CurrentThread.CurrentUICulture =
                new CultureInfo(disambiguatedLanguage);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(disambiguatedLanguage);

            messageRouter.HandleMessage(new ChangeLanguageMessage());

            ShowOptionsPopup = false;
        }

        public void cancel()
        {
            ShowOptionsPopup = false;
        }

        /// <summary>
        /// Resolves the starting selection as a chain of lookups: configured locale to code, code
        /// to index, and index to display name. If the first lookup fails or yields an empty code,
        /// "en" is used. A code with no index uses index 2. A missing display name uses "english
        /// (en)".
        /// </summary>
        private void initLocales()
        {

            currentLanguage = null;

            try
            {
                this.twoLetterISOLanguageName = LocalizationUtils.fromDisambiguatedToAmbiguous[TBGlobalConfig.getLocale()];
            }
            catch (Exception)
            {
                twoLetterISOLanguageName = "en";
            }
            if (string.IsNullOrEmpty(twoLetterISOLanguageName))
            {
                twoLetterISOLanguageName = "en";
            }

            int selectedLocaleInd = -1;
            foreach (var currentLocale in LocalizationUtils.availableLocales)
            {
                if (currentLocale.Value.CompareTo(twoLetterISOLanguageName) != 0)
                {
                    continue;
                }
                selectedLocaleInd = currentLocale.Key;
                break;
            }

            if (selectedLocaleInd < 0)
            {
                //english by default
                selectedLocaleInd = 2;
            }

            foreach (var availableLocale in availableLocales)
            {
                if (availableLocale.Value != selectedLocaleInd)
                {
                    continue;
                }

                currentLanguage = availableLocale.Key;
                break;
            }

            if (string.IsNullOrEmpty(currentLanguage))
            {
                currentLanguage = "english (en)";
            }
        }

        public string TextLanguage
        {
            get { return textLanguage; }
            set { SetProperty("TextLanguage", ref textLanguage, value); }
        }
        public string TextOk
        {
            get { return textOk; }
            set { SetProperty("TextOk", ref textOk, value); }
        }
        public string TextCancel
        {
            get { return textCancel; }
            set { SetProperty("TextCancel", ref textCancel, value); }
        }

        public string TextMainOptionsTitle
        {
            get { return _textMainOptionsTitle; }
            set { SetProperty("TextMainOptionsTitle", ref _textMainOptionsTitle, value);}
        }

        /* Localization methods */
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            this.ChangeStringsLocalization();
        }
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            TextLanguage = rm.GetString("main_options_language");
            TextOk = rm.GetString("main_options_button_ok");
            TextCancel = rm.GetString("main_options_button_cancel");
            TextMainOptionsTitle = rm.GetString("main_options_popup_title");
        }
    }
}
