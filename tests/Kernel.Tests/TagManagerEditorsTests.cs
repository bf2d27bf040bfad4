/*
 * Checks the TagManager lookups that the editors use against a fixed tag set in one document. The
 * set is a float, an integer, a three-element integer vector and a dynamic integer vector, created
 * fresh for every test and cleared after it. The xUnit collection keeps these tests from running
 * in parallel with others that reset the static TagManager. The last test covers FileHelper's CSV
 * reader, with its header handling, quoting, filter and missing-file cases.
 */
using System;
using System.IO;
using Kernel.Helpers;
using Kernel.Tag;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// The tag lookups the chart and grid configs of the editors rest on: a tag's type name, the
    /// names a tag picker accepts (a chart serie's values), the tags behind a vector name.
    /// </summary>
    [Collection("TagManager")]
    public class TagManagerEditorsTests : IDisposable
    {
        public TagManagerEditorsTests()
        {
            // Reset first clears tags left by earlier tests, since TagManager holds them in static
            // state.
            TagManager.Reset();
            TagManager.CreateManager("Plant", false);
            TagManager.CreateTag("Plant", "Level", "Float");
            TagManager.CreateTag("Plant", "I", "Integer");
            // V gets three integer elements, the count the vector test expects.
            TagManager.CreateArray("Plant", "V", "Integer", 3, 0, 0);
            // D is dynamic, so it has a size for GetDynamicVectorSize to report, unlike V.
            TagManager.CreateDynamicTag("Plant", "D", "Integer");
        }

        public void Dispose()
        {
            TagManager.Reset();
        }

        [Fact]
        public void TypeNameAndTagPickerNamesFollowTheTags()
        {
            // With the second argument true the name must carry its '@', and with false it must be
            // bare, so the bare name asked with true gives null.
            Assert.Equal("Float", TagManager.GetTagType("@Level", true));
            Assert.Equal("Float", TagManager.GetTagType("Level", false));
            Assert.Null(TagManager.GetTagType("Level", true));

            Assert.True(TagManager.IsValidTagPickerTagName("@Level", true));
            // An index may itself be a tag reference, and both the vector and the index tag must
            // exist for the name to pass.
            Assert.True(TagManager.IsValidTagPickerTagName("@V[@I]", true));
            Assert.False(TagManager.IsValidTagPickerTagName("@V[@Missing]", true));
            Assert.False(TagManager.IsValidTagPickerTagName("@Missing[@I]", true));
            // A name without '@' is refused when '@' is required.
            Assert.False(TagManager.IsValidTagPickerTagName("Level", true));
        }

        [Fact]
        public void VectorNameGivesTheValueOfEachOfItsTags()
        {
            // A vector name expands to one entry per element: three for V, one for a plain tag and
            // none for an unknown name.
            var properties = TagManager.GetTagsPropertiesFromTagName("@V");

            Assert.Equal(3, properties.Count);
            Assert.Single(TagManager.GetTagsPropertiesFromTagName("@Level"));
            Assert.Empty(TagManager.GetTagsPropertiesFromTagName("@Missing"));
            // Null for a fixed vector, and a value only for a dynamic one.
            Assert.Null(TagManager.GetDynamicVectorSize("@V"));
            Assert.NotNull(TagManager.GetDynamicVectorSize("@D"));
        }

        [Fact]
        public void DataGridFilterTakesTheTagValuesAsSqlLiterals()
        {
            TagManager.CreateTag("Plant", "Name", "String");
            // A value that holds a quote shows how string literals are escaped.
            TagManager.GetITag("Name").Value.ValueString = "O'Neil";
            TagManager.GetITag("I").Value.ValueInt = 3;

            // With the third argument true each reference becomes an SQL literal: the string is
            // quoted with its inner quote doubled and the integer stays bare. With the second
            // argument true and the third false, the raw string goes in unquoted. An unknown
            // reference is left as written.
            Assert.Equal("name = 'O''Neil' AND i > 3", TagManager.UpdateTagsFromDataGridFilter("name = @Name AND i > @I", false, true));
            Assert.Equal("O'Neil, i", TagManager.UpdateTagsFromDataGridFilter("@Name, i", true, false));
            Assert.Equal("x = @Missing", TagManager.UpdateTagsFromDataGridFilter("x = @Missing", false, true));
        }

        [Fact]
        public void CsvRowsAreSplitConvertedAndFiltered()
        {
            string path = Path.Combine(Path.GetTempPath(), "grid-" + Guid.NewGuid().ToString("N") + ".csv");
            // A header row, one plain row, and a row whose quoted first field holds the separator.
            File.WriteAllText(path, "Name;Level\nPump;3\n\"A;B\";4\n");
            try
            {
                string error = "";
                // With the third argument false the header row is left out, which leaves two rows;
                // numeric fields come back as doubles and the quotes are stripped.
                var rows = FileHelper.GetCsvValues(path, ";", false, ref error);
                Assert.Equal(2, rows.Count);
                Assert.Equal(3.0, rows[0][1]);
                Assert.Equal("A;B", rows[1][0]);

                Assert.Equal(3, FileHelper.GetCsvValues(path, ";", true, ref error).Count);
                // The filter names columns from the header list given last, so only the row with
                // Level 4 passes "Level > 3".
                var filtered = FileHelper.GetCsvValues(path, ";", false, ref error, "Level > 3", null, new[] { "Name", "Level" });
                Assert.Equal("A;B", Assert.Single(filtered)[0]);
                Assert.Equal("", error);
                // -1 marks a missing file, as the check after the delete shows.
                Assert.NotEqual(-1, FileHelper.CheckCsvLastModified(path));
            }
            finally
            {
                File.Delete(path);
            }

            string missing = "";
            // A missing file gives no rows and a non-empty error message instead of an exception.
            Assert.Empty(FileHelper.GetCsvValues(path, ";", false, ref missing));
            Assert.NotEqual("", missing);
            Assert.Equal(-1, FileHelper.CheckCsvLastModified(path));
        }
    }
}
