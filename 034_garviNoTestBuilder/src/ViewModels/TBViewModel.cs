/*
 * Base class for the test builder's view models. It shares one message router, one logger and one
 * ResourceManager over the lstrings resources, and makes every instance react to language change
 * messages. Subclasses supply the message handler and the relabeling logic.
 */
using System.Resources;
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils.messages;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using System;
using System.Reflection;
using Spinnaker.Core;

namespace garviNo.TestBuilder.ViewModels
{
    public abstract class TBViewModel : ViewModel
    {
        public static IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        public static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(TBViewModel));
        /// <summary>
        /// The assembly is loaded by name when the type is first used. All localized lookups in
        /// derived classes go through this instance.
        /// </summary>
        public static ResourceManager rm = new ResourceManager("garviNo.TestBuilder.Locale.lstrings", Assembly.Load("TestBuilderBase"));
        public TBViewModel()
        {
            // Registered in the constructor through a weak reference, so the router does not
            // keep instances alive.
            var weakSelf = new WeakReference<TBViewModel>(this);
            messageRouter.AddHandler<ChangeLanguageMessage>(msg =>
            {
                if (weakSelf.TryGetTarget(out var vm))
                    vm.HandleChangeLanguageMessage(msg);
            });
            // Calls the most derived override before any subclass constructor body runs, so silent
            // mode must not depend on state those bodies set.
            ChangeStringsLocalization(true);
        }
        public abstract void HandleChangeLanguageMessage(ChangeLanguageMessage msg);
        public abstract void ChangeStringsLocalization(bool silentChange =false);
    }
}
