/*
 * Gives the class items per page and shows one page of a course list along with the page counts.
 */
using garviNo.Cornerstone.Services.ServiceModel;

namespace Lightwave.Core.Views
{
    public interface ISelectClassView
    {
        int SelectClassItemsPerPage();
        void ShowSelectClassesPage(CourseListServiceResult course, int currentPage, int totalPages);
    }
}
