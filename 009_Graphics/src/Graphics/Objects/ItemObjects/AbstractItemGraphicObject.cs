using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Logic;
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
    /// replace. The mouse scripts of a cell take the row's value by reference and its index
    /// ("(ref object val, int index)", the studio's script dialog for a column); the row's wrapper writes
    /// the value back to the row's tag when a script changes it.
    /// </summary>
    [DataContract(Name = "AbstractItemGraphicObject", Namespace = "Graphics.Objects.ItemObjects")]
    public abstract class AbstractItemGraphicObject : AbstractPropertyContainer, IItemGraphicObject
    {
        private List<CsToJsObject> csToJsObjects = new List<CsToJsObject>();

        [DataMember(Name = "MouseDown", IsRequired = false)]
        private GItemLogic mouseDown;

        [DataMember(Name = "MouseUp", IsRequired = false)]
        private GItemLogic mouseUp;

        [DataMember(Name = "MouseWhile", IsRequired = false)]
        private GItemLogic mouseWhile;

        [DataMember(Name = "MouseDoubleClick", IsRequired = false)]
        private GItemLogic mouseDoubleClick;

        [DataMember(Name = "DataSourceType", IsRequired = false)]
        private EnumLogicalExprItemReferenceType dataSourceType;

        public GItemLogic MouseDown
        {
            get { return RetrieveLogic(ref mouseDown); }
            set { mouseDown = value; }
        }

        public GItemLogic MouseUp
        {
            get { return RetrieveLogic(ref mouseUp); }
            set { mouseUp = value; }
        }

        public GItemLogic MouseWhile
        {
            get { return RetrieveLogic(ref mouseWhile); }
            set { mouseWhile = value; }
        }

        public GItemLogic MouseDoubleClick
        {
            get { return RetrieveLogic(ref mouseDoubleClick); }
            set { mouseDoubleClick = value; }
        }

        /// <summary>
        /// What the column's expressions address: the row's tag, one of its properties (MultiTagViewerItem
        /// passes its own setting on).
        /// </summary>
        [Browsable(false)]
        public EnumLogicalExprItemReferenceType DataSourceType
        {
            get { return dataSourceType; }
            set { dataSourceType = value; }
        }

        /// <summary>
        /// True when the cell repeats a script while the mouse button is held.
        /// </summary>
        [Browsable(false)]
        public bool IsMouseWhileSetted
        {
            get { return mouseWhile != null && mouseWhile.HasCode; }
        }

        /// <summary>
        /// A mouse script, created on first use with the cell as its container (the logical factory names
        /// its function, as for any script without a name).
        /// </summary>
        private GItemLogic RetrieveLogic(ref GItemLogic logic)
        {
            if (logic != null)
                return logic;
            logic = new GItemLogic();
            logic.Container = this;
            return logic;
        }

        public void ExecuteMouseDown(ref object val, ref bool changed, int index)
        {
            changed = mouseDown != null && mouseDown.Execute(Engine, ref val, index);
        }

        public void ExecuteMouseUp(ref object val, ref bool changed, int index)
        {
            changed = mouseUp != null && mouseUp.Execute(Engine, ref val, index);
        }

        public void ExecuteMouseWhile(ref object val, ref bool changed, int index)
        {
            changed = mouseWhile != null && mouseWhile.Execute(Engine, ref val, index);
        }

        public void ExecuteMouseDoubleClick(ref object val, ref bool changed, int index)
        {
            changed = mouseDoubleClick != null && mouseDoubleClick.Execute(Engine, ref val, index);
        }

        /// <summary>
        /// The electronic signature the viewer asks for before a cell writes a value: true when the
        /// project audits nothing, the viewer has no signature configured, or the signature is given (the
        /// value to be written stands as the dialog's comment).
        /// </summary>
        public bool CheckEsign(string newValue)
        {
            MultiTagViewer viewer = ParentObject as MultiTagViewer;
            if (viewer == null || !ProjectSettingsHandler.AuditEnabled || !viewer.HasEsign())
                return true;
            return EsignHelper.ShowEsignWindow(viewer, newValue);
        }

        /// <summary>
        /// Forwards the changes of the cell's scripts as changes of the cell (the column's undo and dirty
        /// state listen to the cell).
        /// </summary>
        public virtual bool SetNotificationChange()
        {
            foreach (GItemLogic logic in new[] { mouseDown, mouseUp, mouseWhile, mouseDoubleClick })
            {
                if (logic == null) continue;
                logic.RegisterOnPropertyChanged(OnPartChanged);
                if (!IsSubscribed)
                    logic.RegisterOnPropertyChanging(OnPartChanging);
            }
            return true;
        }

        /// <summary>
        /// Hands the column's check of expression values to the cell's expressions.
        /// </summary>
        public virtual void SetItemsExprNotificationChanges(AcceptExpressionValueHandler handler)
        {
            foreach (GExpr expr in GetExpressions())
                expr.RegisterOnAcceptExpressionValueEvent(handler);
        }

        public virtual void UnsetItemsExprNotificationChanges(AcceptExpressionValueHandler handler)
        {
            foreach (GExpr expr in GetExpressions())
                expr.UnregisterOnAcceptExpressionValueEvent(handler);
        }

        /// <summary>
        /// The expressions of the cell (its text, value, selection or image source).
        /// </summary>
        protected virtual IEnumerable<GExpr> GetExpressions()
        {
            yield break;
        }

        protected void OnPartChanged(object sender, PropertyChangedEventArgs e)
        {
            SetChanged(e.PropertyName);
        }

        protected void OnPartChanging(object sender, PropertyChangingEventArgs e)
        {
            if (!InUndoRedo)
                SetChanging(e.PropertyName);
        }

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
            get
            {
                foreach (GItemLogic logic in new[] { mouseDown, mouseUp, mouseWhile, mouseDoubleClick })
                    if (logic != null && logic.HasError) return true;
                foreach (GExpr expr in GetExpressions())
                    if (expr.HasError) return true;
                return false;
            }
        }

        [Browsable(false)]
        public IList<CsToJsObject> CsToJsObjectsList
        {
            get { return csToJsObjects; }
        }

        // The cell's expressions take it as their container while it is loaded.
        public virtual void LoadContainer()
        {
            foreach (GItemLogic logic in new[] { mouseDown, mouseUp, mouseWhile, mouseDoubleClick })
                if (logic != null) logic.Container = this;
            foreach (GExpr expr in GetExpressions())
                expr.Container = this;
        }

        public virtual void CleanContainer()
        {
            foreach (GItemLogic logic in new[] { mouseDown, mouseUp, mouseWhile, mouseDoubleClick })
                if (logic != null) logic.Container = null;
            foreach (GExpr expr in GetExpressions())
                expr.Container = null;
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
            clone.mouseDown = mouseDown?.Clone() as GItemLogic;
            clone.mouseUp = mouseUp?.Clone() as GItemLogic;
            clone.mouseWhile = mouseWhile?.Clone() as GItemLogic;
            clone.mouseDoubleClick = mouseDoubleClick?.Clone() as GItemLogic;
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
            clone.dataSourceType = dataSourceType;
            clone.mouseDown = mouseDown?.Clone() as GItemLogic;
            clone.mouseUp = mouseUp?.Clone() as GItemLogic;
            clone.mouseWhile = mouseWhile?.Clone() as GItemLogic;
            clone.mouseDoubleClick = mouseDoubleClick?.Clone() as GItemLogic;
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
