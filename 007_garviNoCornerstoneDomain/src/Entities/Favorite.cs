/*
 * Represents one entry on a favorites page: a file path or web address with a label, an icon and a
 * slot number in its page. Setting FilePath recomputes Icon from the path's extension, and
 * GenerateLabelIfNeeded fills an empty label from the path, cut to 30 characters. The nested Rules
 * singleton supplies validation. On save it runs the label fill, and per property it requires a
 * file path and a label of 1 to 30 characters. IsFilePathValid returns a stored flag on the client
 * and checks the current path on every read elsewhere.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Domain.Entities
{
    public class Favorite : Entity, IFavorite
    {
        #region Constructors

        public Favorite()
        {
            // Starts outside the 0-based slot range that FavoritePage hands out. As a result, a
            // new favorite blocks no slot index until a real sequence number is assigned.
            sequenceOrder = -1;
        }

        #endregion

        #region Properties

        private int sequenceOrder;

        private FavoriteIcon icon;
        private string label;
        private string filePath;
        private IFavoritePage favoritePage;
        private bool isFilePathValid;
        private static Dictionary<string, int> fileExtensionsToType;

        public virtual IFavoritePage FavoritePage { get { return favoritePage; } set { SetProperty("FavoritePage", ref favoritePage, value); } }
        public virtual int SequenceOrder { get { return sequenceOrder; } set { SetProperty("SequenceOrder", ref sequenceOrder, value); } }
        public virtual FavoriteIcon Icon { get { return icon; } set { SetProperty("Icon", ref icon, value); } }
        public virtual string Label { get { return label; } set { SetProperty("Label", ref label, value); } }

        public virtual string FilePath
        {
            get { return filePath; }
            set
            {
                // The icon is recomputed only for a non-null path, so assigning null leaves the
                // previous Icon in place. Because this setter overwrites Icon, an icon assigned
                // before FilePath is lost. Assign Icon after FilePath to keep a chosen one.
                SetProperty("FilePath", ref filePath, value);
                if (FilePath != null)
                {
                    SetIcon();
                }
            }
        }

        /// <summary>
        /// Shared by the truncation in GenerateLabelIfNeeded and the Label length rule in Rules, so
        /// changing it moves both limits together. This keeps every generated label within the
        /// rule.
        /// </summary>
        private static int MAX_FAVORITE_LABEL_LENGTH = 30;

        public virtual void GenerateLabelIfNeeded()
        {
            // IsNullOrEmpty runs first, so Trim is never called on null. A label made only of
            // spaces passes the second test and is replaced like an empty one.
            if (string.IsNullOrEmpty(Label) || Label.Trim().Length == 0)
            {
                // With no path there is nothing to build a label from, so the label stays empty.
                if (!string.IsNullOrEmpty(FilePath))
                {
                    // The lowercased prefix test sends any address starting with http, including
                    // https, to the web branch below.
                    if (!FilePath.ToLower().StartsWith("http"))
                    {
                        string tempLabel = FilePath;
                        // Accepts either separator, so both backslash and slash paths work. For
                        // example, C:\docs\Report.pdf yields Report.pdf. If no separator is found
                        // (-1), the whole path is kept.
                        int i = tempLabel.LastIndexOfAny(new char[] {'\\', '/'});

                        if (i != -1)
                        {
                            tempLabel = tempLabel.Substring(i + 1);
                        }

                        // File names keep their first 30 characters, so an overlong name loses its
                        // end, extension included.
                        if (tempLabel.Length > MAX_FAVORITE_LABEL_LENGTH)
                        {
                            Label = tempLabel.Substring(0, MAX_FAVORITE_LABEL_LENGTH);
                        }
                        else
                        {
                            Label = tempLabel;
                        }
                    }
                    else
                    {
                        // Web addresses keep their last 30 characters instead. A 45-character
                        // address drops its first 15 characters.
                        if (FilePath.Length > MAX_FAVORITE_LABEL_LENGTH)
                        {
                            Label = FilePath.Substring(FilePath.Length - MAX_FAVORITE_LABEL_LENGTH);
                        }
                        else
                        {
                            Label = FilePath;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes everything from the last dot in the whole path to its end, lowercased, as the
        /// extension. For example, C:\docs\Report.PDF yields .pdf and the Text icon. The dot is
        /// searched in the full path, so a dot only in a folder name produces an extension that
        /// contains a separator. That extension matches no case and lands in the default branch.
        /// Every branch assigns Icon, so any earlier icon is always replaced.
        /// </summary>
        private void SetIcon()
        {
            int lastIndexOfDot = FilePath.LastIndexOf(".");
            string ext = string.Empty;

            // Without a dot, ext stays empty, which matches no case and goes to the default
            // branch.
            if (lastIndexOfDot >= 0)
            {
                ext = FilePath.Substring(lastIndexOfDot).ToLower();
            }

            switch (ext)
            {
                case ".doc":
                case ".docx":
                case ".log":
                case ".txt":
                case ".pdf":
                case ".rtf":
                    Icon = FavoriteIcon.Text;
                    break;
                case ".ppt":
                case ".pptx":
                case ".swf":
                    Icon = FavoriteIcon.Presentation;
                    break;
                case ".jpg":
                case ".tif":
                case ".gif":
                case ".bmp":
                case ".png":
                    Icon = FavoriteIcon.Image;
                    break;
                case ".mpg":
                case ".mov":
                case ".avi":
                case ".wmv":
                Icon = FavoriteIcon.Video; break;
                case ".xls":
                case ".xlsx":
                case ".csv":
                    Icon = FavoriteIcon.Spreadsheet;
                    break;
                case ".exe":
                case ".app":
                    Icon = FavoriteIcon.Application;
                    break;
                case ".tst":
                case ".bnk":
                    Icon = FavoriteIcon.ExamView;
                    break;
                case ".gwb":
                    Icon = FavoriteIcon.WorkSpace;
                    break;
                case ".url":
                    Icon = FavoriteIcon.WebLink;
                    break;
                default:
                    // Unknown or missing extensions are split by FileUtility.IsFilePath. A path it
                    // accepts gets OtherFiles, and anything else gets WebLink.
                    if (FileUtility.IsFilePath(FilePath)) // Assume it's a file
                    {
                        Icon = FavoriteIcon.OtherFiles;
                    }
                    else // Assume it's a web link
                    {
                        Icon = FavoriteIcon.WebLink;
                    }
                    break;
            }
        }

        /// <summary>
        /// This property is cached on the Client. This property is not cached on the server - it's always directly
        /// checked against current state.
        /// </summary>
        public virtual bool IsFilePathValid
        {
            get
            {
                // The setter stores the flag in every mode, but only client reads return it, and
                // only as fresh as its last assignment. Other reads ignore the stored flag and ask
                // FileUtility about the current FilePath each time.
                if (ApplicationContainer.Instance.IsClient)
                {
                    return isFilePathValid;
                }
                else
                {
                    return FileUtility.IsFilePathValid(FilePath);
                }
            }
            set { SetProperty("IsFilePathValid", ref isFilePathValid, value); }
        }

        #endregion

        protected override IEntityValidator GetEntityValidator()
        {
            // Every Favorite shares the one static Rules object as its validator.
            return Rules.Instance;
        }

        /// <summary>
        /// The private constructor and the static readonly field make Instance the only Rules
        /// object, created when the type is initialized.
        /// </summary>
        public class Rules : EntityValidator
        {
            Rules()
            {}

            private static readonly Rules instance = new Rules();
            public static Rules Instance
            {
                get { return instance; }
            }

            public override IValidationRuleSet GetSaveRules()
            {
                // The save rule set holds only ValidateLabel, so a save fills an empty label from
                // the path.
                var ruleSet = CreateValidationRuleSet<IFavorite>(ValidateLabel);
                return ruleSet;
            }

            /// <summary>
            /// The Label bounds are 1 and MAX_FAVORITE_LABEL_LENGTH, the same 30 that
            /// GenerateLabelIfNeeded cuts to, so a generated label never exceeds the upper bound.
            /// </summary>
            public override Dictionary<string, IValidationRuleSet> GetPropertyRules()
            {
                // All rules have already been tested by the call to CreateValidationRuleSet.  No need to test them again later.
                return new Dictionary<string, IValidationRuleSet>()
                       {
                           {"FilePath", CreateValidationRuleSet<IFavorite>(FilePathRequired)},
                           {"Label", CreateValidationRuleSet<IFavorite>(GetPropertyLengthUntrimmedRule<IFavorite>("Label", DomainStrings.FavoriteValidationRuleName, 1, MAX_FAVORITE_LABEL_LENGTH))}
                       };
            }

            public static IValidationRule<IFavorite> FavoritePageRequired
            {
                get
                {
                    // A missing page fails the rule. In UserInterface data entry mode the failure
                    // throws ArgumentException instead of returning false.
                    return new ValidationRule<IFavorite>("FavoritePage", "Favorite Page is required.", delegate(IFavorite favorite)
                    {
                        bool valid = true;

                        if (favorite.FavoritePage == null)
                        {
                            valid = false;

                            if (Entity.CurrentDataEntryMode == DataEntryMode.UserInterface)
                            {
                                throw new ArgumentException("Favorite must have a favorite page id that matches an existing favorite page.");
                            }
                        }

                        return valid;
                    });
                }
            }

            public static IValidationRule<IFavorite> ValidateLabel
            {
                get
                {
                    // The rule is a hook rather than a check: it never fails, and its only effect
                    // is filling an empty label.
                    return new ValidationRule<IFavorite>("FillLabel", "Fill label", delegate(IFavorite favorite)
                        {
                            // Note: This return value is meaningless because the call to GenerateLabelIfNeeded will trigger
                            // a property changed event if the label value changes from empty, which'll ensure the property
                            // gets tested.  We don't need to have Label tested here, because this validation rule set is only
                            // tested during explicit save calls in which the Label rule is already tested.
                            favorite.GenerateLabelIfNeeded();
                            return true;
                        });
                }
            }

            public static IValidationRule<IFavorite> FilePathRequired
            {
                get
                {
                    // Null and empty paths fail, while a path of only spaces passes. In
                    // UserInterface mode the failure throws ArgumentException carrying the same
                    // DomainStrings message as the rule.
                    return new ValidationRule<IFavorite>("FilePath", DomainStrings.FavoriteEntityValidationRuleFilePathRequired, delegate(IFavorite favorite)
                                                                                                                {
                                                                                                                    bool valid = true;

                                                                                                                    if (String.IsNullOrEmpty(favorite.FilePath))
                                                                                                                    {
                                                                                                                        valid = false;

                                                                                                                        if (Entity.CurrentDataEntryMode == DataEntryMode.UserInterface)
                                                                                                                        {
                                                                                                                            throw new ArgumentException(DomainStrings.FavoriteEntityValidationRuleFilePathRequired);
                                                                                                                        }
                                                                                                                    }

                                                                                                                    return valid;
                                                                                                                }
                                   );
                }
            }
        }
    }
}
