using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Markup;
using WPFHelpers.Controls;

namespace OPCHDAClientEditor
{
    public partial class OPCHDAView
    {
        /// <summary>
        /// Connects the elements of the item templates of opchdaview.xaml to their handlers: 1-7 the
        /// Read row (expander, item box, browse button, browse host and its tree, item type, number of
        /// values), 8-11 the InsertReplace row (item box, browse button, browse host and its tree).
        /// The named elements, 12-18, are connected by IComponentConnector.Connect.
        /// </summary>
        void IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((Expander)target).Expanded += SyncSelectionFromExpander;
                    break;
                case 2:
                case 8:
                    ((PhiTextBox)target).Loaded += UpdateItemTextBox;
                    break;
                case 3:
                case 9:
                    ((Button)target).Click += OnConnectClick;
                    break;
                case 4:
                case 10:
                    ((WindowsFormsHost)target).Loaded += MapHostsToItems;
                    ((WindowsFormsHost)target).Unloaded += OnHostUnloaded;
                    break;
                case 5:
                case 11:
                    ((System.Windows.Forms.TreeView)target).AfterSelect += OnTreeNodeSelected;
                    break;
                case 6:
                    ((ComboBox)target).SelectionChanged += OnConnectionTypeChanged;
                    break;
                case 7:
                    ((PhiTextBox)target).Loaded += OnLoaded;
                    ((PhiTextBox)target).ValorChangedEvent += ApplyNumberOfValues;
                    ((PhiTextBox)target).AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnNumberOfValuesError));
                    break;
            }
        }
    }
}
