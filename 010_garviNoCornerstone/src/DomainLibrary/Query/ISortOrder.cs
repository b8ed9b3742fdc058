/*
 * One query sort key: the property name and its direction.
 */
namespace garviNo.Cornerstone.DomainLibrary.Query
{
    public interface ISortOrder
    {
        string SortPropertyName { get; set; }

        bool IsAscending { get; set; }
    } 
}
