using System;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// Identifies a method that sets up initial data for the persistence layer
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ApplicationInitializationMethod : System.Attribute
    {
    }
}
