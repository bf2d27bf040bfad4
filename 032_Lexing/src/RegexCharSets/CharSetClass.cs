/*
 * Holds a set of single characters and inclusive ranges, filled through AddChar and AddRange
 * before matching. Matches tests a character against that set, optionally inverting the result.
 * Under ignoreCase, stored members and the tested character are all lowered, so they are compared
 * in the same form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RegexCharSets
{
    internal class CharSetClass : Lexing.CharMatcher
    {
        /// <summary>
        /// When set, Matches returns the complement, so a character found in the set yields false.
        /// </summary>
        private bool inverted;
        private bool ignoreCase;
        private List<char> chars;
        private List<CharRange> ranges;

        public CharSetClass(bool inverted, bool ignoreCase, Lexing.MatchContext context)
            : base(context)
        {
            chars = new List<char>();
            ranges = new List<CharRange>();
            this.inverted = inverted;
            this.ignoreCase = ignoreCase;
        }

        public override bool IsAsciiOnly()
        {
            // An inverted set accepts every character outside its members, including non-ASCII
            // ones, so it cannot be ASCII-only.
            if (inverted)
            {
                return false;
            }
            foreach (char c in chars)
            {
                if (c < 0 || c >= 128)
                {
                    return false;
                }
            }
            foreach (CharRange range in ranges)
            {
                if (!range.IsAscii())
                {
                    return false;
                }
            }
            return true;
        }

        public void AddChar(char ch)
        {
            if (ignoreCase)
            {
                ch = Char.ToLower(ch);
            }
            chars.Add(ch);
        }

        public void AddRange(char low, char high)
        {
            if (ignoreCase)
            {
                // Only the two ends are lowered: with ignoreCase, 'A'-'Z' is stored as 'a'-'z',
                // and a tested 'Q' lowers to 'q' and falls inside.
                low = Char.ToLower(low);
                high = Char.ToLower(high);
            }
            ranges.Add(new CharRange(low, high));
        }

        public override bool Matches(char ch)
        {
            if (ignoreCase)
            {
                ch = Char.ToLower(ch);
            }
            // Single characters are checked before ranges, and a hit in either gives !inverted.
            // For example, an inverted set {'x'} tested with 'y' misses both and returns true.
            if (chars.Any(c => c == ch)) {
                return !inverted;
            } else {
                if (ranges.Any(r => r.Contains(ch))) {
                    return !inverted;
                } else {
                    return inverted;
                }
            }
        }

        public override Lexing.CharMatcher Copy(Lexing.MatchContext context)
        {
            // The initializer assigns the same list instances, so members added later through
            // either object appear in both.
            return new CharSetClass(inverted, ignoreCase, context)
            {
                ranges = ranges,
                chars = chars
            };
        }

        private class CharRange
        {
            private char low;
            private char high;

            public CharRange(char low, char high)
            {
                this.low = low;
                this.high = high;
            }

            public bool IsAscii()
            {
                return low >= 0 && low < 128 && high >= 0 && high < 128;
            }

            public bool Contains(char ch)
            {
                // Both bounds are inclusive, and a range whose low end is above its high end
                // contains nothing.
                return low <= ch && ch <= high;
            }
        }
    }
}
