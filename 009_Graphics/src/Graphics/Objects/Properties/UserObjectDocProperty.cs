/*
 * Exposes a GDocument's window settings (size, resize, background and dashboard flags) as editable
 * property objects, and keeps the document in step with edits made to them. The constructor seeds
 * each child property from the document and subscribes to its changing and changed notifications.
 * OnObjectPropertyChanging and OnObjectPropertyChanged turn those child notifications into this
 * object's own PropertyChanging and PropertyChanged events, and the changed handler also writes
 * the new value back to the document. A size change additionally moves items lying far outside the
 * new window. Validate combines the results of the four child properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

using AvalonDock;
using ConfigSuite.AttributeHelper;
using Editors;
using Kernel.Messages;

using Kernel.Logic;
using Kernel;

namespace Graphics.Objects.Properties
{
    [AttributeDisplayName("DisplayName_GUserObject")]
    public class UserObjectDocProperty : GenericDocProperty
    {
        protected GSize m_Size = null;
        protected GPropBool m_bBlockInDashboards = null;
        protected GPropBool m_bIncludeBackground = null;
        protected GPropBool m_bCanResize = null;

        public UserObjectDocProperty(GDocument doc): base(doc)
        {
            // When the document has no WindowSize a fresh GSize is used; otherwise the document's
            // own WindowSize object is taken, and OnObjectPropertyChanged assigns m_Size back to
            // it after each size edit.
            m_Size = (GDocument.WindowSize == null) ? new GSize() : GDocument.WindowSize;
            m_Size.DisplayHeightTag.IsEnabled = true;
            m_Size.DisplayHeightTag.IsCommonPropertyEqual = true;
            m_Size.DisplayWidthTag.IsEnabled = true;
            m_Size.DisplayWidthTag.IsCommonPropertyEqual = true;
            // The handlers are registered before IsCommonPropertyEqual is set, so that assignment
            // may already notify; OnObjectPropertyChanged returns early for that property name.
            m_Size.RegisterOnPropertyChanged(OnObjectPropertyChanged);
            m_Size.RegisterOnPropertyChanging(OnObjectPropertyChanging);
            m_Size.IsCommonPropertyEqual = true;

            m_bCanResize = new GPropBool();
            // Each flag starts from the document's current value and is copied back to the
            // document only when the flag object raises a change.
            m_bCanResize.Value = GDocument.CanResize;
            m_bCanResize.RegisterOnPropertyChanged(OnObjectPropertyChanged);
            m_bCanResize.RegisterOnPropertyChanging(OnObjectPropertyChanging);
            m_bCanResize.IsCommonPropertyEqual = true;

            m_bIncludeBackground = new GPropBool();
            m_bIncludeBackground.Value = GDocument.IncludeBackground;
            m_bIncludeBackground.RegisterOnPropertyChanged(OnObjectPropertyChanged);
            m_bIncludeBackground.RegisterOnPropertyChanging(OnObjectPropertyChanging);
            m_bIncludeBackground.IsCommonPropertyEqual = true;

            m_bBlockInDashboards = new GPropBool();
            m_bBlockInDashboards.Value = GDocument.BlockInDashboards;
            m_bBlockInDashboards.RegisterOnPropertyChanged(OnObjectPropertyChanged);
            m_bBlockInDashboards.RegisterOnPropertyChanging(OnObjectPropertyChanging);
            m_bBlockInDashboards.IsCommonPropertyEqual = true;
        }

        [HidePropertyAttribute(), System.ComponentModel.Browsable(false)]
        public virtual GDocument GDocument
        {
            get
            {
                // The `as` cast yields null when m_doc is not a GDocument, so every member here
                // that reads GDocument needs the base to hold one.
                return m_doc as GDocument;
            }
            set
            {
                Document = value;
            }
        }

        #region Window Properties
        
        [AttributeDescription("Description_SizeValue")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [AttributeCategory("Category_Info")]
        [AttributeDisplayName("DisplayName_Size")]
        [AttributeTooltip("PropertyGrid_Info_Size")]
        [IsChildCategorized(false)]
        [OrderCategory(3)]
        [Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObject()]
        public GSize Size
        {
            get
            {
                return m_Size;
            }
            set
            {
                // Only the field is replaced and Size is raised; the document's WindowSize is
                // updated only through OnObjectPropertyChanged.
                m_Size = value;

                SetChanged("Size");
            }
        }

        [AttributeDisplayName("DisplayName_BlockInDashboards")]
        [AttributeDescription("Description_BlockInDashboards")]
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_BlockInDashBoards")]
        [OrderCategory(2)]
        public GPropBool BlockInDashboards
        {
            get
            {
                return m_bBlockInDashboards;
            }
            set
            {
                m_bBlockInDashboards = value;

                SetChanged("BlockInDashboards");
            }
        }

        [AttributeDisplayName("DisplayName_IncludeBackground")]
        [AttributeDescription("Description_IncludeBackground")]
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_KeepBackgroundSize")]
        [OrderCategory(2)]
        public GPropBool IncludeBackground
        {
            get
            {
                return m_bIncludeBackground;
            }
            set
            {
                m_bIncludeBackground = value;

                SetChanged("IncludeBackground");
            }
        }

        [AttributeDisplayName("DisplayName_CanResize")]
        [AttributeDescription("Description_CanResize")]
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_CanResize")]
        [OrderCategory(3)]
        public GPropBool CanResize
        {
            get
            {
                return m_bCanResize;
            }
            set
            {
                m_bCanResize = value;

                SetChanged("CanResize");
            }
        }
        
        [AttributeDisplayName("DisplayName_ObjectTags")]
        [AttributeDescription("Description_ObjectTags")]
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_ObjectTags")]
        [OrderCategory(4)]
        public DictionaryOfScreenTags ScreenTags
        {
            get
            {
                // Read from the document on every access, so no copy is kept here and there is no
                // setter.
                return GDocument.ScreenTags;
            }
        }
        #endregion Window Properties

        /// <summary>
        /// Events from the four owned properties are renamed with a "UserObject" prefix; any other
        /// source passes its own property name through unchanged.
        /// </summary>
        void OnObjectPropertyChanging(object o, PropertyChangingEventArgs e)
        {
            if (o.Equals(m_Size))
            {
                SetChanging("UserObjectSize");
            }
            else if (o.Equals(m_bCanResize))
            {
                SetChanging("UserObjectCanResize");
            }
            else if (o.Equals(m_bIncludeBackground))
            {
                SetChanging("UserObjectIncludeBackground");
            }
            else if (o.Equals(m_bBlockInDashboards))
            {
                SetChanging("UserObjectBlockInDashboards");
            }
            else
            {
                SetChanging(e.PropertyName);
            }
        }

        void OnObjectPropertyChanged(object o, PropertyChangedEventArgs e)
        {
            // Flag updates to IsCommonPropertyEqual are not treated as edits, so they neither
            // reach the document nor raise events here.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            if (o == m_Size)
            {
                if (e.PropertyName == "Width")
                {
                    if ((m_Size._WidthTag.LogicalExpr != null) && m_Size._WidthTag.LogicalExpr.HasTagExpression)
                    {
                        m_Size.Width.Value = ((GSize)o).Width.Value;
                    }
                    else if (!m_Size.InUndoRedo)
                    {
                        // With no tag expression and outside undo/redo, the expression text is
                        // reset to the new width with no decimals, so a width of 640.4 becomes
                        // "640".
                        m_Size._WidthTag.Expression = m_Size._Width.ToString("F0");
                    }

                    // Width is raised here and Size is raised again after the loop, so listeners
                    // get two events for one edit.
                    SetChanged("Width");
                }
                else if (e.PropertyName == "Height")
                {
                    if ((m_Size._HeightTag.LogicalExpr != null) && m_Size._HeightTag.LogicalExpr.HasTagExpression)
                    {
                        m_Size.Height.Value = ((GSize)o).Height.Value;
                    }
                    else if (!m_Size.InUndoRedo)
                    {
                        // Same as the width case: the expression becomes the rounded height, e.g.
                        // 480 becomes "480".
                        m_Size._HeightTag.Expression = m_Size._Height.ToString("F0");
                    }
                    
                    SetChanged("Height");
                }

                // Every item is checked against the new window; GViewElement items are skipped and
                // only AbstractGObject items are moved.
                foreach (IGraphicObject g in GDocument.Items)
                {
                    if (g is GViewElement)
                    {
                        continue;
                    }

                    if (g is AbstractGObject)
                    {
                        // InUndoRedo is set true for the two writes below and cleared after them.
                        g.Location.InUndoRedo = true;

                        // An item is moved only when its bottom edge passes twice the window
                        // height; e.g. window 400, item top 700 and height 200 gives 900 > 800, so
                        // top becomes -((200 - 400) / 2) = 100, which centres it. An item taller
                        // than the window gets a negative top, e.g. height 600 gives -100.
                        if (g.Location._Top + g.Size._Height > 2 * Size._Height)
                        {
                            g.Location._Top = -((g.Size._Height - Size._Height) / 2);
                        }

                        // Same rule horizontally: window width 800, left 1500 and width 200 gives
                        // 1700 > 1600, so left becomes 300.
                        if (g.Location._Left + g.Size._Width > 2 * Size._Width)
                        {
                            g.Location._Left = -((g.Size._Width - Size._Width) / 2);
                        }

                        g.Location.InUndoRedo = false;
                    }
                }

                // The size is flagged as changed and stored back on the document before Size is
                // raised, so listeners see the updated document.
                m_Size.Changed = true;

                GDocument.WindowSize = m_Size;

                SetChanged("Size");
            }
            else if (o == m_bIncludeBackground)
            {
                // The document is updated before the event is raised, so handlers reading
                // GDocument.IncludeBackground get the new value.
                GDocument.IncludeBackground = m_bIncludeBackground.Value;

                SetChanged("IncludeBackground");
            }
            else if (o == m_bBlockInDashboards)
            {
                GDocument.BlockInDashboards = m_bBlockInDashboards.Value;

                SetChanged("BlockInDashboards");
            }
            else if (o == m_bCanResize)
            {
                GDocument.CanResize = m_bCanResize.Value;

                SetChanged("CanResize");
            }
            else
            {
                // Changes from any other source are forwarded under their own property name.
                SetChanged(e.PropertyName);
            }
        }

        #region IUserObjectDocProperty Implementation

        public override bool Validate(ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "")
        {
            // The non-short-circuit & makes all four validations run, so each one appends its
            // messages to errors even after an earlier one fails.
            return m_Size.Validate("", ref errors, propertyName, objectName, fileName)
                    & m_bCanResize.Validate("", ref errors, propertyName, objectName, fileName)
                    & m_bIncludeBackground.Validate("", ref errors, propertyName, objectName, fileName)
                    & m_bBlockInDashboards.Validate("", ref errors, propertyName, objectName, fileName);
        }

        #region PropertyChanged event handler
        public event PropertyChangedEventHandler PropertyChanged;
        protected void SetChanged(string prop)
        {
            // Raised with this object as sender, not the child property that changed.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Any handler with the same method is removed before the new one is added, so repeated
        /// registration never makes a handler fire twice.
        /// </summary>
        public override void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null) PropertyChanged += handler;
            else
            {
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
        }

        public override void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;

            // The invocation list is copied into an array first, so removing delegates inside the
            // loop does not disturb the iteration.
            Delegate[] clients = PropertyChanged.GetInvocationList();
            for (int i = 0; i < clients.Length; i++)
            {
                Delegate d = clients[i];
                // Only Method is compared, not Target, so registering the same method from a
                // second instance also removes the first instance's subscription.
                if (d.Method == handler.Method)
                {
                    PropertyChanged -= (d as PropertyChangedEventHandler);
                }
            }
        }
        #endregion PropertyChanged event handler

        #region PropertyChanging Implementation
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Mirrors SetChanged for the changing event; nothing is raised when there are no
        /// subscribers.
        /// </summary>
        protected void SetChanging(string prop)
        {
            if (PropertyChanging != null) PropertyChanging(this, new PropertyChangingEventArgs(prop));
        }
        /// <summary>
        /// Same replace-then-add rule as RegisterOnPropertyChanged, matching handlers by method
        /// only.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null) PropertyChanging += handler;
            else
            {
                UnregisterOnPropertyChanging(handler);
                PropertyChanging += handler;
            }
        }

        /// <summary>
        /// Same method-only matching over a copied invocation list as UnregisterOnPropertyChanged.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
                return;

            Delegate[] clients =
                PropertyChanging.GetInvocationList();
            for (int i = 0; i < clients.Length; i++)
            {
                Delegate d = clients[i];
                if (d.Method == handler.Method)
                {
                    PropertyChanging -= (d as PropertyChangingEventHandler);
                }
            }
        }
        #endregion PropertyChanging Implementation

        /// <summary>
        /// Returns the same fixed HTML page name for every instance, whatever the document holds.
        /// </summary>
        public override string getIndex()
        {
            return "UserObjectDocument.html";
        }
        #endregion IUserObjectDocProperty Implementation
    }
}
