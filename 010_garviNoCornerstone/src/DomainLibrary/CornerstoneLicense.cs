using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// CornerStoneLicences contains information about the modules that are licensed
    /// and the timeframe of the license. (Expiration date)
    /// </summary>
    public class CornerstoneLicense
    {
        /// <summary>
        /// The default expiry is the moment of construction, so a new license reports HasExpired
        /// almost at once until a real date is set.
        /// </summary>
        private DateTime licenseExpirationDate = DateTime.Now;
        /// <summary>
        /// Administration and API start as licensed, while every other module flag starts false.
        /// </summary>
        private Boolean administration = true;
        private Boolean api = true;

        public CornerstoneLicense()
        {
            CustomerId = String.Empty;
            SerialKey = String.Empty;
            // The default deployment is HE, so IsK12 is false until a K12 license is loaded.
            MLEDeployment = MLEMode.HE.ToString();
            InitializeModules();
        }

        /// <summary>
        /// This method intializes the Module object to show all potential values
        /// </summary>
        protected void InitializeModules()
        {
            // DisplayOrder starts at 1 and follows the order modules are added here.
            // LicensedModules sorts by it, so reordering these lines changes that output order.
            var displayOrderCounter = 1;
            Modules = new List<CornerstoneModule>();
            // Each LicensedModule value must appear here at most once, because SetModuleLicensing
            // uses SingleOrDefault and throws on a duplicate.
            Modules.Add(new CornerstoneModule() { Module = LicensedModule.Administration, Name = "Administration", DisplayOrder = displayOrderCounter++ });
            Modules.Add(new CornerstoneModule() { Module = LicensedModule.API, Name = "API", DisplayOrder = displayOrderCounter++ });
            Modules.Add(new CornerstoneModule() { Module = LicensedModule.ContentAndAssessmentDistribution, Name = "Content and Assessment Distribution", DisplayOrder = displayOrderCounter++ });
            Modules.Add(new CornerstoneModule() { Module = LicensedModule.ReportsAndAnalysis, Name = "Reporting and Analysis", DisplayOrder = displayOrderCounter++ });
            Modules.Add(new CornerstoneModule() { Module = LicensedModule.AngelLMS, Name = "Angel LMS", DisplayOrder = displayOrderCounter++ });
            Modules.Add(new CornerstoneModule() { Module = LicensedModule.BlackboardLMS, Name = "Blackboard LMS", DisplayOrder = displayOrderCounter++ });
            Modules.Add(new CornerstoneModule() { Module = LicensedModule.MoodleLMS, Name = "Moodle LMS", DisplayOrder = displayOrderCounter++ });
            Modules.Add(new CornerstoneModule() { Module = LicensedModule.SakaiLMS, Name = "Sakai LMS", DisplayOrder = displayOrderCounter++ });
            Modules.Add(new CornerstoneModule() { Module = LicensedModule.WebCTLMS, Name = "WebCT LMS", DisplayOrder = displayOrderCounter++ });
            Modules.Add(new CornerstoneModule() { Module = LicensedModule.vClickerME, Name = "vClicker ME", DisplayOrder = displayOrderCounter++ });
        }

        /// <summary>
        /// Get and Set the license expiration date
        /// </summary>
        public DateTime LicenseExpirationDate
        {
            get { return licenseExpirationDate; }
            set { licenseExpirationDate = value; }
        }

        /// <summary>
        /// If the Administration module is licensed for the customer
        /// </summary>
        public Boolean Administration
        {
            get { return administration; }
            set { administration = value; }
        }

        /// <summary>
        /// If the API module is licensed for the customer
        /// </summary>
        public Boolean API
        {
            get { return api; }
            set { api = value; }
        }

        /// <summary>
        /// Customer Identification value
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Customer Serial Key
        /// </summary>
        public string SerialKey { get; set; }

        /// <summary>
        /// If the Reports & Analysis module is licensed for the customer
        /// </summary>
        public Boolean ReportsAndAnalysis { get; set; }

        /// <summary>
        /// If the Content & Assessment Distribution module is licensed for the customer
        /// </summary>
        public Boolean ContentAndAssessmentDistribution { get; set; }

        /// <summary>
        /// If the Blackboard Learning Management System module is licensed for the customer
        /// </summary>
        public Boolean Blackboard { get; set; }

        /// <summary>
        /// If the WebCT Learning Management System module is licensed for the customer
        /// </summary>
        public Boolean WebCt { get; set; }

        /// <summary>
        /// If the Angel Learning Management System module is licensed for the customer
        /// </summary>
        public Boolean Angel { get; set; }

        /// <summary>
        /// If the Sakai Learning Management System module is licensed for the customer
        /// </summary>
        public Boolean Sakai { get; set; }

		/// <summary>
		/// If the Moodle Learning Management System module is licensed for the customer
		/// </summary>
		public Boolean Moodle { get; set; }

		/// <summary>
		/// If the vClickerME module is licensed for the customer
		/// </summary>
		public Boolean vClickerME { get; set; }

        /// <summary>
        /// The number of licensed MLE seats for this 
        /// customer.
        /// </summary>
        public int MLESeatNumber { get; set; }

        /// <summary>
        /// The type of this deployment. One of: K12, HE, or Workforce.
        /// </summary>
        public string MLEDeployment { get; set; }

        /// <summary>
        /// Represents all the modules in the system
        /// </summary>
        public List<CornerstoneModule> Modules { get; set; }

        /// <summary>
        /// Represents all licensed modules in the system for this customer
        /// </summary>
        public List<LicensedModule> LicensedModules
        {
            get
            {
                // Each read first copies the boolean flags into Modules, so flags set directly are
                // reflected here. Reading therefore also rewrites IsLicensed on every module.
                UpdateLicensedModules(this);
                return Modules.Where(module => module.IsLicensed).OrderBy(module => module.DisplayOrder).Select(module => module.Module).ToList();
            }
        }

        /// <summary>
        /// Whether the MLE license is a K12 license
        /// </summary>
        public bool IsK12
        {
            get { return MLEDeployment == "K12"; }
        }

        /// <summary>
        /// Updates the license information with the new information stored in the serial key
        /// </summary>
        /// <param name="serialKey"></param>
        public void DecryptSerialKey(string serialKey)
        {
            // The decrypter's license is the source of truth; every field copied below overwrites
            // this object's values.
            SerialKeyDecrypter skd = new SerialKeyDecrypter(serialKey);
            UpdateLicenseInformation(skd);
        }

        /// <summary>
        /// Updates the licensing information in this object with the new values
        /// </summary>
        /// <param name="decrypter"></param>
        private void UpdateLicenseInformation(SerialKeyDecrypter decrypter)
        {
            SerialKey = decrypter.License.SerialKey;
            CustomerId = decrypter.License.CustomerId;
            LicenseExpirationDate = decrypter.License.LicenseExpirationDate;
            MLEDeployment = decrypter.License.MLEDeployment;
            MLESeatNumber = decrypter.License.MLESeatNumber;
            // This copies the decrypted module flags into this object's own flags and its Modules
            // list.
            UpdateLicensedModules(decrypter.License);
        }

        /// <summary>
        /// Updates the licensed module information in the Module property using the 
        /// specified license
        /// </summary>
        /// <param name="license"></param>
        private void UpdateLicensedModules(CornerstoneLicense license)
        {
            SetModuleLicensing(LicensedModule.Administration, license.Administration);
            SetModuleLicensing(LicensedModule.API, license.API);
            SetModuleLicensing(LicensedModule.ContentAndAssessmentDistribution, license.ContentAndAssessmentDistribution);
            SetModuleLicensing(LicensedModule.ReportsAndAnalysis, license.ReportsAndAnalysis);
            SetModuleLicensing(LicensedModule.AngelLMS, license.Angel);
            SetModuleLicensing(LicensedModule.BlackboardLMS, license.Blackboard);
            SetModuleLicensing(LicensedModule.MoodleLMS, license.Moodle);
            SetModuleLicensing(LicensedModule.SakaiLMS, license.Sakai);
            SetModuleLicensing(LicensedModule.vClickerME, license.vClickerME);
            SetModuleLicensing(LicensedModule.WebCTLMS, license.WebCt);
        }

        /// <summary>
        /// If the license has expired 
        /// </summary>
        public Boolean HasExpired
        {
            get
            {
                // The comparison uses local time. A license whose expiry equals the current
                // instant is not yet expired.
                var tNow = DateTime.Now;
                return LicenseExpirationDate < tNow;
            }
        }

        /// <summary>
        /// Returns the remaining time formatted in years, months, weeks or days
        /// </summary>
        public String FormatTimeRemaining
        {
            get
            {
                string formattedTimeRemaining;
                // Branches are checked from the largest unit down, and only the first non-zero
                // unit is shown. Each TimeRemaining read builds a new value from the current time.
                if (HasExpired)
                {
                    formattedTimeRemaining = "Serial key has expired!";
                }
                else if (TimeRemaining.Years > 0)
                {
                    string label = TimeRemaining.Years == 1 ? " year" : " years";
                    formattedTimeRemaining = TimeRemaining.Years + label;
                }
                else if (TimeRemaining.Months > 0)
                {
                    string label = TimeRemaining.Months == 1 ? " month" : " months";
                    formattedTimeRemaining = TimeRemaining.Months + label;
                }
                else if (TimeRemaining.Days > 6)
                {
                    // Integer division drops the remainder: 20 days gives "2 weeks", and 13 days
                    // gives "1 week". Six days or fewer falls through to the day count.
                    var weeks = TimeRemaining.Days/7;
                    string label = weeks == 1 ? " week" : " weeks";
                    formattedTimeRemaining = weeks + label;
                }
                else
                {
                    string label = TimeRemaining.Days == 1 ? " day" : " days";
                    formattedTimeRemaining = TimeRemaining.Days + label;
                }

                return formattedTimeRemaining;
            }
        }

        /// <summary>
        /// Time difference from today to the licenseExpiration
        /// </summary>
        public DateDifference TimeRemaining
        {
            get { return new DateDifference(LicenseExpirationDate, DateTime.Now); }
        }

        /// <summary>
        /// Sets the level of enabling for a given module
        /// </summary>
        /// <param name="module"></param>
        /// <param name="isLicensed"></param>
        public void SetModuleLicensing(LicensedModule module, Boolean isLicensed)
        {
            //Update the Modules List
            CornerstoneModule cornerstoneModule = Modules.Where(candidate => candidate.Module == module).SingleOrDefault();
            // A module missing from Modules is skipped here, but its boolean flag below is still
            // set.
            if (cornerstoneModule != null)
                cornerstoneModule.IsLicensed = isLicensed;

            //Update the support super structure
            switch (module)
            {
                // The flags and Modules must stay in step. A module added to the enum needs a case
                // here and an entry in InitializeModules, or only one side is updated.
                case LicensedModule.Administration:
                    Administration = isLicensed;
                    break;
                case LicensedModule.AngelLMS:
                    Angel = isLicensed;
                    break;
                case LicensedModule.API:
                    API = isLicensed;
                    break;
                case LicensedModule.ContentAndAssessmentDistribution:
                    ContentAndAssessmentDistribution = isLicensed;
                    break;
                case LicensedModule.BlackboardLMS:
                    Blackboard = isLicensed;
                    break;
                case LicensedModule.ReportsAndAnalysis:
                    ReportsAndAnalysis = isLicensed;
                    break;
                case LicensedModule.vClickerME:
                    vClickerME = isLicensed;
                    break;
                case LicensedModule.MoodleLMS:
                    Moodle = isLicensed;
                    break;
                case LicensedModule.SakaiLMS:
                    Sakai = isLicensed;
                    break;
                case LicensedModule.WebCTLMS:
                    WebCt = isLicensed;
                    break;
            }
        }
    }
}
