/*
 * Pairs an identifier string with a value string.
 */
namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IFixedChoice
    {
        string Identifier { get; set; }
        string Value { get; set; }
    }
}
