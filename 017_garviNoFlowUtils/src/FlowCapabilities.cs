namespace garviNo.FlowUtils
{
    /// <summary>
    /// Values returned by the capability queries of the import, print and Office services.
    /// </summary>
    public enum FlowCapabilities
    {
        ImportFromPPT,
        Print,
        Preview, //only MAC
        SetForegroudWidowActiveAplication,
        DisableOfficeSecurityAdvise, // Only Windows.
        GetValueOfficeSecurityAdvise // Only Windows.
    }
}
