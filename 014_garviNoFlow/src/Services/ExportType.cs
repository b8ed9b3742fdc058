/*
 * Names the two export formats, HTML and Excel, numbered from 1.
 */
namespace garviNo.Flow.Services
{
    public enum ExportType
    {
        HTML = 1,
        EXCEL = 2
    }
}
