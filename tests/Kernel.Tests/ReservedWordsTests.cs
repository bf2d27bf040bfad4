/*
 * Checks ReservedWords, which keeps the kind of its last refusal in Error. Each failed check
 * overwrites Error with its own kind, and a passing name resets it to None. A list added through
 * UpdateReservedWords is checked as well as the built-in ones.
 */
using System.Collections.Generic;
using Kernel.Helpers;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// The name checks of the save dialogs (AbstractDocument's save, the tree's rename).
    /// </summary>
    public class ReservedWordsTests
    {
        [Fact]
        public void ClashesReportTheirKindAndAValidNameClearsIt()
        {
            var words = new ReservedWords();
            Assert.False(words.IsValid("class", false));
            Assert.Equal(ReservedWordsErrors.CompilerReservedWords, words.Error);
            Assert.False(words.IsValid("com1", false));
            Assert.Equal(ReservedWordsErrors.ReservedFileName, words.Error);
            Assert.False(words.ValidNumber("1Pump"));
            Assert.Equal(ReservedWordsErrors.NumberAsInitialChar, words.Error);

            words.UpdateReservedWords(new Dictionary<ReservedWordsErrors, List<string>>
            {
                { ReservedWordsErrors.ObjectNames, new List<string> { "Pump1" } }
            });
            // The added list is matched without regard to case, so "Pump1" in the list refuses
            // "PUMP1".
            Assert.False(words.IsValid("PUMP1", false));
            Assert.Equal(ReservedWordsErrors.ObjectNames, words.Error);

            // Only the lower-case keyword clashes, so "Class" passes, and a file name with its
            // extension passes when the second argument is true.
            Assert.True(words.IsValid("Class", false));
            Assert.Equal(ReservedWordsErrors.None, words.Error);
            Assert.True(words.IsValid("Report.csv", true));
        }
    }
}
