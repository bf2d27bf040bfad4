/*
 * Matches exactly one stored character by plain equality with no case folding. IsAsciiOnly follows
 * that character, so 'A' gives true and any code above 127 gives false.
 */
namespace SingleCharSets
{
    internal class SingleCharClass : Lexing.CharMatcher
    {
        private char character;

        public SingleCharClass(char ch, Lexing.MatchContext context)
            : base(context)
        {
            character = ch;
        }

        public override bool IsAsciiOnly()
        {
            return character >= 0 && character < 128;
        }

        public override bool Matches(char ch)
        {
            return character == ch;
        }

        public override Lexing.CharMatcher Copy(Lexing.MatchContext context)
        {
            return new SingleCharClass(character, context);
        }
    }
}
