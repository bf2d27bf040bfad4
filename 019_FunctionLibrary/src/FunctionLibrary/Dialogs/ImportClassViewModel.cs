/*
 * Wraps a class or function entry for import, adding its code text and a conflict flag that also
 * picks the color it is shown in.
 */
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace FunctionLibrary.Dialogs
{
    public class ImportClassViewModel : ClassViewModel
    {
        string code = "";
        bool hasConflict;

		/// <summary>
		/// This constructor leaves code empty, so FunctionCode returns an empty string for entries
		/// built this way.
		/// </summary>
		public ImportClassViewModel(string name, bool isClass, bool hasConflict) : base(name, isClass)
		{
            this.hasConflict = hasConflict;
		}

        public ImportClassViewModel(string name, bool isClass, ImportClassViewModel oParent, bool hasConflict, string code, string summary) :
            base(name, isClass, oParent, summary)
        {
            this.hasConflict = hasConflict;
            this.code = code;
        }

        /// <summary>
        /// Same as the previous constructor, but also hands an import directive to the base class.
        /// </summary>
        public ImportClassViewModel(string name, string importDiretive, bool isClass, ImportClassViewModel oParent, bool hasConflict, string code, string summary) :
           base(name, importDiretive, isClass, oParent, summary)
        {
            this.hasConflict = hasConflict;
            this.code = code;
        }

        public string FunctionCode
        {
            get { return code; }
        }

        public bool HasConflict
        {
            get
            {
                return hasConflict;
            }
        }

        /// <summary>
        /// Gives a color name as text: "Red" when the entry was built with a conflict, otherwise
        /// "Black"; the flag is set only in constructors, so the color never changes afterward.
        /// </summary>
        public string DisplayColor
        {
            get
            {
                if (!hasConflict)
                    return "Black";
                else
                    return "Red";
            }
        }
    }
}
