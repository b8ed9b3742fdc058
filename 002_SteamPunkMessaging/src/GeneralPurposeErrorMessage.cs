/*
 * Message describing an error prompt with a title, a text and up to two buttons, each paired with
 * a callback of the nested delegate type.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class GeneralPurposeErrorMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public string Title { get; set; }

        public string ErrorMessage { get; set; }

        public string FirstButtonText { get; set; }

        public string SecondButtonText { get; set; }

        /// <summary>
        /// Both handlers start null, so anyone invoking one must check it first; calling a null
        /// delegate throws NullReferenceException.
        /// </summary>
        public GeneralPurposeButtonHandler FirstButtonHandler { get; set; }

        public GeneralPurposeButtonHandler SecondButtonHandler { get; set; }

        #endregion

        #region Delegates

        public delegate bool GeneralPurposeButtonHandler();

        #endregion
    }
}
