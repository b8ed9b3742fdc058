/*
 * License state: Expired is -1 and Valid is 0, so a default value reads as Valid.
 */
namespace FlowDomain
{
    public enum LicenseStatus
    {
        Expired = -1,
        Valid
    }
}
