using System.Resources;
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils.messages;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using System.Reflection;
using Spinnaker.Core;

namespace garviNo.TestBuilder.ViewModels
{
    /// <summary>
    /// Base for the builder's view models: registers every instance for language-change messages
    /// and loads strings on creation.
    /// </summary>
    public abstract class TBViewModel : ViewModel
    {
        public static IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        public static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(TBViewModel));
        /// <summary>
        /// Shared by all view models; GetString returns null for a missing key.
        /// </summary>
        public static ResourceManager rm = new ResourceManager("garviNo.TestBuilder.Locale.lstrings", Assembly.Load("TestBuilderBase"));
        public TBViewModel()
        {
            // Registered in the constructor and never removed here, so the router keeps a
            // reference to every instance.
            messageRouter.AddHandler<ChangeLanguageMessage>(HandleChangeLanguageMessage);
            // Virtual call from a constructor: derived overrides run before their own field
            // initializers and constructor bodies, so silentChange must skip model-dependent work.
            ChangeStringsLocalization(true);
        }
        public abstract void HandleChangeLanguageMessage(ChangeLanguageMessage msg);
        public abstract void ChangeStringsLocalization(bool silentChange =false);
    }
}
