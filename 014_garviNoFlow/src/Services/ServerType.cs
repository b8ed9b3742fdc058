/*
 * Names the two server kinds the code distinguishes, numbered from 1.
 */
namespace garviNo.Flow.Services
{
    public enum ServerType
    {
        Moodle = 1,
        Blackboard = 2
    }
}
