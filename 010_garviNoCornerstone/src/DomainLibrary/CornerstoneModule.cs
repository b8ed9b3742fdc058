using System;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// Represents a licensable module within Cornerstone
    /// </summary>
    public class CornerstoneModule
    {
        public CornerstoneModule()
        {
            // A module counts as unlicensed until SetModuleLicensing marks it.
            IsLicensed = false;
        }

        /// <summary>
        /// Get or sets the LicensedModule for this module
        /// </summary>
        public LicensedModule Module { get; set; }

        /// <summary>
        /// Gets or sets the name of the module (For display purpose)
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the display for the Module (For display purposes)
        /// </summary>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Gets or sets on whether the module is licensed
        /// </summary>
        public Boolean IsLicensed { get; set; }
    }
}
