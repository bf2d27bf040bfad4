/*
 * Adds three name-related settings to the partial GExpr class, each hidden from property browsers
 * by Browsable(false).
 */
using Graphics.Objects.Properties;
using Graphics.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Log;
using SYROZA.SymbolFactory.API;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Windows;

namespace Graphics
{
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// SetChanged runs only when the new value differs, so reassigning the same value raises no
        /// notification.
        /// </summary>
        [BrowsableAttribute(false)]
        public bool AcceptReservedWords { get => acceptReservedWords; set { if (acceptReservedWords != value) { acceptReservedWords = value; SetChanged("AcceptReservedWords"); } } }

        /// <summary>
        /// A plain pass-through that reports no change when set.
        /// </summary>
        [BrowsableAttribute(false)]
        public string PropertyName { get => propertyName; set => propertyName = value; }

        /// <summary>
        /// The equality check skips redundant assignment, but no change notification follows.
        /// </summary>
        [BrowsableAttribute(false)]
        public string FunctionName { get => m_sFunctionName; set { if (m_sFunctionName != value) { m_sFunctionName = value; } } }
    }
}
