using System.Globalization;
using System.Linq;
using System.Threading;
using FlowDomain;
using garviNo.Flow;
using garviNo.Flow.Messages;
using garviNo.Flow.ViewModels;
using garviNo.FlowUtils.Services;
using Xunit;

namespace Tests.Flow
{
    /// <summary>Flow's settings window: options and language saved, grading options into DomainConfig.</summary>
    public class CoreSettingsTests
    {
        [Fact]
        public void SavedOptionsAndLanguageReachTheConfigurationAndEveryViewModel()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            string iso = FlowBaseConfig.IsoLenguage, language = FlowBaseConfig.Lenguage;
            using (flow.Enter())
            {
                // No office suite, as on Linux.
                garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.RegisterInstanceAsSingleton<IOfficeUtils>(new Tests.TestBuilder.CoreNoOffice());
                GradingOptionsViewModel grading = new GradingOptionsViewModel();
                grading.MaxGrading = "stale";
                SettingsViewModel settings = new SettingsViewModel();
                bool closed = false;
                flow.Router.AddHandler<EventWindowsSettingsPanelMessage>(m => closed |= m.Event == garviNo.FlowUtils.EventWindows.Close);
                string spanish = LocalizationUtils.getAvailableLocales().First(l => l.Value == 1).Key;
                settings.setNewLanguage(spanish);
                settings.ShowResultsOnFinish = true;
                settings.saveOptions();
                Assert.True(ClassroomFlow.WaitFor(() => closed, 15));
                Assert.Equal("es", FlowBaseConfig.IsoLenguage);
                Assert.Equal(spanish, FlowBaseConfig.Lenguage);
                Assert.True(FlowBaseConfig.ShowResultsOnFinish);
                // The language message reached the other view models, which took their texts again.
                Assert.NotEqual("stale", grading.MaxGrading);

                // Grading options from their window into the domain configuration.
                grading.MaxGradingValue = "20";
                grading.MinGradingValue = "5";
                grading.DecimalPlacesValue = "1";
                grading.ClickSaveButton();
                Assert.Equal(20, DomainConfig.Grading_max);
                Assert.Equal(5, DomainConfig.Grading_min);
                Assert.Equal(1, DomainConfig.Grading_Decimal_Places);
                DomainConfig.Grading_max = 10;
                DomainConfig.Grading_min = 0;
                DomainConfig.Grading_Decimal_Places = 2;

                // Ping devices saved as the device kind: the session started with them takes no
                // multiple-select question, as when they are chosen in this window. Its handlers go
                // to a router of its own, not the classroom's.
                FlowDevicesCapabilities devices = FlowBaseConfig.DevicesCapabilities;
                FlowBaseConfig.DevicesCapabilities = FlowDevicesCapabilities.Ping;
                garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.RegisterInstanceAsSingleton<garviNo.Cornerstone.Messaging.IMessageRouter>(new garviNo.Cornerstone.Messaging.MessageRouter());
                garviNo.Flow.Services.SessionController started = new garviNo.Flow.Services.SessionController();
                garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.RegisterInstanceAsSingleton<garviNo.Cornerstone.Messaging.IMessageRouter>(flow.Router);
                FlowBaseConfig.DevicesCapabilities = devices;
                FlowQuestion multipleSelect = new FlowQuestion();
                multipleSelect.setQuestionDefinition(new FlowQuestionDefinition { QuestionType = garviNo.Cornerstone.Domain.Entities.QuestionType.MultipleSelect });
                Assert.True(started.ReviewCapabilities(multipleSelect));
            }
            FlowBaseConfig.IsoLenguage = iso;
            FlowBaseConfig.Lenguage = language;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
