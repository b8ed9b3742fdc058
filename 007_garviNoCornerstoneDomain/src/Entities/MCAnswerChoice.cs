/*
 * A to F are pinned to 0 to 5, matching the first six members of ResponseFixedChoice.
 */
namespace garviNo.Cornerstone.Domain.Entities
{
    public enum MCAnswerChoice
    {
        A = 0,
        B = 1,

        C = 2,

        D = 3, 

        E = 4, 

        F = 5,
    }
}
