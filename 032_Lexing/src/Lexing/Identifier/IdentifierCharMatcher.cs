/*
 * Accepts ASCII letters, ASCII digits and underscore as identifier characters, without negation;
 * Create makes a new matcher for a given context.
 */
namespace Lexing.Identifier
{
    internal class IdentifierCharMatcher : Lexing.CharMatcher
    {
        public IdentifierCharMatcher(Lexing.MatchContext context) : base(context) { }

        public override bool IsNegated()
        {
            return false;
        }

        public override bool Matches(char c)
        {
            // Splits on 'a': below it, 'A'-'Z', then '0'-'9', then '_' (between 'Z' and 'a') pass;
            // from 'a' up, only 'a'-'z' pass, so '{' fails.
            if (c < 'a')
            {
                if ((c < 'A') || (c > 'Z')) 
                {
                    if (c < '0') return false;
                    if (c <= '9') return true;
                    return (c == '_');
                }
                return true;
            }
            if (c <= 'z') return true;
            return (c == '_');
        }

        public override Lexing.CharMatcher Create(Lexing.MatchContext context)
        {
            return new IdentifierCharMatcher(context);
        }
    }
}
