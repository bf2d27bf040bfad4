/*
 * Accepts every character outside ASCII '0'-'9', without negation; Create makes a new matcher for
 * a given context.
 */
namespace Lexing.NonDigit
{
    internal class NonDigitMatcher : Lexing.CharMatcher
    {
        public NonDigitMatcher(Lexing.MatchContext context) : base(context) { }

        public override bool IsNegated()
        {
            return false;
        }

        public override bool Matches(char c)
        {
            // For example, '/' and ':' pass, while '5' fails.
            if (c < '0') return true;
            return (c > '9');
        }

        public override Lexing.CharMatcher Create(Lexing.MatchContext context)
        {
            return new NonDigitMatcher(context);
        }
    }
}
