/*
 * Edits C# source at the first case-insensitive match of a pattern, and releases the converter's
 * code text on disposal. Matching runs on a lowercased copy, while edits are applied to the
 * original text at the match's index.
 */
using System;

namespace WPFHelpers.Compilers
{
    public partial class CsToJsObject : IDisposable
    {
        public static string RemoveSpecificStringFromCode(string stringToRemove, string codeToReplace, string stringToReplace = "")
        {
            if (string.IsNullOrEmpty(stringToRemove) || string.IsNullOrEmpty(codeToReplace))
                return codeToReplace;

            string result = codeToReplace;

            // If the whole code equals the replacement text ignoring case, it is returned
            // unchanged.
            if (codeToReplace.ToLower() == stringToReplace.ToLower())
                return codeToReplace;

            // Create a regular expression that matches the stringToRemove but only outside of strings
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(?<=^([^""']|""[^""]*"")*\b)" + stringToRemove.ToLower() + @"(?= (\s*))");
            
            var matches = regex.Matches(result.ToLower());


            // Replace or remove the first match
            if(!string.IsNullOrEmpty(stringToReplace))
            {
                matches = regex.Matches(result.ToLower());
                if(matches.Count > 0)
                {
                    System.Text.RegularExpressions.Match match = matches[0];
                    // The replacement is inserted before the match, and the matched text stays in
                    // place.
                    result = result.Insert(match.Index, stringToReplace);
                }
            }
            else
            {
                matches = regex.Matches(result.ToLower());
                if (matches.Count > 0)
                {
                    System.Text.RegularExpressions.Match match = matches[0];
                    // Backslashes are dropped from the length because stringToRemove is also a
                    // regex fragment, so an escaped "\." (two characters) removes one character.
                    result = result.Remove(match.Index, stringToRemove.Replace("\\", "").Length);
                }
            }

            return result;
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            // Makes repeated calls do nothing.
            if (isDisposed) return;

            if (disposing)
            {
                // Cleared only on an explicit Dispose call, while both code strings are cleared
                // either way.
                functionLabel = null;
            }

            csCodeText = null;
            jsCodeText = null;
            isDisposed = true;
        }
    }
}
