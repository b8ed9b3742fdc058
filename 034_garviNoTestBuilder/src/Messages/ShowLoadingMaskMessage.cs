/*
 * A message with no data; sending it through the router is the whole signal.
 */
using garviNo.Cornerstone.Messaging;
using System.Windows;
using garviNo.TestBuilder.ViewModels;

namespace garviNo.TestBuilder.Messages
{
    public class ShowLoadingMaskMessage : Message
    {
        public ShowLoadingMaskMessage()
        {
        }
    }
}
