/*
 * The licensed product; Flow is the only member and thus the default, 0.
 */
namespace FlowDomain
{
    public enum LicenseProduct
    {
        Flow,
    }
}
