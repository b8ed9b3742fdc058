/*
 * Defines two enums used by the results screens: the phase the results reflect, and which chart or
 * panel section is shown.
 */
using System.Windows;
using System.Windows.Threading;
using garviNo.Flow.Messages;
using garviNo.FlowUtils.messages;
using System.ServiceModel;
using garviNo.FlowUtils;
using FlowDomain;
using System.Timers;
using garviNo.Flow.Services;
using garviNo.Messaging;
using System.Web;
using System.IO.Compression;
using System.Security.AccessControl;
using Ionic.Zip;
using garviNo.Flow.Views;
using System.IO.IsolatedStorage;
using System.Windows.Controls;
using System.Windows.Ink;


namespace garviNo.Flow.ViewModels
{
    /// <summary>
    /// Only Voting is set explicitly, so QuestionEnded is 2, Test 3, TestEnded 4 and Session 5.
    /// </summary>
    public enum ResultsMode
    {
        Voting = 1,
        QuestionEnded, 
        Test,
        TestEnded,
        Session
    }

    /// <summary>
    /// No values are given, so the numbering starts at 0 with Bars and ends at 7 with Preview.
    /// </summary>
    public enum Section 
    {
        Bars,
        Pie,
        Histogram,
        ResponseOverTime,
        Cloud,
        Constructed,
        Participants,
        Preview
    }
}
