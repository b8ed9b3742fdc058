using System;

namespace FlowDomain
{
    /// <summary>
    /// Process-wide settings; the mutable statics are shared by every caller, so a change affects
    /// the whole application.
    /// </summary>
    public static class DomainConfig
    {
        /// <summary>
        /// Flow Data Contract Namespace
        /// </summary>
        public const string FlowDataContractNamespace = "http://schemas.garvino.com/cornerstone/servicemodel";

        /// <summary>
        /// Flag that allows users to change their ansswers when Time is over and
        /// answers were already shown. 
        /// </summary>
        public static bool AllowChangeAnswer = false;

        /// <summary>
        /// Grading Minimum Value (lower value that can be selected or typed on vPads).
        /// </summary>
        public static int Grading_min = 0;

        /// <summary>
        /// Grading Maximum Value (highest value that can be selected or typed on vPads).
        /// </summary>
        public static int Grading_max = 10;

        /// <summary>
        /// Decimal places values that can be used when entering Grading response in the Constructed.
        /// </summary>
        public static int Grading_Decimal_Places = 2;

        /// <summary>
        /// Constructed Value for the PictureQuality access using vPad (High == 7, medium == 4).
        /// </summary>
        public static int Vpad_PictureQuality = 7;
    }
}
