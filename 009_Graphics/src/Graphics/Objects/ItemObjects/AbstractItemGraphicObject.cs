using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers.Compilers;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// The base of the cells a multi-tag viewer column shows (GItemText, GItemComboBox, GItemImage,
    /// GItemButton, GItemCheckBox): declared nowhere in the first commit, written from its callers (the
    /// expressions of a cell find their screen through it, MultiTagViewerItem swaps a column's cell kind
    /// through Clone(Type), the viewer asks its cells for their web export and their language texts). The
    /// state every cell has stands here; what depends on the kind of cell has a plain default the cells
    /// replace.
    /// </summary>
    [DataContract(Name = "AbstractItemGraphicObject", Namespace = "Graphics.Objects.ItemObjects")]
    public abstract class AbstractItemGraphicObject : AbstractPropertyContainer, IItemGraphicObject
    {
        private List<CsToJsObject> csToJsObjects = new List<CsToJsObject>();

        /// <summary>
        /// The control the cell shows.
        /// </summary>
        [Browsable(false)]
        public abstract FrameworkElement Component { get; }

        /// <summary>
        /// The kind of cell, as the column's type list names it (StringTable.ItemObject_*).
        /// </summary>
        [Browsable(false)]
        public abstract string ObjectType { get; }

        /// <summary>
        /// The screen the viewer holding the cell stands on.
        /// </summary>
        [Browsable(false)]
        public GDocument ParentDocument { get; set; }

        /// <summary>
        /// The multi-tag viewer holding the cell.
        /// </summary>
        [Browsable(false)]
        public IGraphicObject ParentObject { get; set; }

        [Browsable(false)]
        public IEngine Engine
        {
            get { return ParentDocument?.Engine; }
        }

        [Browsable(false)]
        public virtual bool HasError
        {
            get { return false; }
        }

        [Browsable(false)]
        public IList<CsToJsObject> CsToJsObjectsList
        {
            get { return csToJsObjects; }
        }

        // The cell's expressions take it as their container while it is loaded.
        public virtual void LoadContainer()
        {
        }

        public virtual void CleanContainer()
        {
        }

        public virtual void InitializeFunctionCode()
        {
        }

        public virtual bool Validate(ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "")
        {
            return !HasError;
        }

        /// <summary>
        /// The name a web-export function of the cell gets: its viewer's name and the function's.
        /// </summary>
        public string GenerateCsToJsFunctionName(string sFunctionName)
        {
            return string.Concat(ParentObject?.Name?.Text, "_", sFunctionName);
        }

        public virtual string GetHTMLBody(string lineIndex, string columnIndex, string path, string mtvName, bool inputEnabled, double width, double height, string defaultStyle, string fontStyle, bool isMTVModel = false)
        {
            return "";
        }

        public virtual string GetHTMLLogics(string columnIndex, ITagProperty property, bool input, GPropBrush textBackground, string mtvName)
        {
            return "";
        }

        public virtual void SubscribeQuality(IEngine e, bool activate, ITagProperty propValue)
        {
        }

        public virtual void UpdateLanguageDictionary()
        {
        }

        /// <summary>
        /// The cell's texts for the language dictionary (none unless the cell shows fixed texts).
        /// </summary>
        public virtual string GetMtvItemLanguage()
        {
            return "";
        }

        public virtual object Clone()
        {
            AbstractItemGraphicObject clone = (AbstractItemGraphicObject)MemberwiseClone();
            clone.csToJsObjects = new List<CsToJsObject>();
            return clone;
        }

        /// <summary>
        /// A new cell of another kind (a column's type changed) that keeps this cell's place: its screen
        /// and its viewer.
        /// </summary>
        public virtual object Clone(Type t)
        {
            if (t == null || t == GetType())
                return Clone();

            AbstractItemGraphicObject clone = (AbstractItemGraphicObject)Activator.CreateInstance(t);
            clone.ParentDocument = ParentDocument;
            clone.ParentObject = ParentObject;
            return clone;
        }

        /// <summary>
        /// 0 for cells of the same kind.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            return obj is IItemGraphicObject other && other.ObjectType == ObjectType ? 0 : 1;
        }
    }
}
