/*
 * Defines the favorite contract and the icon kinds. Favorite chooses an icon from the path's
 * extension.
 */
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// When an extension matches none of its listed cases, Favorite falls back to WebLink or
    /// OtherFiles.
    /// </summary>
    public enum FavoriteIcon
    {
        Text,
        Presentation,
        WebLink,
        Spreadsheet,
        Image,
        Video,
        Application,
        ExamView,
        WorkSpace,
        OtherFiles
    }

    public interface IFavorite : IEntity
    {
        #region Properties

        int SequenceOrder { get; set; }

        FavoriteIcon Icon { get; set; }

        string Label { get; set; }

        string FilePath { get; set; }

        IFavoritePage FavoritePage { get; set; }

        bool IsFilePathValid { get; set; }

        #endregion

        void GenerateLabelIfNeeded();
    }
}
