/*
 * Holder of four values given to the constructor, each then readable and writable through its own
 * property; no member checks or links them.
 */
namespace Kernel.Helpers.Drivers
{
    public class TagsGridColumnDisabledValues
    {
        private string valuesEnabled;
        private string disabledValue;
        /// <summary>
        /// Kept as an int index, whereas the origin column is held as a string.
        /// </summary>
        private int columnDisabled;
        private string columnOrigin;

        /// <summary>
        /// The parameter order differs from the field order: the int column comes last, after the
        /// origin column string.
        /// </summary>
        public TagsGridColumnDisabledValues(string valuesEnabled, string disabledValue, string columnOrigin, int columnDisabled)
        {
            this.valuesEnabled = valuesEnabled;
            this.disabledValue = disabledValue;
            this.columnDisabled = columnDisabled;
            this.columnOrigin = columnOrigin;
        }

        public string ValuesEnabled
        {
            get { return valuesEnabled; }
            set { valuesEnabled = value; }
        }
        public string DisabledValue
        {
            get { return disabledValue; }
            set { disabledValue = value; }
        }
        public int ColumnDisabled
        {
            get { return columnDisabled; }
            set { columnDisabled = value; }
        }
        public string ColumnOrigin
        {
            get { return columnOrigin; }
            set { columnOrigin = value; }
        }
    }
}
