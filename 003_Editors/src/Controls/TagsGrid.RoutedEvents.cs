/*
 * Declares two bubbling routed events for the tag grid and the argument types that travel with
 * them. One argument type carries a current and a new tag string, and the other carries a
 * TGAction. Handlers higher in the element tree can read these values as the events bubble up.
 */
using ConfigSuite;
using System;
using System.Windows;
using System.Windows.Controls;


using System.Data.Common;
using System.Security.Cryptography;
using WPFHelpers.Controls;
using WPFHelpers;
using ICSharpCode.AvalonEdit.CodeCompletion;

namespace Editors.Controls
{
    /// <summary>
    /// Logica di interazione per TagsGrid.xaml
    /// </summary>
    public partial class TagsGrid : DataGridFix, IDisposable
    {
        /// <summary>
        /// Registered with ComboBoxEditableCell as the owner type, so raising and handler lookup
        /// use that type's event key rather than TagsGrid's.
        /// </summary>
        public static readonly RoutedEvent TagChangedEvent = EventManager.RegisterRoutedEvent("TagChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboBoxEditableCell));
        /// <summary>
        /// Bubbles like TagChangedEvent and shares the same owner type and plain RoutedEventHandler
        /// signature.
        /// </summary>
        public static readonly RoutedEvent TagDeletedEvent = EventManager.RegisterRoutedEvent("TagDeleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboBoxEditableCell));



    }

    public class TGRoutedEventArgs : RoutedEventArgs, IDisposable
    {
        public TGRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }
        public string CurrentItem
        {
            get
            {
                return _currentItem;
            }

            set
            {
                _currentItem = value;
            }
        }

        public string NewItem
        {
            get
            {
                return _newItem;
            }

            set
            {
                _newItem = value;
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Both strings start empty, so they read as "" until set; after Dispose(true) they read as
        /// null.
        /// </summary>
        private string _currentItem = "";
        private string _newItem = "";
        private bool disposedValue = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposedValue guard makes repeat calls do nothing; the strings are cleared only when
        /// disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposedValue)
                return;

            if (disposing)
            {
                _currentItem = null;
                _newItem = null;
            }

            disposedValue = true;
        }
        #endregion

    }

    public class TGChangedRoutedEventArgs : RoutedEventArgs
    {
        public TGChangedRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public TGAction Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
            }
        }

        /// <summary>
        /// The action stays Deleted unless the raiser sets another value.
        /// </summary>
        private TGAction _action = TGAction.Deleted;
    }
}
