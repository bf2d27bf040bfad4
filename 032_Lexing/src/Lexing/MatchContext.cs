namespace Lexing
{
    /// <summary>
    /// The match a character class is used in; the classes keep it and hand it on to their copies.
    /// </summary>
    internal class MatchContext
    {
    }
}
