namespace Lexing
{
    /// <summary>
    /// Base of the character classes: tells whether one char belongs to the class.
    /// </summary>
    internal abstract class CharMatcher
    {
        protected CharMatcher(MatchContext context)
        {
            this.Context = context;
        }

        /// <summary>The match this class belongs to.</summary>
        public MatchContext Context { get; private set; }

        public abstract bool Matches(char ch);

        /// <summary>True when only ASCII chars can match.</summary>
        public virtual bool IsAsciiOnly()
        {
            return false;
        }

        /// <summary>True when the class matches the chars outside a set.</summary>
        public virtual bool IsNegated()
        {
            return false;
        }

        /// <summary>The same class, for another match.</summary>
        public virtual CharMatcher Copy(MatchContext context)
        {
            CharMatcher copy = (CharMatcher)this.MemberwiseClone();
            copy.Context = context;
            return copy;
        }

        /// <summary>A new class of the same kind, for another match.</summary>
        public virtual CharMatcher Create(MatchContext context)
        {
            return this.Copy(context);
        }
    }
}
