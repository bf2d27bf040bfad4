/*
 * Declares part of a WPF Grid that acts as the editor view for an OPC HDA client document. This
 * part holds the event plumbing and the fields that the rest of the class works with. Two events
 * are static and therefore shared by every view instance, while SelectDocPropertiesEvent belongs
 * to each instance. All three use lock-free compare-exchange loops to add and remove handlers.
 * RegisterRefreshEvent keeps a handler's method in the static refresh list at most once by
 * removing any entry with the same method before adding the new one.
 */
using Editors;
using Editors.Controls;
using OPCDAClientEditor.Objects.Properties;
using Kernel.Messages;
using Kernel.Tag;
using Kernel.Logic;
using OPCHDAClientEditor.Controls;
using OPCHDAClientEditor.OPCHDAKernel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using WPFHelpers.Controls;
using Kernel.Helpers;

namespace OPCHDAClientEditor
{
    public partial class OPCHDAView : Grid, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for RefreshEvent; being static, a handler added by any view is invoked
        /// for all of them.
        /// </summary>
        private static Refresh RefreshCallback;

        /// <summary>
        /// Each accessor reads the current delegate, builds a new combined or reduced delegate, and
        /// swaps it in only if the field still holds what was read. If another thread changed it
        /// meanwhile, CompareExchange returns that newer value and the loop retries with it, so no
        /// concurrent add or remove is lost.
        /// </summary>
        public static event Refresh RefreshEvent
        {
            add
            {
                Refresh refreshCallback;
                Refresh eventRef = RefreshCallback;
                do
                {
                    refreshCallback = eventRef;
                    eventRef = Interlocked.CompareExchange(ref RefreshCallback, refreshCallback + value, refreshCallback);
                }
                while ((refreshCallback != eventRef));
            }
            remove
            {
                Refresh refreshCallback;
                Refresh eventRef = RefreshCallback;
                do
                {
                    refreshCallback = eventRef;
                    // Removing a delegate that is not in the list leaves it unchanged, and
                    // removing the last one leaves the field null.
                    eventRef = Interlocked.CompareExchange(ref RefreshCallback, refreshCallback - value, refreshCallback);
                }
                while ((refreshCallback != eventRef));
            }
        }

        /// <summary>
        /// Does nothing while LogicalCompiler.ValidatingApplication is true, so no refresh handler
        /// is attached during validation.
        /// </summary>
        public void RegisterRefreshEvent(Refresh handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            // With an empty list there is nothing to deduplicate, so the handler is added
            // directly.
            if (RefreshCallback == null)
            {
                RefreshEvent += handler;
                return;
            }
            
            // Drops every entry whose method matches before adding, so re-registering never
            // doubles calls. For example, if view A registered OnRefresh and view B then registers
            // OnRefresh, A's entry is removed and only B's is called.
            UnregisterRefreshEvent(handler);
            RefreshEvent += handler;
        }

        public void UnregisterRefreshEvent(Refresh handler)
        {
            if (RefreshCallback != null)
            {
                // Iterates over a snapshot array, so the removals below do not disturb the loop.
                Delegate[] invocationList = RefreshCallback.GetInvocationList();
                for (var i = 0; i < invocationList.Length; i++)
                {
                    // Compares only the target method, not the instance it is bound to, so entries
                    // from other objects with the same method also match.
                    if (invocationList[i].Method == handler.Method)
                    {
                        // Removes the stored list entry rather than handler, so the entry bound to
                        // its own original target is the one taken out.
                        RefreshEvent -= (Refresh) invocationList[i];
                    }
                }
            }
        }

        /// <summary>
        /// Static backing delegate for UpdateViewEvent, shared by all views in the same way as
        /// RefreshCallback.
        /// </summary>
        private static UpdateView UpdateViewCallback;

        public static event UpdateView UpdateViewEvent
        {
            add
            {
                UpdateView updateViewEvent;
                UpdateView eventRef = UpdateViewCallback;
                do
                {
                    updateViewEvent = eventRef;
                    eventRef = Interlocked.CompareExchange(ref UpdateViewCallback, updateViewEvent + value, updateViewEvent);
                }
                while ((updateViewEvent != eventRef));
            }
            remove
            {
                UpdateView updateViewEvent;
                UpdateView eventRef = UpdateViewCallback;
                do
                {
                    updateViewEvent = eventRef;
                    eventRef = Interlocked.CompareExchange(ref UpdateViewCallback, updateViewEvent - value, updateViewEvent);
                }
                while ((updateViewEvent != eventRef));
            }
        }
  
        /// <summary>
        /// Per-instance backing delegate, updated with the same retry loop as the static events.
        /// </summary>
        private SelectDocPropertiesHandler selectDocHandler;

        public event SelectDocPropertiesHandler SelectDocPropertiesEvent
        {
            add
            {
                SelectDocPropertiesHandler docPropertiesHandler2;
                SelectDocPropertiesHandler docPropertiesHandler3 = this.selectDocHandler;
                do
                {
                    docPropertiesHandler2 = docPropertiesHandler3;
                    docPropertiesHandler3 = Interlocked.CompareExchange(ref this.selectDocHandler, docPropertiesHandler2 + value, docPropertiesHandler2);
                }
                while (docPropertiesHandler2 != docPropertiesHandler3);
            }
            remove
            {
                SelectDocPropertiesHandler docPropertiesHandler2;
                SelectDocPropertiesHandler docPropertiesHandler3 = this.selectDocHandler;
                do
                {
                    docPropertiesHandler2 = docPropertiesHandler3;
                    docPropertiesHandler3 = Interlocked.CompareExchange(ref this.selectDocHandler, docPropertiesHandler2 - value, docPropertiesHandler2);
                }
                while (docPropertiesHandler2 != docPropertiesHandler3);
            }
        }

        #region Variables

        private Memento.UndoRedoHistory<ArrayList> undoHistory = new Memento.UndoRedoHistory<ArrayList>(20);
        public OPCHDADocument m_OPCHDADocument;
        public OPCHDAClientEditor.Controls.OPCHDAWrapper wrapper = null;

        private ArrayList ItemSources = new ArrayList();
        

        private string enableControlTag = "";

        private OpcHdaDllHelper dllHelper;
        private List<object> itemList = new List<object>();
        private List<object> cachedObjects = new List<object>();
        /// <summary>
        /// Keyed by item wrapper, so lookups depend on how OPCHDAItemWrapper defines equality.
        /// </summary>
        private Dictionary<OPCHDAItemWrapper, WindowsFormsHost> itemHosts = new Dictionary<OPCHDAItemWrapper, WindowsFormsHost>();
        private Dictionary<OPCHDAItemWrapper, PhiTextBox> itemTextBoxes = new Dictionary<OPCHDAItemWrapper, PhiTextBox>();

        #region ValidationValues

        Kernel.Helpers.HDANumberOfValuesValidation hdaValidation;

        #endregion

        private List<IndexOPCHDAItemWrapper> indexedItems;
        private bool canFillView;
        private Dictionary<OPCHDAItemProperties, TGAction> itemActions;

        private EditorReference editorReference;
        private PropertyChangedEventHandler propertyChanged;
        private string lastAction;
        private string lastAction2;
        private OPCHDADocProperty docProperty;
        private bool isDirty;
        private bool isBusy;
        /// <summary>
        /// Static field, so a single value is shared across all views.
        /// </summary>
        private static OPCHDAView currentInstance;

        #endregion

        #region Controls

        internal BoolControl BControl;
        internal ComboBox m_oComboBoxServer;
        internal PhiTextBox m_oTextBoxRemotePC;
        internal TagPicker m_oTagPickerTrigger;
        internal ComboBox m_oComboBoxAction;
        internal ListBox OPCHDAList;

        #endregion

        #region Events

        /// <summary>
        /// When the remote PC box is exactly empty on losing focus, Valor is set to "localhost".
        /// Text that holds only spaces is not replaced.
        /// </summary>
        public void m_oTextBoxRemotePC_LostFocus(object sender, RoutedEventArgs e)
        {
            if(m_oTextBoxRemotePC.Text == "")
                m_oTextBoxRemotePC.Valor = "localhost";
        }

        #endregion

        #region Propriedade de Edicao de Configuracao

        /// <summary>
        /// Public dictionary keyed by string, so two TagManager entries cannot share one key.
        /// </summary>
        public Dictionary<string, TagManager> managersToSave = new Dictionary<string, TagManager>();
        public Dictionary<ITypeString, string> tagsToUpdateView = new Dictionary<ITypeString, string>();

        private int stIndex;
        private int etIndex;

        #endregion

    }
}
