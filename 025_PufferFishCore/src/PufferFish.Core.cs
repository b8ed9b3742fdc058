/*
 * Creating a DummyPufferFishCore writes one fixed console line and does nothing else.
 */
namespace PufferFish.Core
{
    public class DummyPufferFishCore
    {
        public DummyPufferFishCore()
        {
            System.Console.WriteLine("REMOVE THIS CODE");
        }
    }
}
