/*
 * Holds a static method with an empty body, so calling it has no effect.
 */
namespace EmptyStubs {
    internal class EmptyStub
    {
        internal static void DoNothing()
        {
        }
    }
}
