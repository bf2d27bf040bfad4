namespace Editors.PropertyObjects
{
    public partial class DataGridColumn
    {
        /// <summary>
        /// The filter types a column's TypeColumn takes (0, what the other columns are given, is
        /// the plain one); the CSV reading passes it on with the column's date format, which alone
        /// decides that a field is read as a date.
        /// </summary>
        public static class DataGridFilterType
        {
            public const int DateTime = 2;
        }
    }
}
