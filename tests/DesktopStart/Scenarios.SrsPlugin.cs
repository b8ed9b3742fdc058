using SteamPunkMessaging;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// SrsPlugin — as SrsAnswerKey, with the test the sample plugin hands in (keys B, D, A): the program imports it
        /// into an answer key of its own; pad 3 answers B D C, pad 4 answers A D A.
        /// </summary>
        public static void SrsPlugin(string argument)
        {
            SelfPacedTest(new StartSelfPacedTestMessage { TestType = SelfPacedTestType.Plugin, PluginId = SamplePluginId, SessionName = "Plugin test" },
                new[] { "B D C", "A D A" });
        }
    }
}
