/*
 * Lets an exporter show progress text and end progress with a flag and an error code.
 */
using FlowDomain;
using System.Windows;
using System.Windows.Controls;

namespace garviNo.Flow.Services
{
    public interface IFileExporter
    {
        void ShowProgress(string text);
        void EndProgress(bool message, FlowErrorCodes ErrorCode);
    }
}
