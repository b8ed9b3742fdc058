namespace garviNo.Cornerstone.Services.ServiceModel
{
    /// <summary>
    /// The XML namespaces of the service model's data contracts.
    /// </summary>
    public static class CornerstoneServices
    {
        public const string ServiceModelNamespace = "http://schemas.garvino.com/cornerstone/servicemodel";
        public const string StarfishServiceModelNamespace = "http://schemas.garvino.com/starfish/starfishservicecore";
    }
}
