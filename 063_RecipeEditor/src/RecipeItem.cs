using System;
using System.Globalization;

namespace RecipeEditor
{
    /// <summary>
    /// One value of a recipe (Recipe.Items): the tag's name, without its group path, and the value
    /// the tag had when the recipe was saved. The XML file holds it as the serialized Recipe; the
    /// text file (.rpf) one a line, "name=value" (WriteToFile, ReadFromFile). A DateTime is written
    /// as its ticks, which LoadRecipe turns back into a DateTime.
    /// </summary>
    public class RecipeItem
    {
        private const char Separator = '=';

        public string TagName { get; set; }

        public object Value { get; set; }

        /// <summary>The line of the text file, values in the invariant culture.</summary>
        public string WriteToFile()
        {
            object value = Value is DateTime date ? date.Ticks : Value;
            return TagName + Separator + Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The item of a line written by WriteToFile (the name ends at the first '=', the value is
        /// the text after it); null for a line without a name.
        /// </summary>
        public static RecipeItem ReadFromFile(string line)
        {
            int split = line.IndexOf(Separator);
            if (split <= 0)
                return null;

            return new RecipeItem { TagName = line.Substring(0, split), Value = line.Substring(split + 1) };
        }
    }
}
