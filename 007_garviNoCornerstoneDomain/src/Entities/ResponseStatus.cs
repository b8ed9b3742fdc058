/*
 * Implicit values 0 to 3; default(ResponseStatus) is Correct.
 */
namespace garviNo.Cornerstone.Domain.Entities
{
    public enum ResponseStatus
    {
        Correct,
        PartiallyCorrect,
        Incorrect,
        NotAttempted
    }
}
