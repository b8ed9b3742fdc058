using System;
using System.Drawing;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.PluginFramework;

namespace SamplePlugin
{
    /// <summary>A plugin with a fixed id, logos and settings, and one test to hand in (keys B, D, A), for the Desktop plugin tests.</summary>
    public class SamplePlugin : Plugin
    {
        public class Settings : PluginUserSettings
        {
        }

        private readonly PluginManifest manifest = new PluginManifest { Name = "Sample", LargeLogo = new Bitmap(8, 8), SmallLogo = new Bitmap(4, 4) };

        public override PluginManifest Manifest { get { return manifest; } }
        public override Guid Id { get { return new Guid("5a3f0c1e-8d2b-4c6a-9e7f-1b2c3d4e5f60"); } }
        public override PluginUserSettings UserSettings { get; set; } = new Settings { IsActive = true };
        public override PluginImportRosterOptions ImportRosterOptions { get; set; }
        public override PluginImportTestOptions ImportTestOptions { get; set; }
        public override PluginCapability[] Capabilities { get { return new PluginCapability[0]; } }
        public override void ValidateSettings() { }
        public override void SyncRoster(ICourse course) { }

        /// <summary>The plugin's one test, as the teacher would have selected it.</summary>
        public override string GetSelectedTestIdentifier() { return "sample-test-1"; }

        /// <summary>Fills the answer key with the test's multiple-choice questions and their keys, once, and links it to the plugin.</summary>
        public override void ImportSelectedTest(IAnswerKey answerKey)
        {
            answerKey.ExternalId = GetSelectedTestIdentifier();
            answerKey.PluginId = Id;
            string[] keys = { "2", "8", "1" };   // answer sets: B, D, A
            for (int i = answerKey.Questions.Count; i < keys.Length; i++)
            {
                IQuestion question = ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Create();
                question.QuestionType = QuestionType.MultipleChoice;
                question.Order = i + 1;
                question.Description = "Sample question " + (i + 1);
                Question.CreateMultipleChoiceResponseChoices(question, 4, false);
                Question.SetCorrectAnswer(question, keys[i], 0, false);
                answerKey.AddQuestion(question);
            }
            ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().Save(answerKey);
        }
    }
}
