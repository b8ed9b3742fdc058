/*
 * Turns a dash-separated serial key into a license. The constructor stores the key and decodes it
 * at once, reading single characters at fixed positions in nine sections. From these it fills the
 * licensed modules, deployment mode, expiry date, customer id and seat count. A module counts as
 * licensed when its character equals the code GetModuleCode gives for that module. A null or empty
 * key returns before decoding, so the license keeps only the key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace garviNo.Cornerstone.DomainLibrary
{
    public class SerialKeyDecrypter : BaseSerialKeyCryptography
    {
        public SerialKeyDecrypter( string serialKey )
        {
            License = new CornerstoneLicense
                          {
                              SerialKey = serialKey
                          };
            Decrypt();
        }

        public List<LicensedModule> LicensedModules
        {
            get { return License.LicensedModules; }
        }

        private void Decrypt()
        {
            if( string.IsNullOrEmpty( License.SerialKey ) )
            {
                return;
            }

            string[] serialKeyData = License.SerialKey.Split( new[] { '-' } );

            // Any count other than nine sections is rejected. Each section must also be long
            // enough for the fixed offsets read below (up to index 4), or Substring throws
            // ArgumentOutOfRangeException.
            if( serialKeyData.Length != 9 )
            {
                throw new FormatException( "Serial Key format is not valid." );
            }

            string section1 = serialKeyData[ 0 ];
            string section2 = serialKeyData[ 1 ];
            string section3 = serialKeyData[ 2 ];
            string section4 = serialKeyData[ 3 ];
            string section5 = serialKeyData[ 4 ];
            string section6 = serialKeyData[ 5 ];
            string section7 = serialKeyData[ 6 ];
            string section8 = serialKeyData[ 7 ];
            string section9 = serialKeyData[ 8 ];

            SetModuleLicensing( LicensedModule.Administration, section1.Substring( 2, 1 ) );
            SetModuleLicensing( LicensedModule.API, section2.Substring( 0, 1 ) );
            SetModuleLicensing( LicensedModule.ContentAndAssessmentDistribution, section3.Substring( 1, 1 ) );
            SetModuleLicensing( LicensedModule.BlackboardLMS, section3.Substring( 2, 1 ) );
            SetModuleLicensing( LicensedModule.vClickerME, section6.Substring( 1, 1 ) );
            SetModuleLicensing( LicensedModule.SakaiLMS, section7.Substring( 1, 1 ) );
            SetModuleLicensing( LicensedModule.MoodleLMS, section7.Substring( 4, 1 ) );
            SetModuleLicensing( LicensedModule.ReportsAndAnalysis, section8.Substring( 0, 1 ) );
            SetModuleLicensing( LicensedModule.WebCTLMS, section8.Substring( 1, 1 ) );
            SetModuleLicensing( LicensedModule.AngelLMS, section8.Substring( 2, 1 ) );

        	// Any character other than K at this position selects HE.
        	License.MLEDeployment = section1.Substring( 1, 1 ) == "K" ? MLEMode.K12.ToString() : MLEMode.HE.ToString();

            // The day takes two characters of section five in reverse order, so a section starting
            // 21 gives day 12. The month takes two characters of section six in order, and the
            // year takes one character from each of four sections.
            string day = section5.Substring( 1, 1 ) + section5.Substring( 0, 1 );
            string month = section6.Substring( 2, 1 ) + section6.Substring( 3, 1 );
            string year = section3.Substring( 0, 1 ) + section4.Substring( 1, 1 ) + section5.Substring( 4, 1 ) + section8.Substring( 3, 1 );

            License.LicenseExpirationDate = GetExpirationDate( day, month, year );

            License.CustomerId = ( section4.Substring( 4, 1 ) + section7.Substring( 0, 1 ) + section1.Substring( 3, 1 ) + section2.Substring( 2, 1 ) + section2.Substring( 3, 1 ) + section7.Substring( 3, 1 ) + section3.Substring( 4, 1 ) );

            // The last section is read back to front and parsed as hexadecimal. For example, 12AB0
            // becomes 0BA21, which is 47649. A non-hex character makes Convert throw
            // FormatException.
            string seatNumberReversed = section9.Substring( 4, 1 ) + section9.Substring( 3, 1 ) + section9.Substring( 2, 1 ) + section9.Substring( 1, 1 ) + section9.Substring( 0, 1 );

            License.MLESeatNumber = Convert.ToInt32( seatNumberReversed, 16 );
        }

        private void SetModuleLicensing( LicensedModule module, string actualModuleCode )
        {
            bool licensed = actualModuleCode == GetModuleCode( module );
            License.SetModuleLicensing( module, licensed );
        }

        private DateTime GetExpirationDate( string day, string month, string year )
        {
            DateTime dt = new DateTime( 1900, 1, 1 );
            // The text is parsed as month/day/year under the invariant culture. When parsing
            // fails, TryParse leaves DateTime.MinValue in dt, so IsModuleExpired then reports the
            // license as expired.
            DateTime.TryParse( month + "/" + day + "/" + year, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dt );
            return dt;
        }

        public bool IsModuleLicensed( LicensedModule module )
        {
            // Reads the module list that License filled during decoding.
            return LicensedModules.Contains( module );
        }

        public bool IsModuleExpired( LicensedModule mod )
        {
            // Compares the one license expiry date against the current local time.
            return License.LicenseExpirationDate < DateTime.Now;
        }
    }
}
