/*
 * Column used to order students, with explicit values StudentId 0 and Surname 1.
 */
namespace FlowDomain
{
    public enum OrderColumnType
    {
        StudentId = 0,
        Surname = 1
    }
}
