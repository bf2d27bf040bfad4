/*
 * Matches only the characters '0' through '9' with a code-range test, so it is ASCII-only and a
 * copy needs nothing but the new context.
 */
namespace DigitCharSets
{
    internal class DigitCharClass : Lexing.CharMatcher
    {
        public DigitCharClass(Lexing.MatchContext context)
            : base(context)
        {
        }

        public override bool IsAsciiOnly()
        {
            return true;
        }

        public override bool Matches(char ch)
        {
            // Digits from other scripts fall outside this range and are rejected.
            return ch >= '0' && ch <= '9';
        }

        public override Lexing.CharMatcher Copy(Lexing.MatchContext context)
        {
            return new DigitCharClass(context);
        }
    }
}
