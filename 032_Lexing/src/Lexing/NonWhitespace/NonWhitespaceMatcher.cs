/*
 * Accepts every character that char.IsWhiteSpace rejects, without negation; Create makes a new
 * matcher for a given context.
 */
using System;

namespace Lexing.NonWhitespace
{
    internal class NonWhitespaceMatcher : Lexing.CharMatcher
    {
        public NonWhitespaceMatcher(Lexing.MatchContext context) : base(context) { }

        public override bool IsNegated()
        {
            return false;
        }

        public override bool Matches(char c)
        {
            return !char.IsWhiteSpace(c);
        }

        public override Lexing.CharMatcher Create(Lexing.MatchContext context)
        {
            return new NonWhitespaceMatcher(context);
        }
    }
}
