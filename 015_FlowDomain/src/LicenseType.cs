/*
 * License tier: Unknown (-1), Normal (0), Premium (1), Trial (2); a default reads as Normal.
 */
namespace FlowDomain
{
    public enum LicenseType
    {
        Unknown = -1,
        Normal,
        Premium,
        Trial
    }
}
