/*
 * Category of a notification; System is 0 and thus the default value.
 */
namespace FlowDomain
{
    public enum NotificationType
    {
        System,
        vPad,
        RaiseHand,
        Others,
        NewVersionAviable
    }
}
