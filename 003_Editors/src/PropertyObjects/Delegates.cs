using System.Collections.Generic;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// Validates a new integer value; a handler may set the error text.
    /// </summary>
    public delegate bool AcceptValueIntHandler(ValidatedPropEditInt property, int newValue, ref string errorText);

    /// <summary>
    /// Validates a new double value; a handler may set the error text.
    /// </summary>
    public delegate bool AcceptValueDoubleHandler(ValidatedPropEditDouble property, double? newValue, ref string errorText);

    /// <summary>
    /// Gives the type of the data grid that owns a column.
    /// </summary>
    public delegate int GetDatagridType();

    /// <summary>
    /// Answers whether the column is edited in the graphics editor.
    /// </summary>
    public delegate bool CheckIsGraphicsEditor();

    /// <summary>
    /// Gives the screen tags (name, value) of the screen that owns the property.
    /// </summary>
    public delegate Dictionary<string, string> GetScreenTags();

    public partial class PropEdit
    {
        /// <summary>
        /// Validates a new text value; a handler may set the error text.
        /// </summary>
        public delegate bool AcceptValueHandler(PropEdit property, string newValue, ref string errorText);
    }

    public partial class Serie
    {
        /// <summary>
        /// Gives the screen tags (name, value) of the screen that owns the serie.
        /// </summary>
        public delegate Dictionary<string, string> GetScreenTagsHandler();
    }
}
