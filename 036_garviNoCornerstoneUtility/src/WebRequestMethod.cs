/*
 * Lists the two HTTP methods a web request handler can choose from.
 */
namespace garviNo.Cornerstone.Utility
{
    public enum WebRequestMethod
    {
        GET,  // 0
        POST  // 1
    }
}
