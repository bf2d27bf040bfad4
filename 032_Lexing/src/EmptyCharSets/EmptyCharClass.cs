/*
 * Rejects every character and holds no state, so Copy only rebinds the context, while IsAsciiOnly
 * still answers false.
 */
namespace EmptyCharSets
{
    internal class EmptyCharClass : Lexing.CharMatcher
    {
        public EmptyCharClass(Lexing.MatchContext context)
            : base(context)
        {
        }

        public override bool IsAsciiOnly()
        {
            return false;
        }

        public override bool Matches(char ch)
        {
            return false;
        }

        public override Lexing.CharMatcher Copy(Lexing.MatchContext context)
        {
            return new EmptyCharClass(context);
        }
    }
}
