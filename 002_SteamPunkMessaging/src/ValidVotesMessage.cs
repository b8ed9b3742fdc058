/*
 * Message carrying a list of IVote items, which is null until a sender assigns one.
 */
#region Using Directives

using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;
using Srs.Core;

#endregion

namespace SteamPunkMessaging
{
    public class ValidVotesMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public List<IVote> ValidVotes { get; set; }

        #endregion
    }
}
