/*
 * Holds font settings (family index and name, size, bold, italic, underline) plus a
 * horizontal-layout flag and an underline visibility, for editing and DataContract serialization.
 * Every setter skips equal values, calls SetChanging before the write unless InUndoRedo is true,
 * and calls SetChanged after it, so SetChanging runs while the old value is still in place. Only
 * the fields marked DataMember are serialized; HorizontalLayout and UnderlineVisibility are not.
 * Clone builds a fresh instance and copies each value through these setters.
 */
using System;
using System.Windows;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;


using Editors;

using ConfigSuite.Configuration;

namespace Editors.PropertyObjects
{
    [DataContract(Name = "PropEditFont", Namespace = "Editors.PropertyObjects")]
    public class PropEditFont : AbstractPropertyContainer, ICloneable
    {
        #region Values
        [DataMember(Name = "FamilyIndex")]
        int familyIndex = 47;
        [DataMember(Name = "Family")]
        string family = "Segoe UI";
        /// <summary>
        /// The float literal 12.0f is widened to the double 12.0.
        /// </summary>
        [DataMember(Name = "Size")]
        double size = 12.0f;
        [DataMember(Name = "Bold")]
        bool bold = false;
        [DataMember(Name = "Italic")]
        bool italic = false;
        [DataMember(Name = "Underline")]
        bool underline = false;

        /// <summary>
        /// No DataMember attribute, so this value is left out of DataContract serialization.
        /// </summary>
        bool horizontalLayout = false;
        public bool HorizontalLayout
        {
            get { return horizontalLayout; }
            set { if (horizontalLayout != value) { if (InUndoRedo != true) SetChanging("HorizontalLayout"); horizontalLayout = value; SetChanged("HorizontalLayout"); } }
        }


        /// <summary>
        /// FamilyIndex
        /// </summary>
        public int FamilyIndex
        {
            get { return familyIndex; }
            set { if (familyIndex != value) { if (InUndoRedo != true) SetChanging("FamilyIndex"); familyIndex = value; SetChanged("FamilyIndex"); } }
        }

        /// <summary>
        /// Family
        /// </summary>
        public string Family
        {
            get { return family; }
            // While ConfigHelper.ChangingPropertyItemEditor is set, every write is dropped,
            // including the one made by Clone, whose copy then keeps the default Segoe UI.
            set { if (ConfigHelper.ChangingPropertyItemEditor) return; if (family != value) { if (InUndoRedo != true) SetChanging("Family"); family = value; SetChanged("Family"); } }
        }

        public double Size
        {
            get { return size; }
            set { if (size != value) { if (InUndoRedo != true) SetChanging("Size"); size = value; SetChanged("Size"); } }
        }

        public bool Bold
        {
            get { return bold; }
            set
            {
                if (bold != value)
                {
                    // Skipped during undo or redo; SetChanged on the next line still runs.
                    if (InUndoRedo != true) SetChanging("Bold");
                    bold = value; SetChanged("Bold");
                }
            }
        }

        public bool Italic
        {
            get { return italic; }
            set { if (italic != value) { if (InUndoRedo != true) SetChanging("Italic"); italic = value; SetChanged("Italic"); } }
        }
        public bool Underline
        {
            get { return underline; }
            set { if (underline != value) { if (InUndoRedo != true) SetChanging("Underline"); underline = value; SetChanged("Underline"); } }
        }

        Visibility underlineVisibility = Visibility.Visible;
        public Visibility UnderlineVisibility
        {
            get { return underlineVisibility; }
            set { if (underlineVisibility != value) { if (InUndoRedo != true) SetChanging("UnderlineVisibility"); underlineVisibility = value; SetChanged("UnderlineVisibility"); } }
        }
                
        /// <summary>
        /// Clone property
        /// </summary>
        public object Clone()
        {
            // Copying through the setters means the new object raises change notifications for
            // each value that differs from its defaults, while equal values raise none.
            var c = new PropEditFont();
            c.HorizontalLayout = HorizontalLayout;
            
            c.FamilyIndex = FamilyIndex;
            c.Family = Family;
            c.Size = Size;
            c.Bold = Bold;
            c.Italic = Italic;
            c.Underline = Underline;

            c.UnderlineVisibility = UnderlineVisibility;

            return c;
        }
        #endregion Values
    }

}
