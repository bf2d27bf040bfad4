/*
 * Accepts every character except five listed code points, '\n' and '\r' among them. Because
 * non-ASCII input matches, IsAsciiOnly answers false, and Copy carries only the context.
 */
namespace NewLineCharSets
{
    internal class NewLineCharClass : Lexing.CharMatcher
    {
        public NewLineCharClass(Lexing.MatchContext context)
            : base(context)
        {
        }

        public override bool IsAsciiOnly()
        {
            return false;
        }

        public override bool Matches(char ch)
        {
            switch (ch)
            {
                case '\n':
                case '\r':
                case (char)133:
                case (char)8232:
                case (char)8233:
                    // Only the listed code points reach this false: '\n' gives false, while 'a'
                    // falls to the default and gives true.
                    return false;

                default:
                    return true;
            }
        }

        public override Lexing.CharMatcher Copy(Lexing.MatchContext context)
        {
            return new NewLineCharClass(context);
        }
    }
}
